/*
 * Popup for sending chat, either as typed text or as a voice recording made while the speak button
 * is held. Awake offers the channels that fit the current screen, and onSelectionChange maps the
 * choice to channel. Both send paths build a ChatMsg of sex|vip|body and post it through
 * HttpSession.PubChat. OnSendChat then updates the bugle counts, uploads and caches any voice
 * data, adds the message to the p2all list, flags the open chat view and closes the popup.
 */
using UnityEngine;
using System;

public class UIChatInput : MonoBehaviour
{
	public enum Channel
	{
		Room,
		Hall,
		World,
	}
	private enum ChatTab
	{
		stringTab,
		soundTab,
	}
	
	private ChatTab tabType;
	private Channel channel;
	
	private GameObject speakBtn;
	private GameObject sendBtn;
	private GameObject input;
	private GameObject switchIcon;
	private GameObject selectList;
	private GameObject speakWave;
	private GameObject speakerNumLabel;
	
	private AudioClip clip;
	
	private byte[] recordData;
	private ChatMsg sendMsg;

	void Awake()
	{
		speakBtn = GameSupport.DepthFindChild(gameObject, "BTNTALKSPEAK");
		if(!speakBtn){ throw new System.NullReferenceException("BTNTALKSPEAK"); }
				
		sendBtn = GameSupport.DepthFindChild(gameObject, "BTNSENDTEXT");
		if(!sendBtn){ throw new System.NullReferenceException("BTNSENDTEXT"); }
		
		input = GameSupport.DepthFindChild(gameObject, "Input");
		if(!input){ throw new System.NullReferenceException("Input"); }
		
		switchIcon = GameSupport.DepthFindChild(gameObject, "SWITCH");
		if(!switchIcon){ throw new System.NullReferenceException("SWITCH"); }

		selectList = GameSupport.DepthFindChild(gameObject, "POPUPSPEAKER");
		if(!selectList){ throw new System.NullReferenceException("POPUPSPEAKER"); }
		
		speakWave = GameSupport.DepthFindChild(gameObject, "SPEAKWAVE");
		if(!speakWave){ throw new System.NullReferenceException("SPEAKWAVE"); }
		
		speakerNumLabel = GameSupport.DepthFindChild(gameObject, "LABELSPEAKER");
		if(!speakerNumLabel){ throw new System.NullReferenceException("LABELSPEAKER"); }
		
		selectList.GetComponent<UIPopupList>().onSelectionChange = onSelectionChange;
		
		Player player = GameSupport.GetPlayerManager().GetMain();
		UIPopupList popList = selectList.GetComponent<UIPopupList>();
		
		// The list offers Room, Hall and World in a room, Hall and World where a UIHALL object
		// exists, and World only elsewhere; the first entry is selected.
		if(Loading.CurSceneID == (int)LEVELS.ROOM)
		{
			popList.items = new System.Collections.Generic.List<string>()
				{ Internationalization.QueryLocalText(10040), Internationalization.QueryLocalText(10041), Internationalization.QueryLocalText(10042) };
		}
		else if(GameObject.Find("UIHALL"))
		{
			popList.items = new System.Collections.Generic.List<string>()
				{ Internationalization.QueryLocalText(10041), Internationalization.QueryLocalText(10042) };
		}
		else
		{
			popList.items = new System.Collections.Generic.List<string>() { Internationalization.QueryLocalText(10042) };
		}
		
		popList.selection = popList.items[0];
	}

	void Start ()
	{
		speakWave.SetActive(false);
		
		GameSupport.RegisterClickedEvent(sendBtn, SendText);
		GameSupport.RegisterClickedEvent("INPUTBG", Close);
		GameSupport.RegisterClickedEvent("BTNSWITCH", SwitchTab);
		
		GameObject btnTalk = GameSupport.DepthFindChild(gameObject, "BTNTALKSPEAK");
		if(btnTalk)
		{
			GameSupport.RegisterPressedEvent (btnTalk, OnRecording);
		}
		
		// SwitchTab flips the tab, so setting soundTab first makes the popup open in text mode.
		tabType = ChatTab.soundTab;
		SwitchTab(null);
	}
	
	void SendText(GameObject sender)
	{
		GameObject o = GameSupport.DepthFindChild(gameObject, "Input");
		if(o)
		{
			string text = o.GetComponent<UIInput>().text;
			text = text.Trim();
			// Blank or whitespace-only input sends nothing and leaves the popup open.
			if(text.Length > 0)
			{
				Player player = GameSupport.GetPlayerManager().GetMain();
				HttpSession session = GameSupport.GetHttpSession();
				if(session && player)
				{
					sendMsg = new ChatMsg();
					sendMsg.ChatFrom = player.Nick;
					sendMsg.ChatTo = string.Empty;
					sendMsg.ChatContent = Convert.ToString(player.Sex) + "|" + Convert.ToString(player.Vip) + "|" + text;
					sendMsg.Type = 0;
					// The enum's value is sent, so Room, Hall and World go as 0, 1 and 2.
					sendMsg.Channel = Convert.ToInt16(channel);
					// The reply is handed the message it answers, so a second send before it
					// arrives keeps both.
					ChatMsg sent = sendMsg;
					session.PubChat(player.ID, sent, delegate(string reply) { OnSendChat(reply, sent, recordData); });
				}
			}
		}
	}
	
	void Close(GameObject sender)
	{
		NGUITools.Destroy(gameObject);
	}

