/*
 * Shows a paged leaderboard with three tabs. Awake wires the tab and return buttons. Start builds
 * eight reusable rows under the list object and requests tab 0, page 0. Each request goes through
 * RequestRankList, which also sets the board title. The asynchronous reply in OnRankListResult
 * copies and sorts the entries into dList, and Invalidate paints them onto the rows. nRankID and
 * nPage are shared by the tab handlers, which reset the page when the tab changes, and by
 * OnChildPressed, which turns a vertical drag on a row into the next or previous page.
 */
using UnityEngine;

using System.Collections.Generic;
using System;

public class Rank : MonoBehaviour
{
    /// <summary>
    /// Row objects keyed by the names "0" to "7" given in Start; Invalidate fills them in the
    /// dictionary's enumeration order.
    /// </summary>
    Dictionary<string, GameObject> dChildReg = new Dictionary<string, GameObject>();
    List<RankItem> dRank = new List<RankItem>();
    /// <summary>
    /// Sorted entries of the last non-empty page; rows beyond its count are hidden.
    /// </summary>
    List<RankItem> dList = new List<RankItem>();
    /// <summary>
    /// Tab buttons by name, used by SelectTablePage to mark the current tab.
    /// </summary>
    Dictionary<string, GameObject> dTableBtn = new Dictionary<string, GameObject>();

    /// <summary>
    /// Board titles indexed by nRankID, so RequestRankList can only be given IDs 0, 1 and 2.
    /// </summary>
    static String[] TitleText = {Internationalization.QueryLocalText(10026), Internationalization.QueryLocalText(10027), Internationalization.QueryLocalText(10028)};

    const string BT_BATTLE = "BT_BATTLE";
    const string BT_GOLD = "BT_GOLD";
    const string BT_MONEY = "BT_MONEY";
    const string BT_RANK = "BT_RANK";
    const string BT_RETURN = "BT_RETURN";
    const string BT_LIST = "BT_LIST";
    const string BT_RANKTITLE = "BT_RANKTITLE";

    GameObject goParent;
    int nRankID;
    int nPage;
    int nMaxPage;
    /// <summary>
    /// Pointer height recorded on press and compared on release to pick the page direction.
    /// </summary>
    float nMouseY;

    /// <summary>
    /// Rank shown when the server returns a negative one; 0 means none has been drawn yet.
    /// </summary>
    int nCurRank;

