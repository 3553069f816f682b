/*
 * Keeps two name-keyed tables, one of friends and one of friend requests. Adding a name already
 * present keeps the first entry, and deleting an absent name does nothing; Query throws with the
 * name as the message when no friend has it.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendManager : MonoBehaviour
{
	// 好友列表
	private	Dictionary<string, FriendItem>	dFriend	=	new Dictionary<string, FriendItem> ();
	private	Dictionary<string, FriendItem>	dReqList=	new Dictionary<string, FriendItem>();
	
	public	void	AddFriend(FriendItem item)
	{
		if(!dFriend.ContainsKey(item.name))
		{
			dFriend.Add(item.name,item);
		}
	}
	

	public	FriendItem Query(string szName)
	{
		if(!dFriend.ContainsKey(szName))
		{
			throw new System.NullReferenceException(szName);
		}
		
		return dFriend[szName];
	}
	
	public	void DelFriend(string szName)
	{
		if(dFriend.ContainsKey(szName))
		{
			dFriend.Remove(szName);
		}
	}
	
	public 	void	AddRequest(FriendItem item)
	{
		if(!dReqList.ContainsKey(item.name))
		{
			dReqList.Add(item.name,item);
		}
	}
	
	public	void	DelRequest(string szName)
	{
		if(dReqList.ContainsKey(szName))
		{
			dReqList.Remove(szName);
		}
	}
	
	public	Dictionary<string,FriendItem>	FriendList
	{
		// Returns the live table, so changes made through it affect this manager.
		get{ return dFriend;}
	}
	
	public 	Dictionary<string,FriendItem>	RequestList
	{
		get{return dReqList;}
	}
}
