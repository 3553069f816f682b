/*
 * Spawns effect prefabs named in the effect table and, for effects with a duration, destroys them
 * once it has passed. One PlayEffect overload attaches the effect under a given parent, the other
 * places it at a world position under this object, and PlaySceneEffect mounts it under a scene
 * object named in the table. Each looks the item up in the effect manager, loads the prefab from
 * the resource manager and instantiates it. Waiting and destroying happen in coroutines owned by
 * this component.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class EffectPlayer : MonoBehaviour {	
	private EffectManager efMgr;
	/// <summary>
	/// IDs of bFirst effects that are still alive; while an ID is here, a new bFirst request for it
	/// is ignored.
	/// </summary>
	private Dictionary<int,int>	dFirst = new Dictionary<int, int> ();

	void Awake ()
	{
		efMgr = GameSupport.GetEffectManager ();
		if (!efMgr) {
			throw new System.NullReferenceException ();
		}
	}
	
	void OnDestroy()
	{
		// Ends the pending duration timers together with this component.
		StopAllCoroutines ();
	}

	public	void	PlayEffect (int	nResourceID,Transform parent,bool bFirst)
	{
		try
		{
			EffectItem item	=	GameSupport.GetEffectManager().Query(nResourceID);
			// A positive Duration means a timed effect; zero or less spawns the effect and leaves
			// it in place, with no timer to destroy it.
			if (item.Duration > 0)
			{
				// With bFirst, the effect plays only if no earlier bFirst copy with the same ID is
				// still alive; without it, copies may overlap.
				if (bFirst)
				{
					if (!dFirst.ContainsKey (nResourceID))
					{
						StartCoroutine (SetPlayEffect(item, parent, bFirst));
					}
				}
				else
				{
					StartCoroutine (SetPlayEffect(item, parent, bFirst));
				}	
			}
			else
			{
				// 获取使用效果的位置
				string szEffectPath = WUrl.GetEffectURL(item.Name);
				UnityEngine.Object  uoEffect = GameSupport.GetResourceManager().QueryAsset(szEffectPath);
				if(!uoEffect)
				{
					throw new System.NullReferenceException(item.Name);
				}
				
				// 激活粒子
				GameObject goUse = UnityEngine.Object.Instantiate(uoEffect) as GameObject;
				if(!goUse)
				{
					throw new System.NullReferenceException();
				}
				goUse.transform.name = item.ID.ToString();
				goUse.transform.parent = parent;
				goUse.transform.localPosition = Vector3.zero;
			}
		}
		catch(System.Exception e)
		{
			Debug.LogException(e);
		}
	}

	private	IEnumerator  SetPlayEffect (EffectItem item,Transform parent, bool bFirst)
	{
		string szEffectPath	= WUrl.GetEffectURL (item.Name);
		UnityEngine.Object uoEffect	= GameSupport.GetResourceManager ().QueryAsset (szEffectPath);
		if (!uoEffect) {
			throw new System.NullReferenceException (item.Name);
		}
		
		GameObject goEffect	= UnityEngine.Object.Instantiate (uoEffect) as GameObject;
		if (!goEffect) {
			throw new System.NullReferenceException ();
		}
		// Marked only once the effect exists, so a failed load does not block the ID for good.
		if (bFirst)
		{
			dFirst.Add (item.ID,item.ID);
		}
		goEffect.transform.name = item.ID.ToString ();
		goEffect.transform.parent = parent;
		goEffect.transform.localPosition = Vector3.zero;
		
		yield return new WaitForSeconds (item.Duration);
		
		// Freeing the ID when the effect ends lets the next bFirst request play it again.
		if (bFirst)
		{
			dFirst.Remove (item.ID);
		}
		UnityEngine.Object.Destroy (goEffect);
	}
	
	public	void	PlayEffect (int	nResourceID, Vector3 vPos)
	{
		try
		{
			StartCoroutine (SetPlayEffect(nResourceID,vPos));
		}
		catch(Exception e)
		{
			Debug.LogException(e);
		}
	}

	private	IEnumerator  SetPlayEffect (int nResourceID,Vector3 vPos)
	{
		EffectItem item	= GameSupport.GetEffectManager ().Query (nResourceID);
		
		// 获取使用效果的位置
		string szEffectPath = WUrl.GetEffectURL (item.Name);
		UnityEngine.Object  uoEffect = GameSupport.GetResourceManager ().QueryAsset (szEffectPath);
		if (!uoEffect) {
			throw new System.NullReferenceException (item.Name);
		}
		
		// 激活粒子
		GameObject goEffect = UnityEngine.Object.Instantiate (uoEffect) as GameObject;
		if (!goEffect) {
			throw new System.NullReferenceException ();
		}
		// Parented to this object first, then moved to vPos in world space, so it starts at vPos
		// and afterwards moves with this object.
		goEffect.transform.parent = this.transform;
		goEffect.transform.localPosition = Vector3.zero;
		goEffect.transform.position = vPos;
		goEffect.transform.name = item.ID.ToString();
		yield return new WaitForSeconds (item.Duration);
		
		UnityEngine.Object.Destroy (goEffect);
	}
	
	// 播放场景效果
	public	void	PlaySceneEffect (int nResourceID)
	{
		try
		{
			StartCoroutine(SetSceneEffect(nResourceID));
		}
		catch(Exception e)
		{
			Debug.LogException(e);
		}	
	}
	
	private	IEnumerator SetSceneEffect (int nResourceID)
	{
		EffectItem item	= GameSupport.GetEffectManager ().Query (nResourceID);
		
		string szEffectPath = WUrl.GetEffectURL (item.Name);
		UnityEngine.Object  uoEffect = GameSupport.GetResourceManager ().QueryAsset (szEffectPath);
		if (!uoEffect) {
			throw new System.NullReferenceException (item.Name);
		}
		
		GameObject goEffect = UnityEngine.Object.Instantiate (uoEffect) as GameObject;
		if (!goEffect) {
			throw new System.NullReferenceException ();
		}
		
		Transform tParent	=	transform;
		// An empty Mount, or one that names no object in the scene, leaves the effect under this
		// object.
		if (	item.Mount.Length > 0){
			GameObject go	= GameObject.Find(item.Mount);
			if(go)
			{
				tParent	= go.transform;
			}
		}
		goEffect.transform.parent = tParent;
		goEffect.transform.localPosition = Vector3.zero;
		goEffect.transform.name = item.ID.ToString();
		yield return new WaitForSeconds (item.Duration);
		UnityEngine.Object.Destroy (goEffect);

	}
}
