using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Downloads the asset bundles a scene needs and holds them by URL. Loading queues the URLs,
/// calls StartLoad and polls IsFnish; the scenes then take the assets with QueryAsset.
/// </summary>
public class ResourceManager : MonoBehaviour
{
	/// <summary>
	/// One queued download: the URL and the version that LoadFromCacheOrDownload caches it under.
	/// </summary>
	private class LoadItem
	{
		public string URL;
		public int Version;
	}

	private Dictionary<string, AssetBundle> dBundle = new Dictionary<string, AssetBundle>();
	private List<LoadItem> lQueue = new List<LoadItem>();
	private bool bLoading = false;

	/// <summary>
	/// A URL that is already held or already queued is not queued again.
	/// </summary>
	public void AddToLoadQueue(string szURL, int nVersion)
	{
		if (Exist(szURL))
		{
			return;
		}

		foreach (LoadItem item in lQueue)
		{
			if (item.URL == szURL)
			{
				return;
			}
		}

		LoadItem load = new LoadItem();
		load.URL = szURL;
		load.Version = nVersion;
		lQueue.Add(load);
	}

	/// <summary>
	/// Downloads the queue in order. A second call while loading only lets the running load pick
	/// up what was queued since.
	/// </summary>
	public void StartLoad()
	{
		if (!bLoading)
		{
			bLoading = true;
			StartCoroutine(LoadQueue());
		}
	}

	private IEnumerator LoadQueue()
	{
		while (lQueue.Count > 0)
		{
			LoadItem item = lQueue[0];
			lQueue.RemoveAt(0);

			WWW ws = WWW.LoadFromCacheOrDownload(item.URL, item.Version);
			yield return ws;

			AddResource(item.URL, ws);
		}

		bLoading = false;
	}

	/// <summary>
	/// True when the queue is empty and no download is running. A failed download counts as done
	/// (it is logged), so the Loading scene never waits forever.
	/// </summary>
	public bool IsFnish()
	{
		return !bLoading && lQueue.Count == 0;
	}

	/// <summary>
	/// Registers a finished download under szURL. A URL already held keeps its first bundle, and
	/// the new copy is unloaded.
	/// </summary>
	public void AddResource(string szURL, WWW ws)
	{
		if (ws.error != null)
		{
			Debug.LogWarning(">> Resource load failed : " + szURL + " " + ws.error);
			return;
		}

		AssetBundle bundle = ws.assetBundle;
		if (!bundle)
		{
			Debug.LogWarning(">> Resource is not an asset bundle : " + szURL);
			return;
		}

		if (Exist(szURL))
		{
			if (dBundle[szURL] != bundle)
			{
				bundle.Unload(false);
			}
			return;
		}

		dBundle[szURL] = bundle;
	}

	public bool Exist(string szURL)
	{
		AssetBundle bundle;
		return dBundle.TryGetValue(szURL, out bundle) && bundle;
	}

	/// <summary>
	/// The main asset of the bundle held under szURL: a TextAsset for a config, a prefab for a
	/// skeleton, an outfit or an effect, an Animation for an action, an AudioClip for music. null
	/// when the URL is not held.
	/// </summary>
	public Object QueryAsset(string szURL)
	{
		AssetBundle bundle = QueryAssetBundle(szURL);
		if (bundle)
		{
			return bundle.mainAsset;
		}

		return null;
	}

	/// <summary>
	/// null when the URL is not held.
	/// </summary>
	public AssetBundle QueryAssetBundle(string szURL)
	{
		AssetBundle bundle;
		if (dBundle.TryGetValue(szURL, out bundle) && bundle)
		{
			return bundle;
		}

		return null;
	}

	/// <summary>
	/// Drops every held bundle; the queue is kept. bAllObjects is passed to AssetBundle.Unload:
	/// true also destroys the assets taken from the bundles, false leaves live copies alone.
	/// </summary>
	public void UnloadAsset(bool bAllObjects)
	{
		foreach (KeyValuePair<string, AssetBundle> pair in dBundle)
		{
			if (pair.Value)
			{
				pair.Value.Unload(bAllObjects);
			}
		}

		dBundle.Clear();
	}
}