    void Awake()
    {
        // A missing tab button throws here and is logged, which ends the loop, so later buttons
        // are not added to dTableBtn. The list parent is looked up outside the try, so its absence
        // still aborts Awake.
        try
        {
            GameSupport.RegisterClickedEvent(BT_RETURN, this.OnReturn);
            GameSupport.RegisterClickedEvent(BT_BATTLE, this.OnBattle);
            GameSupport.RegisterClickedEvent(BT_GOLD, this.OnGold);
            GameSupport.RegisterClickedEvent(BT_MONEY, this.OnMoney);

            string[] array = { BT_BATTLE, BT_GOLD, BT_MONEY };

            foreach (string szName in array)
            {
                GameObject go = GameObject.Find(szName);
                if (!go)
                {
                    throw new System.NullReferenceException();
                }

                dTableBtn.Add(szName, go);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }

        goParent = GameObject.Find(BT_LIST);
        if (!goParent)
        {
            throw new System.NullReferenceException();
        }
    }

    void Start()
    {
        GameObject clildItem = Resources.Load("UIRankItem", typeof(GameObject)) as GameObject;
        if (!clildItem)
        {
            throw new System.NullReferenceException();
        }

        // Eight rows are built once and reused for every page; a page with fewer entries hides the
        // rest.
        for (int i = 0; i < 8; i++)
        {
            GameObject goChild = NGUITools.AddChild(goParent, clildItem);
            if (goChild)
            {
                GameSupport.RegisterPressedEvent(goChild, this.OnChildPressed);
                UIRankItem scrollItem = goChild.AddComponent<UIRankItem>();
                if (scrollItem)
                {
                    // Setting the component's name renames the row object, and that name becomes
                    // its key in dChildReg.
                    scrollItem.name = i.ToString();
                }
                dChildReg.Add(scrollItem.name, goChild);
            }
        }

        UIDraggablePanel ip = NGUITools.FindInParents<UIDraggablePanel>(goParent);
        if (ip)
        {
            ip.ResetPosition();
        }

        UIGrid grid = goParent.GetComponent<UIGrid>();
        if (grid)
        {
            grid.Reposition();
        }

        Resources.UnloadUnusedAssets();

        // Starts on the BT_MONEY tab, which matches the default nRankID of 0 used in the request
        // below.
        this.SelectTablePage(BT_MONEY);

        this.RequestRankList(nRankID, nPage);
    }

    void SetTitleText(string text, string szName)
    {
        GameObject go = GameObject.Find(szName);
        if (!go)
        {
            throw new System.NullReferenceException();
        }

        UILabel label = go.GetComponent<UILabel>();
        if (label)
        {
            label.text = text;
        }
    }

    void SelectTablePage(string szName)
    {
        foreach (KeyValuePair<string, GameObject> kv in dTableBtn)
        {
            UIButton btn = kv.Value.GetComponent<UIButton>();
            if (btn)
            {
                // The current tab's button is disabled so it shows as selected and cannot be
                // clicked again; every other tab is re-enabled.
                btn.isEnabled = (kv.Key == szName) ? false : true;
            }
        }
    }

    void RequestRankList(int nRankID, int nPage)
    {
        Player player = GameSupport.GetPlayerManager().GetMain();
        if (player)
        {
            GameSupport.GetHttpSession().GetRankList(player.ID, nRankID, nPage, this.OnRankListResult);
            SetTitleText(Rank.TitleText[nRankID], BT_RANKTITLE);
        }
    }

    void OnRankListResult(string text)
    {
        SCNetRank scRank = HttpProtocl.ConvertObject<SCNetRank>(text);
        if (scRank.ret == 0)
        {
            if (scRank.myrank < 0)
            {
                // A negative myrank is replaced by a random value from 100000 to 299999, drawn
                // once and reused by later replies.
                nCurRank = (nCurRank == 0) ? UnityEngine.Random.Range(100000, 300000) : nCurRank;
                scRank.myrank = nCurRank;
            }

            this.SetTitleText(scRank.myrank.ToString(), BT_RANK);

            if (scRank.list.Count > 0)
            {
                dList.Clear();
                foreach (RankItem rank in scRank.list)
                {
                    dList.Add(rank);
                }

                dList.Sort(new RankItemCompare());

                Invalidate();
            }
            else
            {
                // An empty page undoes the page step made by OnChildPressed, so the rows keep
                // showing the previous page. If page 0 is empty this gives -1, which the next
                // request clamps back to 0.
                nPage--;
            }
        }
    }

    void Invalidate()
    {
        int i = 0;
        foreach (KeyValuePair<string, GameObject> kv in dChildReg)
        {
            UIRankItem rankItem = kv.Value.GetComponent<UIRankItem>();
            if (!rankItem)
            {
                throw new System.NullReferenceException(kv.Key);
            }

            // Once i reaches the entry count it stops growing, so every remaining row is hidden.
            if (i >= dList.Count)
            {
                kv.Value.SetActive(false);
            }
            else
            {
                kv.Value.SetActive(true);

                // Ranks 1 to 3 get yellow text and the trophy icon.
                rankItem.Colour = (dList[i].rank <= 3) ? Color.yellow : Color.white;
                rankItem.Trophy = (dList[i].rank <= 3) ? true : false;
                rankItem.Name = dList[i].name;
                rankItem.Text = dList[i].score.ToString();
                rankItem.Rank = dList[i].rank;
                rankItem.Title = dList[i].lv.ToString();

                ++i;
            }
        }
    }

    void OnChildPressed(GameObject goSend, bool bFlag)
    {
        if (bFlag)
        {
            // Press: remember the pointer height.
            nMouseY = Input.mousePosition.y;
        }
        else
        {
            // On release, ending above the press point advances a page, and ending below goes back
            // one but never below 0. For example, pressing at y 200 and releasing at y 350 moves
            // from page 0 to page 1 and requests it. Equal heights count as a tap and do nothing.
            if (nMouseY != Input.mousePosition.y)
            {
                if (nMouseY < Input.mousePosition.y)
                {
                    ++nPage;
                }
                else
                {
                    --nPage;
                    if (nPage <= 0)
                    {
                        nPage = 0;
                    }
                }

                // While nMaxPage is 0 the page is requested; otherwise the page is pinned to
                // nMaxPage and nothing is sent.
                if (nMaxPage == 0)
                {
                    RequestRankList(nRankID, (nPage < 0) ? 0 : nPage);
                }
                else
                {
                    nPage = nMaxPage;
                }
            }
        }
    }

    void OnReturn(GameObject goSend)
    {
        GameSupport.GrabChangeScene((int)LEVELS.MENU);        
    }

    void OnBattle(GameObject goSend)
    {   
        this.SelectTablePage(BT_BATTLE);

        // Tab IDs are 2 for battle, 1 for gold and 0 for money. Reselecting the current tab sends
        // no request, and a new tab always restarts at page 0.
        if (nRankID != 2)
        {
            nRankID = 2;
            nPage = 0;
            RequestRankList(nRankID, nPage);
        }
    }

    void OnGold(GameObject goSend)
    {   
        SelectTablePage(BT_GOLD);

        if (nRankID != 1)
        {
            nRankID = 1;
            nPage = 0;
            RequestRankList(nRankID, nPage);
        }
    }

    void OnMoney(GameObject goSend)
    {   
        SelectTablePage(BT_MONEY);

        if (nRankID != 0)
        {
            nRankID = 0;
            nPage = 0;
            RequestRankList(nRankID, nPage);
        }
    }   
}
