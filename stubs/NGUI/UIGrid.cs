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

	/// <summary>Puts the active children, in child order, one cell below the other.</summary>
	public void Reposition()
	{
		NGUITools.Stack(transform, cellHeight);
	}
}
