using UnityEngine;

/// <summary>
/// Names of assets that every equipment AssetBundle carries besides its parts.
/// </summary>
public class ToolsNameDef
{
	/// <summary>
	/// The StringHolder whose content lists the skeleton's bone names in the order the parts'
	/// meshes index them (Player.ChangeEquip).
	/// </summary>
	public const string BONE_NAME = "bonenames";
}
