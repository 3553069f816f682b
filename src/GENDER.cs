using UnityEngine;

/// <summary>
/// Player sex as the server sends it in Player.Sex. Equip rows also use 2 for unisex items, which
/// has no name here.
/// </summary>
public enum GENDER
{
	FEMALE	= 0,
	MALE	= 1,
}
