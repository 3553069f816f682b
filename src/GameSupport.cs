/*
 * Static helpers reach shared components through named scene objects: most getters look up the
 * object named by NAME_RUNSCRIPT, GetPlayerManager the one named by NAME_PLAYERMGR, and each
 * throws NullReferenceException when GameObject.Find returns nothing. GrabChangeScene pins the
 * RunScript object with DontDestroyOnLoad before switching scenes, so these getters can still find
 * it after the load. The remaining methods wire UI callbacks onto found objects or set label text
 * and sprite names. The register methods throw on a missing object, while the setters silently do
 * nothing.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

public class GameSupport 
{
	public const string NAME_RUNSCRIPT 	= "RunScript";
	public const string NAME_PLAYERMGR	= "PlayerMgr";
	
	public GameSupport()
	{
	}
	
	/// <summary>
	/// Errors, including a missing RunScript object, are caught and only logged, so callers never
	/// see an exception. The requested id is stored in Loading.CurSceneID, and then scene index 7
	/// is loaded. An id not below Application.levelCount (for example 9 when there are 9 scenes)
	/// loads nothing, but RunScript is still marked DontDestroyOnLoad.
	/// </summary>
	public static void GrabChangeScene(int nSceneID)
	{
		try
		{
			GameObject go = GameObject.Find(NAME_RUNSCRIPT);
			if(!go)
			{
				throw new NullReferenceException();
			}
			UnityEngine.Object.DontDestroyOnLoad(go);
			if(nSceneID < Application.levelCount)
			{
				Loading.CurSceneID = nSceneID;
				Application.LoadLevel(7);
			}
		}
		catch(Exception e)
		{
			Debug.LogException(e);
		}
	}
	
	/// <summary>
	/// GameObject.Find only sees active objects, so an inactive RunScript also throws here. An
	/// object that is present but lacks the component returns null rather than throwing.
	/// </summary>
	public static ResourceManager GetResourceManager()
	{
		GameObject go = GameObject.Find(NAME_RUNSCRIPT);
		if(!go)
		{
			throw new NullReferenceException();
		}
		return go.GetComponent<ResourceManager>();
	}
	
	public static EquipManager GetEquipManager()
	{
		GameObject go = GameObject.Find(NAME_RUNSCRIPT);
		if(!go)
		{
			throw new NullReferenceException();
		}
		return go.GetComponent<EquipManager>();
	}
	
	public static EffectManager GetEffectManager()
	{
		GameObject go = GameObject.Find(NAME_RUNSCRIPT);
		if(!go)
		{
			throw new NullReferenceException();
		}
		return go.GetComponent<EffectManager>();
	}
	
	public static EffectPlayer GetEffectPlayer()
	{
		GameObject go = GameObject.Find(NAME_RUNSCRIPT);
		if(!go)
		{
			throw new NullReferenceException();
		}
		return go.GetComponent<EffectPlayer>();
	}
	
	public static MusicManager GetMusicManager()
	{
		GameObject go = GameObject.Find(NAME_RUNSCRIPT);
		if(!go)
		{
			throw new NullReferenceException();
		}
		return go.GetComponent<MusicManager>();
	}
	
	public static PlayerManager GetPlayerManager()
	{
		GameObject go = GameObject.Find(NAME_PLAYERMGR);
		if(!go)
		{
			throw new NullReferenceException();
		}
		return go.GetComponent<PlayerManager>();
	}
	
	public static HttpSession GetHttpSession()
	{
		GameObject go = GameObject.Find(NAME_RUNSCRIPT);
		if(!go)
		{
			throw new NullReferenceException();
		}
		return go.GetComponent<HttpSession>();
	}
	
	public static FriendManager GetFriendManager()
	{
		GameObject go = GameObject.Find(NAME_RUNSCRIPT);
		if(!go)
		{
			throw new NullReferenceException();
		}
		return go.GetComponent<FriendManager>();
	}
	
	/// <summary>
	/// Generic form of the getters above, for any MonoBehaviour attached to the RunScript object.
	/// </summary>
	public static T GetRunScript<T>() where T : MonoBehaviour
	{
		GameObject go = GameObject.Find(NAME_RUNSCRIPT);
		if(!go)
		{
			throw new NullReferenceException();
		}
		return go.GetComponent<T>();
	}	
	
	public static void RegisterUIEvent(string szSource,string szTarget,string szFunctonName,UIButtonMessage.Trigger trigger)
	{
		GameObject goSource = GameObject.Find(szSource);
		if(!goSource)
		{
			throw new NullReferenceException();
		}
		
		GameObject goTarget = GameObject.Find(szTarget);
		if(!goTarget)
		{
			throw new NullReferenceException();
		}
		
		// Every call adds another UIButtonMessage, so registering the same source twice leaves two
		// such components on it.
		UIButtonMessage message = goSource.AddComponent<UIButtonMessage>();
		if(message)
		{
			message.target = goTarget;
			message.functionName = szFunctonName;
			message.trigger = trigger;
		}
	}
	
	public static void RegisterClickedEvent(GameObject goTarget,UIEventListener.VoidDelegate execute)
	{
		if(!goTarget)
		{
			throw new NullReferenceException();
		}
		// Assignment replaces any handler previously set on onClick instead of adding to it; the
		// other register methods behave the same way.
		UIEventListener.Get(goTarget).onClick = execute;
	}
	
	public static void RegisterClickedEvent(string szName,UIEventListener.VoidDelegate execute)
	{
		GameObject go = GameObject.Find(szName);
		if(!go){
			throw new NullReferenceException(szName);
		}
		UIEventListener.Get(go).onClick = execute;
	}
	
	public static void RegisterPressedEvent(GameObject goTarget,UIEventListener.BoolDelegate execute)
	{
		if(!goTarget)
		{
			throw new NullReferenceException();
		}
		UIEventListener.Get(goTarget).onPress = execute;
	}

	public static void RegisterCheckBox(string szName, UICheckbox.OnStateChange execute)
	{		
		GameObject go = GameObject.Find(szName);
		if(!go)
		{
			throw new NullReferenceException(szName);
		}
		UICheckbox cb = go.GetComponent<UICheckbox>();
		if(cb)
		{
			cb.onStateChange = execute;
		}
	}
	
	public static GameObject DepthFindChild(GameObject goParent,string childName)
	{
		// An empty name throws ArgumentNullException. The search covers the parent itself and, by
		// Unity's default, only active descendants. It returns the first Transform whose name
		// matches, or null.
		if(!goParent || childName.Length == 0)
		{
			throw new ArgumentNullException();
		}
		Transform[] childs = goParent.GetComponentsInChildren<Transform>();
		foreach(Transform child in childs)
		{
			if(child.name == childName)
				return child.gameObject;
		}
		return null;
	}
	
	public static void SetText(string szName,string text)
	{
		GameObject go = GameObject.Find(szName);
		if(go)
		{
			UILabel label = go.GetComponent<UILabel>();
			if(label)
			{
				label.text = text;
			}
		}
	}
	
	public static void SetImage(string szName,string text)
	{
		GameObject go = GameObject.Find(szName);
		if(go)
		{
			UISprite sprite = go.GetComponent<UISprite>();
			if(sprite)
			{
				sprite.spriteName = text;
			}
		}
	}
}
