using UnityEngine;

/// <summary>
/// Kind of a problem reported through Prompt.YesBox. The name is written to the log together with
/// the text the box shows.
/// </summary>
public enum SystemErrorCode
{
	/// <summary>
	/// An exception inside the client, e.g. while dropping the players of an earlier session.
	/// </summary>
	InternalError = 1,
	/// <summary>
	/// The server refused or changed what the client asked for.
	/// </summary>
	Parameter,
}
