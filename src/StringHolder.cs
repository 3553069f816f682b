using UnityEngine;

/// <summary>
/// An asset that only holds strings. Equipment bundles carry one under ToolsNameDef.BONE_NAME with
/// the bone names of the skeleton, in bone order.
/// </summary>
public class StringHolder : ScriptableObject
{
	public string[] content;
}
