// Stand-in for NGUI 2.x NGUITools: the helpers the game calls.
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// Instantiates prefab (the copy is named "name(Clone)", as Instantiate names it) and puts it under
	/// parent at local position zero, no rotation, scale one.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localEulerAngles = Vector3.zero;
			t.localScale = Vector3.one;
		}
		return go;
	}

	/// <summary>
	/// Destroys obj. A GameObject is first taken off its parent, at once, so the parent's childCount
	/// drops now although the object itself goes at the end of the frame.
	/// </summary>
	public static void Destroy(Object obj)
	{
		if (obj != null)
		{
			GameObject go = obj as GameObject;
			if (go != null) go.transform.parent = null;
			Object.Destroy(obj);
		}
	}

	/// <summary>
	/// Puts the active children of t, in child order, one step below the other: child i at
	/// (0, -step * i), keeping its z. Inactive children are skipped, as NGUI's hideInactive does.
	/// Used by UIGrid and UITable, which differ here only in the step.
	/// </summary>
	internal static void Stack(Transform t, float step)
	{
		int index = 0;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (!child.gameObject.activeSelf) continue;
			child.localPosition = new Vector3(0f, -step * index, child.localPosition.z);
			++index;
		}
	}

	/// <summary>The T on go or on the nearest ancestor that has one; null if none.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		T comp = go.GetComponent<T>();
		Transform t = go.transform.parent;
		while (comp == null && t != null)
		{
			comp = t.gameObject.GetComponent<T>();
			t = t.parent;
		}
		return comp;
	}
}
