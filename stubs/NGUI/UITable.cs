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

	/// <summary>Puts the active children, in child order, one row below the other.</summary>
	public void Reposition()
	{
		NGUITools.Stack(transform, rowHeight);
	}
}
