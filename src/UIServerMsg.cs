/*
 * Polls the server for messages every ten seconds and reflects the result in the menu. It shows
 * exclamation marks on the mail and friend buttons, and a chat bubble with one tip row per chat
 * entry. Awake finds these objects and hides them. Each message reply fills the shared MessageFlag
 * script, and RefreshMessageFlag reads it to show or hide them. A reply whose signin is above zero
 * triggers a sign-in request; its result opens the sign-in window and updates money and gold.
 * OnGetChat also calls ChatContents.cChat.SubChat for the World channel every ten seconds.
 */
using UnityEngine;
using System;


public class UIServerMsg : MonoBehaviour
{
    public const string GO_LOOKEMAIL = "LOOKEMAIL";
    public const string GO_FRIEND = "FRIEND";

    private GameObject goFriendFlag = null;
    private GameObject goEmailFlag = null;
    private GameObject chatBubble = null;
    private GameObject chatTips = null;

    public static UIServerMsg serverMsg = null;

    /// <summary>
    /// The mail and friend buttons are optional, but once found, each must contain an "Exclamation"
    /// child or Awake throws. The UIHINT object and its CHATBUBBLE and CHATHINTLIST children are
    /// required.
    /// </summary>
    void Awake()
    {
        serverMsg = this;

        GameObject parent = GameObject.Find(GO_LOOKEMAIL);
        if (parent)
        {
            goEmailFlag = GameSupport.DepthFindChild(parent, "Exclamation");
            if (!goEmailFlag) throw new NullReferenceException();
            goEmailFlag.SetActive(false);
        }

        GameObject friend = GameObject.Find(GO_FRIEND);
        if (friend)
        {
            goFriendFlag = GameSupport.DepthFindChild(friend, "Exclamation");
            if (!goFriendFlag) throw new NullReferenceException();
            goFriendFlag.SetActive(false);
        }

        chatBubble = GameObject.Find("UIHINT");
        if (chatBubble)
        {
            GameObject bubble = GameSupport.DepthFindChild(chatBubble, "CHATBUBBLE");
            chatTips = GameSupport.DepthFindChild(chatBubble, "CHATHINTLIST");
            if (!bubble)        throw new NullReferenceException("CHATBUBBLE");
            if (!chatTips)      throw new NullReferenceException("CHATHINTLIST");
            GameSupport.RegisterClickedEvent(bubble, ShowChatTips);
            // The bubble stays hidden until a message reply lists chat entries.
            chatBubble.SetActive(false);
        }
        else
        {
            throw new NullReferenceException("UIHINT");
        }
    }

    void Start()
    {
        // Both polls first run after one second and then repeat every ten seconds.
        InvokeRepeating("OnGetMessage", 1, 10);
        InvokeRepeating("OnGetChat", 1, 10);
    }

    void OnDestroy()
    {
        serverMsg = null;
    }

    void RefreshMessageFlag()
    {
        // Does nothing once OnDestroy has cleared serverMsg.
        if (serverMsg == null) return;

        MessageFlag mf = GameSupport.GetRunScript<MessageFlag>();

        if (goEmailFlag)
        {
            goEmailFlag.SetActive(mf.PowerFlag != 0 ? true : false);
        }

        if (goFriendFlag)
        {
            goFriendFlag.SetActive(mf.FriendReqFlag != 0 ? true : false);
        }

        // The bubble is shown only while ChatFlag has entries. When it first appears, the tip list
        // starts closed; later refreshes keep whatever open state ShowChatTips left.
        if (mf.ChatFlag.Count == 0 && chatBubble.activeSelf)
        {
            chatBubble.SetActive(false);
        }
        else if (mf.ChatFlag.Count > 0)
        {
            if (!chatBubble.activeSelf)
            {
                chatBubble.SetActive(true);
                chatTips.SetActive(false);
            }

            // All old tip rows are removed before one row is added per ChatFlag entry, so the list
            // matches the latest reply.
            while (chatTips.transform.childCount > 0)
            {
                NGUITools.Destroy(chatTips.transform.GetChild(0).gameObject);
            }

            GameObject goPref = Resources.Load("UIHINTITEM") as GameObject;
            foreach (ChatTipItem p in mf.ChatFlag)
            {
                GameObject goItem = NGUITools.AddChild(chatTips, goPref);
                UIChatTipsItem chatTip = goItem.AddComponent<UIChatTipsItem>();
                chatTip.item = p;
            }
            // Lays out the new tip rows in the grid.
            chatTips.GetComponent<UIGrid>().Reposition();

            Resources.UnloadUnusedAssets();
        }
    }

    public void OnGetMessage()
    {
        HttpSession session = GameSupport.GetHttpSession();
        session.GetMessage(PlayerManager.MainID, OnGetMessageRusult);
    }

    void OnGetMessageRusult(string msg)
    {
        // With ret 0, the chat tips are replaced by the reply's name and count pairs, and the
        // friend-request and power flags are stored before the markers are refreshed. Any other
        // ret leaves the flags unchanged.
        SCNetMessage sc = HttpProtocl.ConvertObject<SCNetMessage>(msg);
        if (sc.ret == 0)
        {
            MessageFlag mf = GameSupport.GetRunScript<MessageFlag>();
            mf.ChatFlag.Clear();

            foreach (ChatMsgNum c in sc.chat)
            {
                mf.ChatFlag.Add(new ChatTipItem(c.name, c.num));
            }

            if (sc.signin > 0)
            {
                HttpSession session = GameSupport.GetHttpSession();
                session.SignIn(PlayerManager.MainID, OnSignInResult);
            }

            // A non-zero appli lights the friend marker, and a non-zero givepower lights the mail
            // marker.
            mf.FriendReqFlag = sc.friend.appli;
            mf.PowerFlag     = sc.givepower;
            
            RefreshMessageFlag();
        }
    }

    void OnSignInResult(string text)
    {
        // With ret 0, this instantiates the sign-in window, passes the sign-in count to UISign,
        // and copies money and gold into the main player and the menu labels.
        SCNetSignIn o = HttpProtocl.ConvertObject<SCNetSignIn>(text);
        if (o.ret == 0)
        {
            GameObject goAll = Instantiate(Resources.Load("UISIGN", typeof(GameObject))) as GameObject;
            if (goAll)
            {
                UISign sign = goAll.AddComponent<UISign>();
                if (!sign) throw new NullReferenceException();
                sign.Sign = o.signin;

                Player player = GameSupport.GetPlayerManager().GetMain();
                if (player)
                {
                    player.Money = o.money;
                    player.Gold = o.gold;
                    Menu.GetMenuSystem().SetText("MONEY", player.Money);
                    Menu.GetMenuSystem().SetText("GOLD", player.Gold);
                }

                Resources.UnloadUnusedAssets();
            }
        }
    }

    public void ShowChatTips(GameObject sender)
    {
        // Each click on the bubble opens or closes the tip list.
        chatTips.SetActive(! chatTips.activeSelf);
    }

    public GameObject GetChatTips()
    {
        return chatTips;
    }

    public GameObject GetChatBubble()
    {
        return chatBubble;
    }

    private void OnGetChat()
    {
        ChatContents.cChat.SubChat((int)UIChatInput.Channel.World);
    }
}
