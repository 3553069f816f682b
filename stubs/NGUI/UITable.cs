// Stand-in for NGUI 2.x UITable: lays its children out in rows, one below the other.
using UnityEngine;

public class UITable : MonoBehaviour
{
	// NGUI sizes rows from the children's bounds; with no art every row is this tall.
	const float rowHeight = 100f;

	void Start()
	{
		Reposition();
	}

	/// <summary>Puts the active children, in child order, at (0, -rowHeight * i), keeping their z.</summary>
	public void Reposition()
	{
		Transform t = transform;
		int index = 0;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (!child.gameObject.activeSelf) continue;
			child.localPosition = new Vector3(0f, -rowHeight * index, child.localPosition.z);
			++index;
		}
	}
}