	void SwitchTab(GameObject sender)
	{
		if(tabType == ChatTab.stringTab)
		{
			tabType = ChatTab.soundTab;

			speakBtn.SetActive(true);
			sendBtn.SetActive(false);
			input.SetActive(false);
			
			switchIcon.GetComponent<UISprite>().spriteName = "UIHallIcon_Text";
		}
		else
		{
			tabType = ChatTab.stringTab;
			
			speakBtn.SetActive(false);
			sendBtn.SetActive(true);
			input.SetActive(true);
			
			switchIcon.GetComponent<UISprite>().spriteName = "UIHallIcon_Speak";
		}
	}

	/// <summary>
	/// Matches the localized texts used in Awake. Nothing changes without a SPEAKERICON object and
	/// a main player, so channel keeps its earlier value, which is Room by default. The label shows
	/// the small bugle count for Hall and the big one for World.
	/// </summary>
	void onSelectionChange(string item)
	{
		Player player = GameSupport.GetPlayerManager().GetMain();
		GameObject speakChannelIcon = GameObject.Find("SPEAKERICON");
		if(speakChannelIcon != null && player != null)
		{
			if(item == Internationalization.QueryLocalText(10040))
			{
				channel = Channel.Room;
				speakerNumLabel.GetComponent<UILabel>().text = string.Empty;
				speakChannelIcon.GetComponent<UISprite>().spriteName = "UIHallIcon_Create";
			}
			else if(item == Internationalization.QueryLocalText(10041))
			{
				channel = Channel.Hall;
				speakerNumLabel.GetComponent<UILabel>().text = Convert.ToString(player.SmallBugle);
				speakChannelIcon.GetComponent<UISprite>().spriteName = "SpeakSmall";
			}
			else
			{
				channel = Channel.World;
				speakerNumLabel.GetComponent<UILabel>().text = Convert.ToString(player.BigBugle);
				speakChannelIcon.GetComponent<UISprite>().spriteName = "SpeakBig";
			}
		}
	}
	
	void OnRecording(GameObject o, bool flag)
	{
		if(flag)
		{
			StartRecording();
		}
		else
		{
			StopRecording();
		}
	}

	void StartRecording()
	{
		speakWave.SetActive(true);
		// Ends any recording still running on the default device before starting a new one that
		// lasts at most 10 seconds and does not loop.
		Microphone.End(null);
		foreach (string device in Microphone.devices)
        {
			Debug.Log("device  " + device);
        }
		
		clip = Microphone.Start(null, false, 10, UIChat.SamplingRate);
	}
	
	void StopRecording()
	{
		speakWave.SetActive(false);
		
		int time;
		int count = Microphone.GetPosition(null);
		// While the microphone is still recording, the duration is the whole seconds recorded: at
		// a rate of 8000, position 20000 gives 2. Under one second, the method returns without
		// sending. If recording has already stopped, the 10-second limit was reached.
		if(Microphone.IsRecording(null))
		{
			if(count < UIChat.SamplingRate)
			{
				return;
			}
			
			time = count/UIChat.SamplingRate;
		}
		else
		{
			time = 10;
		}
		
		Microphone.End(null);
		
		recordData = AudioClipCompressor.CompressAudioClip(clip,1.0f);
		Player player = GameSupport.GetPlayerManager().GetMain();
		if(player)
		{
			sendMsg = new ChatMsg();
			sendMsg.ChatFrom = player.Nick;
			sendMsg.ChatTo = string.Empty;
			// The voice body is the seconds plus two apostrophes, such as "2''", which ChatItem
			// parses back to time its playing frame.
			sendMsg.ChatContent = Convert.ToString(player.Sex) + "|" + Convert.ToString(player.Vip) + "|" + Convert.ToString(time) + "''";
			sendMsg.Type = 1;
			sendMsg.Channel = Convert.ToInt16(channel);
			HttpSession session = GameSupport.GetHttpSession();
			ChatMsg sent = sendMsg;
			// Copying the current recording keeps this reply tied to it, even if a later recording
			// replaces recordData.
			byte[] data = recordData;
			session.PubChat(player.ID, sent, delegate(string reply) { OnSendChat(reply, sent, data); });
		}
	}
	
	void OnSendChat(string msg, ChatMsg sendMsg, byte[] recordData)
	{
		SCNetSendChat rec = HttpProtocl.ConvertObject<SCNetSendChat>(msg);
		Player player = GameSupport.GetPlayerManager().GetMain();
		// Only ret 0 changes anything; the popup closes whatever the result.
		if(rec.ret == 0)
		{
			// type picks which bugle count val replaces: 1 for the small one, 2 for the big one.
			if(rec.type == 1)
			{
				player.SmallBugle = rec.val;
			}
			else if(rec.type == 2)
			{
				player.BigBugle = rec.val;
			}

			// A non-empty chatid becomes the SoundId; the data is uploaded and stored in DbSound
			// under it, so the sender's own row plays from the local store.
			if(rec.chatid != string.Empty)
			{
				sendMsg.SoundId = rec.chatid;

				HttpSession session = GameSupport.GetHttpSession();
				session.UploadSound(sendMsg.SoundId, recordData, OnUploadSound);
								
				DbSound _sd = new DbSound();
				_sd.InsertSound(rec.chatid, player.Nick , string.Empty, recordData);
				_sd.CloseSqlConnection();
			}

			ChatContents.cChat.addMsg(ChatContents.ChatType.p2all, sendMsg);
			// Only one view is flagged, MainChat first; the message joins p2all either way.
			if(MainChat.mChat != null)
			{
				MainChat.mChat.UpdateFlag();
			}
			else if(MiniChat.miniChat != null)
			{
				MiniChat.miniChat.UpdateFlag();
			}
		}
		
		Close(null);
	}
	
	void OnUploadSound(string msg)
	{
		Debug.Log("UpdateLoad Sound Successfull!");
	}
}
