// Stand-in for NGUI 2.x UIGrid: lays its children out in fixed-size cells.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	// NGUI's default cell size; there is no art here to size cells from.
	const float cellHeight = 200f;

	void Start()
	{
		Reposition();
	}

	/// <summary>
	/// Puts the active children, in child order, one cell below the other: child i at
	/// (0, -cellHeight * i), keeping its z. Inactive children are skipped, as NGUI's hideInactive does.
	/// </summary>
	public void Reposition()
	{
		Transform t = transform;
		int index = 0;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (!child.gameObject.activeSelf) continue;
			child.localPosition = new Vector3(0f, -cellHeight * index, child.localPosition.z);
			++index;
		}
	}
}
