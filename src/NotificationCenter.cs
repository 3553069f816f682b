#region 系统命名空间
using UnityEngine;
using System.Collections.Generic;
#endregion

/// <summary>
/// Delivers named events to the components that observe them. An observer receives a Notification
/// through SendMessage(name, notification), so it only needs a method of that name taking a
/// Notification, of any access level.
/// </summary>
public class NotificationCenter
{
	private static NotificationCenter defaultCenter = null;

	// 事件名 -> 观察者
	private Dictionary<string, List<Component>> dObserver = new Dictionary<string, List<Component>>();

	/// <summary>
	/// The one center of the game, created on first use.
	/// </summary>
	public static NotificationCenter DefaultCenter()
	{
		if (defaultCenter == null)
		{
			defaultCenter = new NotificationCenter();
		}

		return defaultCenter;
	}

	/// <summary>
	/// Adding the same observer twice for one name delivers to it once.
	/// </summary>
	public void AddObserver(Component observer, string name)
	{
		if (!observer || string.IsNullOrEmpty(name))
		{
			return;
		}

		List<Component> list;
		if (!dObserver.TryGetValue(name, out list))
		{
			list = new List<Component>();
			dObserver.Add(name, list);
		}

		if (!list.Contains(observer))
		{
			list.Add(observer);
		}
	}

	/// <summary>
	/// Observers whose object has been destroyed are dropped instead of called, since nothing
	/// removes them when their screen closes.
	/// </summary>
	public void PostNotification(Component aSender, string aName)
	{
		Notification aNotification = new Notification(aSender, aName);
		List<Component> list;
		if (!dObserver.TryGetValue(aNotification.name, out list))
		{
			return;
		}

		list.RemoveAll(observer => !observer);

		// A copy, so an observer may add observers while being called.
		foreach (Component observer in list.ToArray())
		{
			if (observer)
			{
				observer.gameObject.SendMessage(aNotification.name, aNotification, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
