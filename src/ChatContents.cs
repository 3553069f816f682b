/*
 * Keeps the chat history in memory: private messages are grouped by the other party's name, and
 * messages to everyone go into one list capped at 100. SubChat asks the HTTP session for a
 * channel's messages and passes that channel's saved time. OnSubChatResult stores the returned
 * time, adds each received entry through addMsg as an all-players message, then refreshes a chat
 * window's flag.
 */
using UnityEngine;
using System.Collections.Generic;

// 聊天内容管理
public class ChatContents : MonoBehaviour
{
	public enum ChatType
	{
		p2p,
		p2all
	}
	
	public static ChatContents cChat;
	private Dictionary<string,List<ChatMsg>> p2pChats;
	private List<ChatMsg> p2allChats;
	
	
	// 各频道时间戳
	private List<int> ltime;
	public ChatContents()
	{
		// Three slots, for channels 0 to 2, each starting at 0.
		ltime = new List<int>();
		ltime.Add(0);
		ltime.Add(0);
		ltime.Add(0);
	}
	
	void Awake()
	{
		cChat = this;
	}

	void OnDestroy()
	{
		cChat = null;
	}
	
	public void ResetTime(int channel)
	{
		if(channel < 0 || channel > 2)
		{
			return;
		}
		ltime[channel] = 0;
	}
	
	void Start ()
	{
		// The collections exist only after Start runs; until then Chats and P2AllChats return
		// null.
		p2pChats = new Dictionary<string, List<ChatMsg>>();
		p2allChats = new List<ChatMsg>();
	}
	
	public Dictionary<string,List<ChatMsg>> Chats
	{
		get
		{
			return p2pChats;
		}
	}
	
	public List<ChatMsg> P2AllChats
	{
		get{
			return p2allChats;
		}
	}
	
	public void addMsg(ChatType type,ChatMsg msg)
	{
		Player mp = GameSupport.GetPlayerManager().GetMain();
		if(!mp)
		{
			throw new System.NullReferenceException();
		}
		if(type == ChatType.p2p)
		{
			// A message the main player sent is filed under its recipient and any other under its
			// sender, so both sides of a conversation share one list keyed by the other party's
			// name.
			if(msg.ChatFrom == mp.Nick)
			{
				if(!p2pChats.ContainsKey(msg.ChatTo))
				{
					p2pChats.Add(msg.ChatTo,new List<ChatMsg>());
				}
				p2pChats[msg.ChatTo].Add(msg);
			}
			else
			{
				if(!p2pChats.ContainsKey(msg.ChatFrom))
				{
					p2pChats.Add(msg.ChatFrom,new List<ChatMsg>());
				}
				p2pChats[msg.ChatFrom].Add(msg);
			}
		}
		else
		{
			p2allChats.Add(msg);
			// Adding the 101st message removes the oldest one, at index 0.
			if(p2allChats.Count > 100)
			{
				p2allChats.RemoveAt(0);
			}
		}
	}
	
	public void SubChat(int channel)
	{
		Player mp = GameSupport.GetPlayerManager().GetMain();
		HttpSession hs = GameSupport.GetHttpSession();
		if(mp && hs)
		{
			hs.SubChat(mp.ID,channel,ltime[channel],OnSubChatResult);
		}
	}
	
	private	void	OnSubChatResult(string msg)
	{
		SCNetSubChat netSubChat = HttpProtocl.ConvertObject<SCNetSubChat>(msg);
		if(netSubChat.ret == 0) 
		{
			// The server's time is kept for this channel and sent back on the next SubChat call
			// for it.
			ltime[netSubChat.channel] = netSubChat.time;
			
			SCChatMsg scChatMsg;
			int count = 0;
			for(count= 0;count< netSubChat.chat.Count;count++)
			{
				scChatMsg = netSubChat.chat[count];
				ChatMsg chatMsg = new ChatMsg();
				chatMsg.ChatFrom = scChatMsg.chatname;
				chatMsg.Channel = netSubChat.channel;
				chatMsg.ChatTime = scChatMsg.time;
				chatMsg.SoundId = scChatMsg.chatid;
				chatMsg.Type = scChatMsg.chattype;
				chatMsg.ChatContent = scChatMsg.msg;
				
				ChatContents.cChat.addMsg(ChatType.p2all,chatMsg);
			}
			// Count ends at the number of received messages, so a flag is updated only when at
			// least one arrived; MiniChat takes priority over MainChat.
			if (count > 0) {
				if (MiniChat.miniChat) {
					MiniChat.miniChat.UpdateFlag ();
				} else if (MainChat.mChat) {
					MainChat.mChat.UpdateFlag ();
				}
			}
		}
	}
}
