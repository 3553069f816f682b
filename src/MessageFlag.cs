/*
 * Holds unread-notice counters: per-friend chat counts in ChatFlag, plus friend-request and power
 * counts.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessageFlag : MonoBehaviour 
{
    public List<ChatTipItem> ChatFlag = new List<ChatTipItem>();

    public int FriendReqFlag { get; set; }
    public int PowerFlag { get; set;}
}

public class ChatTipItem
{
    /// <summary>
    /// Pairs one friend name with that friend's chat count.
    /// </summary>
    public ChatTipItem(string fname,int cnum)
    {
        FriendName = fname;
        ChatNum = cnum; 
    }

    public string FriendName { get; set; }
    public int ChatNum { get; set; }
}
