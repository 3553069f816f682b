/*
 * Runs a one-to-one chat panel with the player named in targetName. Start finds its widgets,
 * switches the panel to voice mode and starts polling the server every five seconds. Received
 * messages and sends the server confirms go into the shared ChatContents store and set updateFlag,
 * and Update then rebuilds the whole list from that store once. Voice messages are recorded from
 * the default microphone and compressed before being sent as a chat request; once the reply
 * carries a chat id, the bytes are uploaded and saved locally under it. targetName must be set
 * before Start, which writes it to the title label and polls with it.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIChat : MonoBehaviour
{
    /// <summary>
    /// Microphone sample rate in samples per second; StopRecording also divides the recording
    /// position by it, so 16000 samples count as 2 seconds.
    /// </summary>
    public  const int SamplingRate = 8000;

    enum ChatTab
    {
        stringTab,
        soundTab,
    }

    private GameObject input;
    private GameObject chatList;
    private GameObject chatSend;
    private GameObject speakSend;
    private GameObject phiz;
    private GameObject switchTab;
    private GameObject scrollBar;

    /// <summary>
    /// Set by OnEnable, UpdateText, received messages and confirmed sends; Update clears it and
    /// rebuilds only once however many times it was set.
    /// </summary>
    private bool updateFlag;
    
    public string targetName { set; get; }

    //录音
    private AudioClip clip;
    /// <summary>
    /// Compressed bytes of the latest recording. The text-send callback reads this field when its
    /// reply arrives, while StopRecording copies it into a local at send time.
    /// </summary>
    private byte[] recordData;
    private ChatMsg sendMsg;

    /// <summary>
    /// Starts at the default stringTab, so the OnSwitch(null) call in Start puts the panel into
    /// voice mode first.
    /// </summary>
    private ChatTab tabType;

    void Start()
    {
        GameSupport.RegisterClickedEvent("ChatClose", OnClose);
        GameSupport.RegisterClickedEvent("ChatSend", OnSend);
        GameObject.Find("CHAT_TARGET").GetComponent<UILabel>().text = targetName;
        GameSupport.RegisterClickedEvent("SwitchButton", OnSwitch);
        input = GameObject.Find("ChatInput");
        // Each missing widget throws and aborts Start, so the polling set up at the end is never
        // started.
        if( input == null )
        {
            throw new System.NullReferenceException();
        }
        chatSend = GameObject.Find("ChatSend");
        if (chatSend == null)
        {
            throw new System.NullReferenceException();
        }
        speakSend = GameObject.Find("CHATSPEAKBTN");
        if (speakSend == null)
        {
            throw new System.NullReferenceException();
        }
        GameSupport.RegisterPressedEvent(speakSend, OnRecord);
        phiz = GameObject.Find("Phiz");
        if (phiz == null)
        {
            throw new System.NullReferenceException();
        }
        switchTab = GameObject.Find("SwitchButton");
        if (switchTab == null)
        {
            throw new System.NullReferenceException();
        }
        chatList = GameObject.Find("CHATLIST");
        if(chatList == null)
        {
            throw new System.NullReferenceException();
        }
        scrollBar = GameObject.Find("Scroll Bar");
        if( scrollBar == null )
        {
            throw new System.NullReferenceException("Scroll Bar");
        }
        // Also sets the switch button sprite to match the starting mode.
        OnSwitch(null);
        // RequestMsg is looked up by name, so renaming it stops polling without a compile error;
        // the first poll runs at once, then every 5 seconds.
        InvokeRepeating("RequestMsg", 0, 5);
  
    }

    void OnEnable()
    {
        // Forces a rebuild whenever the panel is shown again, so the list matches the store.
        updateFlag = true;
    }

    void OnDisable()
    {
    }

    void Update()
    {
        if (updateFlag)
        {
            updateFlag = false;
            // The loop relies on childCount dropping on every pass, so each removal must take the
            // child out of the hierarchy right away.
            while(chatList.transform.childCount > 0)
            {
                NGUITools.Destroy(chatList.transform.GetChild(0).gameObject);
            }
            Dictionary<string, List<ChatMsg>> chats = ChatContents.cChat.Chats;
            // With no stored conversation for targetName the list is left empty after clearing.
            if( chats.ContainsKey(targetName) == false)
            {
                return;
            }
            List<ChatMsg> contents = chats[targetName];
            // Each prefab is loaded at most once per rebuild, and only if a message of that side
            // is present.
            GameObject selfObj = null;
            GameObject otherObj = null;
            string selfNick = GameSupport.GetPlayerManager().GetMain().Nick;
            for( int k = 0; k < contents.Count; k++)
            {
                ChatMsg msg = contents[k];
                // Only messages whose sender equals the player's own nick use the self prefab;
                // polled messages are tagged with targetName, so they use the other one.
                if( msg.ChatFrom == selfNick)
                {
                    if( !selfObj)
                    selfObj = Resources.Load("UICHATITEMSELF") as GameObject;
                    GameObject item = NGUITools.AddChild(chatList, selfObj);
                    UIChatItem chatItem = item.AddComponent<UIChatItem>();
                    // The zero-padded index keeps names in message order when sorted as text, e.g.
                    // k = 7 gives ChatItem00007.
                    item.name = string.Format("ChatItem{0:D5}", k);
                    chatItem.msg = msg;
                }
                else
                {
                    if( !otherObj)
                    otherObj = Resources.Load("UICHATITEMOTHER") as GameObject;
                    GameObject item = NGUITools.AddChild(chatList, otherObj);
                    UIChatItem chatItem = item.AddComponent<UIChatItem>();
                    item.name = string.Format("ChatItem{0:D5}", k);
                    chatItem.msg = msg;
                }
                
            }
            UIGrid grid = chatList.GetComponent<UIGrid>();
            if( grid )
            {
                grid.Reposition();
            }
            // A value of 1.0 moves the scroll bar to its far end after the grid has been laid out.
            scrollBar.GetComponent<UIScrollBar>().scrollValue = 1.0f;
            Resources.UnloadUnusedAssets();
        }
    }

    void OnClose(GameObject o)
    {
        // Destroying the panel also ends the repeating RequestMsg poll.
        Destroy(this.gameObject);
    }

    void OnSwitch(GameObject o)
    {
        // Voice mode shows only the hold-to-talk button; text mode shows the input field, the send
        // button and phiz instead.
        if( tabType == ChatTab.stringTab)
        {
            tabType = ChatTab.soundTab;
            chatSend.SetActive(false);
            speakSend.SetActive(true);
            phiz.SetActive(false);
            input.SetActive(false);
        }
        else
        {
            tabType = ChatTab.stringTab;
            chatSend.SetActive(true);
            speakSend.SetActive(false);
            phiz.SetActive(true);
            input.SetActive(true);
        }
        // The sprite is picked from the mode just set.
        switchTab.transform.Find("Background").gameObject.GetComponent<UISprite>().spriteName = tabType == ChatTab.stringTab ? "UI_Chat06" : "UI_Chat05";  
    }

    /// <summary>
    /// Lets other code ask for a rebuild on the next frame.
    /// </summary>
    public void UpdateText()
    {
        updateFlag = true;
    }

    private void RequestMsg()
    {
        // Without a session this tick is skipped and the next one retries.
        HttpSession session = GameSupport.GetHttpSession();
        if( session == null )
        {
            return;
        }
        Player player = GameSupport.GetPlayerManager().GetMain();
        session.requestChat(player.ID, targetName, OnReceiveMsg);
    }

    void OnReceiveMsg(string msg)
    {
        SCNetChat chat = HttpProtocl.ConvertObject<SCNetChat>(msg);
        // Only a zero ret with at least one entry stores messages and triggers a rebuild; any
        // other reply is only logged.
        if ( chat.ret == 0 && chat.chat.Count > 0)
        {
            for (int k = 0; k < chat.chat.Count; k++)
            {
                SCChatMsg schat = chat.chat[k];
                ChatMsg cmsg = new ChatMsg();
                // Every polled message is stored as sent by targetName to the player, with
                // chattype as Type and chatid as SoundId.
                cmsg.ChatFrom = targetName;
                cmsg.ChatTo = GameSupport.GetPlayerManager().GetMain().Nick;
                cmsg.ChatContent = schat.msg;
                cmsg.SoundId = schat.chatid;
                cmsg.Type = schat.chattype;
                cmsg.ChatTime = schat.time;
                cmsg.Channel = -1;
                ChatContents.cChat.addMsg(ChatContents.ChatType.p2p, cmsg);
            }
            updateFlag = true;
        }
        Debug.Log(msg);
    }

    void OnSend(GameObject o)
    {
        string text = input.GetComponent<UIInput>().text;
        // Empty input sends nothing.
        if (text.Length > 0)
        {
            Player main = GameSupport.GetPlayerManager().GetMain();
            if (main)
            {
                sendMsg = new ChatMsg();
                sendMsg.ChatFrom = main.Nick;
                sendMsg.ChatTo = targetName;
                // Packs sex, vip and text with '|' between them, e.g. Sex 1, Vip 3 and text "hi"
                // give "1|3|hi".
                sendMsg.ChatContent = System.Convert.ToString(main.Sex) + '|' + System.Convert.ToString(main.Vip) + '|' + text;
                // Type 0 marks text; StopRecording uses 1 for voice.
                sendMsg.Type = 0;
                sendMsg.Channel = -1;
                HttpSession session = GameSupport.GetHttpSession();
                // The reply is handed the message it answers, so a second send before it
                // arrives keeps both.
                ChatMsg sent = sendMsg;
                session.sendChat(main.ID, sent, delegate(string reply) { OnSendChat(reply, sent, recordData); });
                // The input is cleared as soon as the request goes out; the message is only stored
                // once OnSendChat sees a successful reply.
                input.GetComponent<UIInput>().text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Pressing the talk button starts recording and releasing it stops recording and sends.
    /// </summary>
    void OnRecord( GameObject o, bool flag)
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

    void OnSendChat(string msg, ChatMsg sendMsg, byte[] recordData)
    {
        // A non-zero ret drops the message, so it is neither stored nor shown.
        SCNetSendChat retSendChat = HttpProtocl.ConvertObject<SCNetSendChat>(msg);
        Player main = GameSupport.GetPlayerManager().GetMain();
        if( retSendChat.ret == 0)
        {
            // A non-empty chatid is used as the sound id. The bytes recorded for this message are
            // uploaded and also stored locally under it.
            if( retSendChat.chatid != string.Empty)
            {
                sendMsg.SoundId = retSendChat.chatid;
                HttpSession session = GameSupport.GetHttpSession();
                session.UploadSound(sendMsg.SoundId, recordData, OnUploadSound);
                
                DbSound dbSound = new DbSound();
                dbSound.InsertSound(sendMsg.SoundId, sendMsg.ChatFrom, sendMsg.ChatTo, recordData);
                dbSound.CloseSqlConnection();
            }
            // Stored after any successful reply, with or without a sound id.
            ChatContents.cChat.addMsg(ChatContents.ChatType.p2p, sendMsg);
            updateFlag = true;
        }
    }

    void OnUploadSound(string msg)
    {
        Debug.Log("----------" + msg);
        
    }

    void StartRecording()
    {
        // Ends any recording still running on the default device (null), so each press starts a
        // fresh clip.
        Microphone.End(null);
        foreach (string device in Microphone.devices)
        {
            Debug.Log("device  " + device);
        }
       
        // Records into clip without looping for at most 10 seconds; after that the device stops on
        // its own.
        clip = Microphone.Start(null, false, 10, SamplingRate);
       

    }

    void StopRecording()
    {
        int seconds;
        int pos = Microphone.GetPosition(null);
        // While still recording, a release under one second (pos below 8000) sends nothing;
        // otherwise whole seconds are kept, e.g. pos 20000 gives 2.
        if( Microphone.IsRecording(null))
        {
            if( pos < SamplingRate )
            {
                return;
            }
            seconds = pos / SamplingRate;
         }
         else
         {
             // Recording has already ended, so the full 10-second limit was used and 10 is
             // reported.
             seconds =10;
         }
        Microphone.End(null);
        recordData = AudioClipCompressor.CompressAudioClip(clip, 1f);
        Player main = GameSupport.GetPlayerManager().GetMain();
        if (main)
        {
            sendMsg = new ChatMsg();
            sendMsg.ChatFrom = main.Nick;
            sendMsg.ChatTo = targetName;
            
            // Voice content ends with the length, e.g. Sex 0, Vip 2 and 4 seconds give "0|2|4''".
            sendMsg.ChatContent = System.Convert.ToString(main.Sex) + '|' + System.Convert.ToString(main.Vip) + '|' + System.Convert.ToString(seconds) + "''";
            sendMsg.Type = 1;
            sendMsg.Channel = -1;
            HttpSession session = GameSupport.GetHttpSession();
            // Locals tie the reply to this message and these bytes even if a later send replaces
            // the fields.
            ChatMsg sent = sendMsg;
            byte[] data = recordData;
            session.sendChat(main.ID, sent, delegate(string reply) { OnSendChat(reply, sent, data); });
        }
    }

     public void PlaySound( AudioClip clip)
    {
         // Uses any listener already in the scene, or adds one here so the clip can be heard; the
         // AudioSource on this object is reused and stopped before its clip is swapped.
         AudioListener listener = FindObjectOfType(typeof(AudioListener)) as AudioListener;
         if( listener == null)
         {
             listener = this.gameObject.AddComponent<AudioListener>();
         }
           
         AudioSource source = this.gameObject.GetComponent<AudioSource>();
         if( source == null)
         {
             source = this.gameObject.AddComponent<AudioSource>();
         }
         source.Stop();
         source.clip = clip;

         source.Play();
    }
   
}
