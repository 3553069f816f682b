using UnityEngine;

/// <summary>
/// Scene ids. Each value is the scene's build index, because Loading uses CurSceneID both as the
/// key of its callback table and as the index passed to LoadLevel. 7 is the Loading scene itself
/// and 8 the rank scene, so neither has a name here.
/// </summary>
public enum LEVELS
{
	UPDATE		= 0,
	LOGIN		= 1,
	GENERATE	= 2,
	MENU		= 3,
	GAME		= 4,
	FRIEND		= 5,
	ROOM		= 9,
}
