using UnityEngine;

/// <summary>
/// First scene's script, on RunScript: asks the server whether this client version may play and,
/// when it may (ret 0), goes on to the login scene. Any other ret shows the server's text through
/// HttpSession and stays here.
/// </summary>
public class GameUpdate : MonoBehaviour
{
	/// <summary>
	/// Version of this client, sent as CSNetVersion.version.
	/// </summary>
	private const string VERSION = "1.0.0";

	private void Start()
	{
		HttpSession session = GameSupport.GetHttpSession();
		if (!session)
		{
			throw new System.NullReferenceException();
		}

		session.Version(VERSION, OnVersionResult);
	}

	private void OnVersionResult(string text)
	{
		NetResult result = HttpProtocl.ConvertObject<NetResult>(text);
		if (result.ret == 0)
		{
			GameSupport.GrabChangeScene((int)LEVELS.LOGIN);
		}
		else
		{
			Debug.LogWarning(">> Version " + VERSION + " refused, ret " + result.ret);
		}
	}
}
