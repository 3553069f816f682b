using UnityEngine;

/// <summary>
/// Player sex as the server sends it in Player.Sex: 0 female, 1 male (Generate.cs). Equip rows
/// also use 2 for unisex items. Only the female value is named by the code.
/// </summary>
public enum GENDER
{
	FEMALE	= 0,
}
