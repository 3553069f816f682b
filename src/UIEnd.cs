/*
 * Shows the end-of-battle screen. Invaldate animates the header and fills it from the local
 * player's entry. Two seconds later it builds one sorted row per result, each sliding in from the
 * left, with the local player's row using its own prefab. The return button, or a 30-second timer
 * started in Start, destroys this screen and the player manager, then changes scene. It goes to
 * ROOM when Menu.OptType is OptHallList and to MENU otherwise.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIEnd : MonoBehaviour
{
    const string GAME_RETURN = "BTNRETURN";

    const string RESULTLIST = "RESULTLIST";
    const string EVASELF = "EVASELF";

    const string HEAD = "HEAD";
    const string DIFF = "DIFF";
    const string EVA = "EVA";
    const string EXP = "EXP";
    const string NAME = "NAME";

    // 插入位置
    GameObject goParent = null;

    Dictionary<string, GameObject> dValue = new Dictionary<string, GameObject>();

    void Awake()
    {
        // Parent under which every result row is added.
        this.goParent = GameObject.Find(RESULTLIST);
        if (!this.goParent) throw new NullReferenceException();
    }

    // Use this for initialization
    void Start()
    {
        GameSupport.RegisterClickedEvent(GAME_RETURN, this.OnGameReturn);

        // Leaves the screen after 30 seconds even without a click. Destroying this object first
        // stops the coroutine.
        base.StartCoroutine(this.SetExitRoom(30));
    }

    public void Invaldate(List<BattleResultItem> itemList, int nDiff, string szName, string szPlayerName)
    {
        // 刷新头部
        base.StartCoroutine(this.SetInvaldate(itemList, nDiff, szName, szPlayerName));
    }

    IEnumerator SetInvaldate(List<BattleResultItem> itemList, int nDiff, string szName, string szPlayerName)
    {
        string[] aryDif = new string[] { 
            "UI_MusicInfo03", 
            "UI_MusicInfo05", 
            "UI_MusicInfo04", 
        };
        // itemRes.estimate indexes aryEav directly and nDiff indexes aryDif, so both must be in
        // range for their arrays.
        string[] aryEav = new string[] { "E", "S", "A", "B", "C", "D", "E" };
        Transform[] trans = this.GetComponentsInChildren<Transform>();
        // Only the first child named HEAD is set up, because the loop breaks after it.
        foreach (Transform go in trans)
        {
            if (go.name == HEAD)
            {
                Transform trEva = go.Find(EVA);
                if (trEva)
                {
                    TweenScale ts = trEva.gameObject.AddComponent<TweenScale>();
                    ts.from = Vector3.one * 500;
                    ts.to = Vector3.one * 100;
                    ts.delay = 1;
                    ts.method = UITweener.Method.BounceIn;
                }

                TweenPosition tp = go.gameObject.AddComponent<TweenPosition>();
                if (tp)
                {
                    tp.from = new Vector3(0, 500, 0);
                    tp.to = Vector3.zero;
                    tp.method = UITweener.Method.BounceIn;
                }

                // 循环填充数据
                foreach (BattleResultItem itemRes in itemList)
                {
                    // The header shows only the entry whose name equals szPlayerName. If several
                    // entries match, the last one wins.
                    if (itemRes.name == szPlayerName)
                    {
                        SetImage(go.Find(EVA), aryEav[itemRes.estimate]);
                        SetImage(go.Find(DIFF), aryDif[nDiff]);
                        SetText(go.Find(EXP), itemRes.exp.ToString());
                        SetText(go.Find(NAME), szName);
                    }
                }

                break;
            }
        }
		
        // 延迟以配合动画
        yield return new WaitForSeconds(2);

        // The rows are built after the header animation delay.
        Invaldate(itemList, szPlayerName);
    }

    void SetImage(Transform goItem, string szImageName)
    {
        UISprite uiSprite = goItem.gameObject.GetComponent<UISprite>();
        if (uiSprite)
        {
            uiSprite.spriteName = szImageName;
        }
    }

    void SetText(Transform goItem, string szText)
    {
        UILabel uiLabel = goItem.gameObject.GetComponent<UILabel>();
        if (uiLabel)
        {
            uiLabel.text = szText;
        }
    }

    void Invaldate(List<BattleResultItem> itemList, string szPlayerName)
    {
        List<GameObject> aryRes = new List<GameObject>();
        string[] aryItem = new string[]{
            "UIResultOther", 
            "UIResultSelf", 
        };
        foreach(string szPath in aryItem)
        {
            // Index 0 is the row prefab for other players and index 1 is the one for the local
            // player.
            GameObject goItem = Resources.Load(szPath, typeof(GameObject)) as GameObject;
            if (!goItem) throw new NullReferenceException();
            aryRes.Add(goItem);
        }

        // 自定义排序
        itemList.Sort(new BattleResultItemCompare());

        // Each row sits at cursor * -111 and slides in 0.1 s faster than the row above it.
        // Example: the third row (cursor 2) goes to y -222 over 0.8 s.
        int y = -111;
        int cursor = 0;
        float duration = 1;
        int nNumber = 1;
        foreach (BattleResultItem res in itemList)
        {
            GameObject goItem = NGUITools.AddChild(goParent, (res.name == szPlayerName) ? aryRes[1] : aryRes[0]);
            if (!goItem) throw new NullReferenceException();
            
            TweenPosition tp = goItem.AddComponent<TweenPosition>();
            if (tp)
            {
                tp.from = new Vector3(-1100, cursor * y, 0);
                tp.to = new Vector3(0, cursor * y, 0);
                tp.duration = duration - 0.1f * cursor;
                tp.method = UITweener.Method.EaseIn;

                cursor++;
            }

            // Area and Robot are taken from the local main player for every row, not from the
            // row's own entry.
            Player player = GameSupport.GetPlayerManager().GetMain();
            UIEndItem uiEndItem = goItem.AddComponent<UIEndItem>();
            if (uiEndItem)
            {
                uiEndItem.ID = res.pid;
                uiEndItem.Name = res.name;
                uiEndItem.Score = res.score;
                uiEndItem.Eva = res.estimate;
                uiEndItem.Money = res.money;
                // The rank shown is the row's position after sorting, starting at 1.
                uiEndItem.Number = nNumber;
                uiEndItem.Area = player.City;
                uiEndItem.Nick = res.name;
                uiEndItem.Robot = player.Robot;
            }

            nNumber++;
        }
        Resources.UnloadUnusedAssets();
    }

    void OnGameReturn(GameObject goSend)
    {
        // Unity defers object destruction to the end of the frame, so the code below still runs.
        Destroy(this.gameObject);

        PlayerManager plMgr = GameSupport.GetPlayerManager();
        if (!plMgr) throw new NullReferenceException();
        plMgr.Destroy(false);

        int nNext = (int)LEVELS.MENU;
        if( Menu.OptType == Menu.OptUI.OptHallList )
            nNext = (int)LEVELS.ROOM;

        // 跳转
        GameSupport.GrabChangeScene(nNext);
    }

    /// <summary>
    /// Passes a null sender to OnGameReturn, which does not use it.
    /// </summary>
    IEnumerator SetExitRoom(float fTime)
    {
        yield return new WaitForSeconds(fTime);

        // 跳转
        OnGameReturn(null);
    }
}
