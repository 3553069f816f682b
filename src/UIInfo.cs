/*
 * Shows the main player's profile panel and lets the player change the signature text and the head
 * picture. Start fills the labels, the VIP icon and the experience slider from the player once.
 * The head picker under IMAGEDIA is hidden in Awake and built the first time it is opened. Changes
 * are sent to the server, and the player's stored signature or head is updated only when the reply
 * reports success.
 */
using UnityEngine;

public class UIInfo : MonoBehaviour
{
    const string BTNCLOSE = "BTNCLOSE";
    const string BTNMODIFY = "BTNMODIFY";
    const string IMAGEDIA = "IMAGEDIA";
    const string BTNMODIMAGE = "BTNMODIMAGE";

    const string INFOAREA = "INFOAREA";
    const string INFOLABMSG = "INFOLABMSG";
    const string INFONICK = "INFONICK";
    const string INFOVIP = "INFOVIP";
    const string VIPICON = "VIPICON";
    const string INFOWINS = "INFOWINS";
    const string INFORLV = "INFORLV";
    const string LVSLIDER = "LVSCROOL";
    const string PRIZENUM = "PRIZENUM";    
    const string EDITCLOSE = "EDITCLOSE";
    const string EDITOK = "EDITOK";
    const string HEADLIST = "HEADLIST";
    const string IMAGE = "IMAGE";
    const string CURFACE = "CURFACE";
    const string DEFFACE = "face01";
    GameObject goImageEdit;

    bool bInitList = false;

    string curFace = string.Empty;
    void Awake()
    {
        GameSupport.RegisterClickedEvent(BTNCLOSE, OnCloseInfo);
        GameSupport.RegisterClickedEvent(BTNMODIMAGE, OnModimage);
        GameSupport.RegisterClickedEvent(BTNMODIFY, OnModify);
        GameSupport.RegisterClickedEvent(EDITOK, OnEditYes);

        goImageEdit = GameObject.Find(IMAGEDIA);
        // GameObject.Find does not find inactive objects, so the dialog is looked up here while it
        // is still active, before SetActive(false) hides it. After this, code reaches the dialog
        // only through goImageEdit.
        if (!goImageEdit)
            throw new System.NullReferenceException();

        goImageEdit.SetActive(false);
    }
    // Use this for initialization
    void Start()
    {

        Player player = GameSupport.GetPlayerManager().GetMain();
        if (player)
        {
            GameObject goCur = GameObject.Find(CURFACE);
            if (goCur)
            {
                UISprite sprite = goCur.GetComponent<UISprite>();
                if (sprite)
                {
                    if (player.Head != null)
                    {
                        // A null or empty head falls back to face01.
                        sprite.spriteName = player.Head.Length > 0 ? player.Head : DEFFACE;
                    }
                    else
                    {
                        sprite.spriteName = DEFFACE;
                    }
                }
            }

            SetText(INFORLV, player.Lev.ToString());
            SetText(INFOAREA, player.City);
            SetText(INFONICK, player.Nick);
            if (player.Vip > 0)
            {
                SetText(INFOVIP, player.Vip.ToString());
                SetSprite(VIPICON, true);
            }
            else
            {
                // Players without VIP get a space instead of the level number, and the icon is
                // hidden.
                SetText(INFOVIP, " ");
                SetSprite(VIPICON, false);
            }

            SetText(PRIZENUM, player.Charm.ToString());
            SetText(INFOLABMSG, player.idiograph);
            SetText(INFOWINS, player.Winbattle.ToString());
            Debug.Log(player.MaxExp);
            Debug.Log(player.CurExp);
            float fMaxExp = (float)player.MaxExp;
            // This is the part of the level already done: 30 of 120 gives 0.25. It is passed to
            // the slider only when MaxExp is above zero; otherwise the slider is set to 0.
            float fcurExp = player.CurExp / fMaxExp;
            if (player.MaxExp > 0)
            {
                Debug.Log(fcurExp);
                SetSlider(LVSLIDER, fcurExp);
            }
            else
            {
                SetSlider(LVSLIDER, 0.0f);
            }
        }
        
    }

