/*
 * Holds one chat message: sender, recipient, text, type, sound ID, time and channel.
 */
using UnityEngine;

public class ChatMsg
{
	public string ChatFrom{get;set;}
	public string ChatTo{get;set;}
	public string ChatContent{get;set;}
	public short Type{get;set;}
	public string	SoundId{get;set;}
	public int	ChatTime{get;set;}
	
	public	int	Channel{get;set;}
}
