using UnityEngine;
using System;

/// <summary>
/// Controller of the friend scene, on the scene's UIFRIEND object next to UIFriend. Replies that
/// arrive for the friend screen reach its panels through QueryUI.
/// </summary>
public class Friend : MonoBehaviour
{
	private static Friend mFriend = null;

	void Awake()
	{
		mFriend = this;
	}

	void OnDestroy()
	{
		if (mFriend == this)
		{
			mFriend = null;
		}
	}

	/// <summary>
	/// Throws when the friend scene is not loaded, like Menu.GetMenuSystem outside the menu.
	/// </summary>
	public static Friend GetFriend()
	{
		if (!mFriend)
		{
			throw new NullReferenceException();
		}

		return mFriend;
	}

	/// <summary>
	/// The active panel named szName in this scene's UI (this object or any active object under
	/// it), or null when it is closed or hidden.
	/// </summary>
	public GameObject QueryUI(string szName)
	{
		return GameSupport.DepthFindChild(gameObject, szName);
	}
}