    void InitHeadList()
    {
        GameObject goList = GameObject.Find(HEADLIST);
        if (goList)
        {
            GameObject prefab = Resources.Load("UIIMAGEITEM", typeof(GameObject)) as GameObject;
            if (!prefab)
                throw new System.NullReferenceException();
            // Each item is named after its sprite, so OnSelectHead can send the clicked object's
            // name as the head.
            string[] szHeadName = { DEFFACE, "face02", "face03" };
            foreach (var fname in szHeadName)
            {
                GameObject go = NGUITools.AddChild(goList, prefab);
                if (go)
                {
                    GameSupport.RegisterClickedEvent(go, OnSelectHead);
                    Transform goImage = go.transform.Find(IMAGE);
                    if (goImage)
                    {
                        UISprite image = goImage.gameObject.GetComponent<UISprite>();
                        if (image)
                        {
                            image.spriteName = fname;
                        }
                    }

                    go.name = fname;
                }
            }
            Resources.UnloadUnusedAssets();
            UITable table = goList.GetComponent<UITable>();
            if (table)
                table.Reposition();
        }
    }

    /// <summary>
    /// SetText, SetSlider and SetSprite each do nothing when the object or its component is
    /// missing.
    /// </summary>
    void SetText(string szName, string text)
    {
        GameObject go = GameObject.Find(szName);
        if (go)
        {
            UILabel label = go.GetComponent<UILabel>();
            if (label)
            {
                label.text = text;
            }
        }
    }

    void SetSlider(string strLv, float fLvNum)
    {
        GameObject goLv = GameObject.Find(strLv);
        if (goLv)
        {
            UISlider slider = goLv.GetComponent<UISlider>();
            if (slider)
            {
                slider.sliderValue = fLvNum;
            }
        }
    }

    void SetSprite(string strSpriteName, bool bShowSprite)
    {
        GameObject goSpirte = GameObject.Find(strSpriteName);
        if (goSpirte)
        {
            var sprite = goSpirte.GetComponent<UISprite>();
            if (sprite)
            {
                // Only the sprite component is switched, so the VIPICON object stays active and
                // can still be found by name.
                if (bShowSprite)
                {
                    sprite.enabled = true;
                }
                else
                {
                    sprite.enabled = false;
                }
            }
        }     
    }
    void OnCloseInfo(GameObject goSend)
    {          
        // Destroys the object that holds this script, which closes the whole panel.
        Destroy(this.gameObject);
    }

    void OnModimage(GameObject goSend)
    {
        // The dialog is activated before InitHeadList runs, so the objects inside it are visible
        // to the GameObject.Find calls there. bInitList keeps the three head items from being
        // added again on later openings.
        goImageEdit.SetActive(true);

        if (!bInitList)
        {
            InitHeadList();
            bInitList = true;
        }
    }

    void OnModify(GameObject goSend)
    {
        GameObject goTextName = GameObject.Find(INFOLABMSG);
        if (goTextName)
        {
            UILabel label = goTextName.GetComponent<UILabel>();
            if (label)
            {
                // Sends whatever the signature label shows at the moment of the click.
                GameSupport.GetHttpSession().Mdidiograph(PlayerManager.MainID, label.text, OnModifyResult);
            }
        }
    }

    void OnModifyResult(string text)
    {
        SCNetIdiograph respone = HttpProtocl.ConvertObject<SCNetIdiograph>(text);
        if (respone.ret == 0)
        {
            Player pkPlayer = GameSupport.GetPlayerManager().GetMain();
            if (pkPlayer)
                pkPlayer.idiograph = respone.idiograph;
        }
    }

    void OnEditYes(GameObject goSend)
    {
        goImageEdit.SetActive(false);
    }

    void OnSelectHead(GameObject goSend)
    {
        GameObject goCurFace = GameObject.Find(CURFACE);
        if (goCurFace)
        {
            UISprite sprite = goCurFace.GetComponent<UISprite>();
            if (sprite)
            {
                // The picture changes at once, before the server answers. A failed reply leaves
                // the new picture on screen but player.Head unchanged.
                sprite.spriteName = goSend.name;
            }
            GameSupport.GetHttpSession().Mdhead(PlayerManager.MainID, goSend.name, OnMdheadResult);
        }
    }

    void OnMdheadResult(string text)
    {
        SCNetHead respone = HttpProtocl.ConvertObject<SCNetHead>(text);
        if (respone.ret == 0)
        {
            Player pkPlayer = GameSupport.GetPlayerManager().GetMain();
            if (pkPlayer)
            {
                pkPlayer.Head = respone.head;
            }
        }
    }
}
