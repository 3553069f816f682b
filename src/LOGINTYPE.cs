using UnityEngine;

/// <summary>
/// How a logon request names the account; the value is sent as CSNetLogon.usemc. USERNAME sends
/// user and pwd, UID sends the stored device account as mcno.
/// </summary>
public enum LOGINTYPE
{
	USERNAME	= 0,
	UID			= 1,
}
