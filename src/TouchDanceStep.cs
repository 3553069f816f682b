/*
 * Builds the on-screen touch prompts for one dance step and handles presses on them.
 * CreateDanceStepTouch picks a builder by the step's Type. Each builder splits the comma-separated
 * Step string and places one prefab for each nonzero entry on the mount whose index equals that
 * entry's position. It then registers a press handler and files the created objects under the step
 * ID in dTouch. For default steps the numbers are also sorted into dStand, and curCheckIdx walks
 * that list as numbered prompts are pressed in order. The Yes prompt only succeeds once the walk
 * is complete. Destroy removes one step's prompts and Clearup removes all of them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TouchDanceStep : MonoBehaviour
{
    /// <summary>
    /// Pairs a prompt's number with the string used as its object name, so the numbers can be
    /// sorted while keeping the name the press handler compares against.
    /// </summary>
    class TouchData
    {
        public int Value;
        public string Name;

        public TouchData(int v, string curName)
        {
            Value = v;
            Name = curName;
        }

        /// <summary>
        /// Orders ascending by Value. Ties return 0, and tied entries carry the same Name, so their
        /// relative order in dStand makes no difference.
        /// </summary>
        static public int Compare(TouchData a, TouchData b)
        {
            if (a.Value < b.Value) return -1;
            else if (a.Value > b.Value) return 1;
            else return 0;
        }
    }

    /// <summary>
    /// Invalid means a press did not match the expected prompt, OK means the next number was
    /// correct, and Fnish means every sorted number has been matched.
    /// </summary>
    public enum CheckResult
    {
        Invalid = 0,
        OK = 1,
        Fnish = 2,
    }

    public delegate bool DanceStepCreateDelegate(DanceStep ds);

    /// <summary>
    /// Indexed by DanceStep.Type, in the same order as the builders bound in Awake: 0 default, 1
    /// duration, 2 interval.
    /// </summary>
    static string[] TouchResource = new string[]{
        TouchResourceDef.TOUCH_DEFAULT,
        TouchResourceDef.TOUCH_DURATION,
        TouchResourceDef.TOUCH_INTERVAL,
    };

    /// <summary>
    /// Positions in the step string that get a Yes prompt instead of a numbered one. When every
    /// mount child is found, index 18 is left child "19" and index 19 is right child "20".
    /// </summary>
    static int YES_LEFT = 18;
    static int YES_RIGHT = 19;

    /// <summary>
    /// Index into dStand of the next name the player must press. OnCreateDefaultTouch and Again
    /// reset it, and CheckTouchResult advances it. It is shared by all default steps.
    /// </summary>
    int curCheckIdx = 0;

    EffectPlayer eftPlayer = null;
    PlayerManager plMgr = null;
    Game gm = null;

    // 结果特效创建点
    GameObject goResultEffectMount = null;

    /// <summary>
    /// Maps a DanceStep.Type to its builder. It is filled in Awake, so CreateDanceStepTouch throws
    /// for any type that was not bound there.
    /// </summary>
    Dictionary<int, DanceStepCreateDelegate> dDeleagte = new Dictionary<int,DanceStepCreateDelegate>();

    // 固定创建点
    List<GameObject> dMount = new List<GameObject>();

    // 创建出来的按钮组
    Dictionary<int, List<GameObject>> dTouch = new Dictionary<int, List<GameObject>>();
    /// <summary>
    /// Names of the current default step's numbered prompts, sorted ascending by number, which is
    /// the order the player must press them in. Creating a new default step replaces the list.
    /// </summary>
    List<string> dStand = new List<string>();

    /// <summary>
    /// Resolves the game, effect player and player manager, throwing if any is absent. It then
    /// collects mount points in a fixed order, so that a position in the step string maps straight
    /// to a dMount index.
    /// </summary>
    void Awake()
    {
        // 游戏
        GameObject goGame = GameObject.Find(GameNameDef.NAME_GAME);
        if (!goGame) throw new NullReferenceException();
        gm = goGame.GetComponent<Game>();
        if (!gm) throw new NullReferenceException();

        // 特效
        eftPlayer = GameSupport.GetEffectPlayer();
        if (!eftPlayer) throw new NullReferenceException();

        plMgr = GameSupport.GetPlayerManager();
        if (!plMgr) throw new NullReferenceException();
        
        // 创建点 右手边
        GameObject goRight = GameObject.Find(GameNameDef.NAME_TOUCHDANCERIGHT);
        if( goRight )
        {
            // Right-hand mounts named 1 to 9 come first. A missing child is skipped, which shifts
            // every later index down by one.
            int[] aryName = new int[]{ 1, 2, 3, 4, 5, 6, 7, 8, 9};
            foreach (int number in aryName)
            {
                Transform trMount = goRight.transform.Find(number.ToString());
                if (trMount) dMount.Add(trMount.gameObject);   
            }
        }

        // 创建点 左手边
        GameObject goLeft = GameObject.Find(GameNameDef.NAME_TOUCHDANCELEFT);
        if (goLeft)
        {
            // Left-hand mounts 10 to 19 follow, then right-hand child 20 is appended last, after
            // the check below.
            int[] aryName = new int[] { 10, 11, 12, 13, 14, 15, 16, 17, 18, 19 };
            foreach (int number in aryName)
            {
                Transform trMount = goLeft.transform.Find(number.ToString());
                if (trMount) dMount.Add(trMount.gameObject);
            }

            // YES 的创建点从右边取
            int nRight = 20;
            Transform trRight = goRight.transform.Find(nRight.ToString());
            if (trRight) dMount.Add(trRight.gameObject);
        }

        // 结果特效
        goResultEffectMount = GameObject.Find(GameNameDef.NAME_EFFECTMOUNT);
        if (!goResultEffectMount) throw new NullReferenceException();
        // The result-effect mount is turned half a turn about Y once, before any result effect is
        // played under it.
        goResultEffectMount.transform.localEulerAngles = new Vector3(0, -180, 0);

        // 绑定创建函数
        dDeleagte.Add(0, new DanceStepCreateDelegate(OnCreateDefaultTouch));
        dDeleagte.Add(1, new DanceStepCreateDelegate(OnCreateDurationTouch));
        dDeleagte.Add(2, new DanceStepCreateDelegate(OnCreateIntervalTouch));
    }

    /// <summary>
    /// Dispatches to the builder bound for ds.Type. An unbound type throws NullReferenceException
    /// with the type number as its message.
    /// </summary>
    public bool CreateDanceStepTouch(DanceStep ds)
    {
        if (!dDeleagte.ContainsKey(ds.Type))
            throw new NullReferenceException(ds.Type.ToString());

        return dDeleagte[ds.Type].Invoke(ds);
    }
    
    /// <summary>
    /// Numbered prompts plus Yes. Any exception is logged and takes away the prompts made so far,
    /// and the method still returns true.
    /// </summary>
    bool OnCreateDefaultTouch(DanceStep ds)
    {
        // Declared outside the try so the catch can reach every prompt created before a failure.
        List<GameObject> ltStep = new List<GameObject>();
        try
        {
            string[] aryStep = ds.Step.Split(',');
            if (aryStep.Length <= 0) throw new ArgumentException(ds.ID.ToString());

            // Cleared before parsing, so a throw later in this method leaves dStand empty and
            // curCheckIdx at 0.
            this.dStand.Clear();
            this.curCheckIdx = 0;

            // 对数字进行排序以方便使用
            List<TouchData> dTemp = new List<TouchData>();

            for (int idx = 0; idx < aryStep.Length; idx++)
            {
                // Entries are parsed as integers, and a zero leaves that mount empty. Example:
                // "0,3,1" puts 3 on dMount[1] and 1 on dMount[2], and dStand becomes "1","3".
                int nStep = Convert.ToInt32(aryStep[idx]);
                if( nStep == 0 ) continue;

                // The Yes prompt is chosen by position, not by value; its entry only has to be
                // nonzero.
                if (idx == YES_LEFT || idx == YES_RIGHT )
                {
                    GameObject goYes = UnityEngine.Object.Instantiate(Resources.Load(TouchResourceDef.TOUCH_YES, typeof(GameObject))) as GameObject;
                    if (!goYes) throw new NullReferenceException();
                    // The parent is set before AddComponent because the component's Awake zeroes
                    // local position and scale, which seats the prompt exactly on the mount.
                    goYes.transform.parent = this.GetMount(idx);

                    TouchYes ty = goYes.AddComponent<TouchYes>();
                    if (ty)
                    {
                        ty.ID = ds.ID;
                        ty.SetDuration(ds.Duration);
                    }

                    GameSupport.RegisterPressedEvent(goYes, this.OnPressedDefaultYes);
                    ltStep.Add(goYes);
                }
                else
                {
                    // The prefab comes from TouchResource by ds.Type, which is 0 when this builder
                    // is reached through CreateDanceStepTouch.
                    GameObject goItem = UnityEngine.Object.Instantiate(Resources.Load(TouchResource[ds.Type], typeof(GameObject))) as GameObject;
                    if (!goItem) throw new NullReferenceException();
                    goItem.transform.parent = this.GetMount(idx);
                    // The object name carries the number. OnPressedDefaultTouch compares this name
                    // with the next entry of dStand.
                    goItem.name = nStep.ToString();

                    TouchStandard ts = goItem.AddComponent<TouchStandard>();
                    if (ts)
                    {
                        ts.ID = ds.ID;
                        ts.Number = nStep;
                    }

                    // 保存数字计算顺序
                    dTemp.Add(new TouchData(nStep, nStep.ToString()));

                    GameSupport.RegisterPressedEvent(goItem, this.OnPressedDefaultTouch);
                    ltStep.Add(goItem);
                }
            }

            // 按顺序排序
            dTemp.Sort(TouchData.Compare);

            // Copies the names in ascending order, so the player must press the lowest number
            // first.
            foreach (TouchData td in dTemp)
            {
                dStand.Add(td.Name);
            }

            // Dictionary.Add throws on a duplicate step ID. The catch then destroys the prompts
            // just created.
            this.dTouch.Add(ds.ID, ltStep);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            // Unregistered prompts would never be destroyed.
            foreach (GameObject go in ltStep)
                NGUITools.Destroy(go);
        }
        return true;
    }

    // Duration
    bool OnCreateDurationTouch(DanceStep ds)
    {
        string[] aryStep = ds.Step.Split(',');
        if (aryStep.Length <= 0) throw new ArgumentException(ds.ID.ToString());

        List<GameObject> ltStep = new List<GameObject>();

        // Every nonzero entry becomes a hold prompt on the mount at its position. No Yes prompt or
        // press order is involved.
        for (int idx = 0; idx < aryStep.Length; idx++)
        {
            int nStep = Convert.ToInt32(aryStep[idx]);
            if (nStep == 0) continue;

            GameObject goItem = UnityEngine.Object.Instantiate(Resources.Load(TouchResource[ds.Type], typeof(GameObject))) as GameObject;
            // A prefab that fails to load leaves that position empty without throwing.
            if( goItem )
            {
                goItem.transform.parent = this.GetMount(idx);
                TouchDuration td = goItem.AddComponent<TouchDuration>();
                if (td)
                {
                    // Hold is parsed with the invariant culture, so "0.5" reads as 0.5 on any
                    // device locale. It sets the hold ring to fill in 0.5 seconds.
                    td.SetDuration(ds.Duration, Convert.ToSingle(ds.Hold, System.Globalization.CultureInfo.InvariantCulture));
                    td.ID = ds.ID;
                }

                GameSupport.RegisterPressedEvent(goItem, this.OnPressedDurationTouch);
                ltStep.Add(goItem);
            }
        }

        // A duplicate step ID makes this Add throw to the caller.
        this.dTouch.Add(ds.ID, ltStep);
        return true;
    }

    // Interval
    bool OnCreateIntervalTouch(DanceStep ds)
    {
        string[] aryStep = ds.Step.Split(',');
        if (aryStep.Length <= 0) throw new ArgumentException(ds.ID.ToString());

        List<GameObject> ltStep = new List<GameObject>();

        // Same placement rule as the hold builder, but each prompt only needs the shrink time.
        for (int idx = 0; idx < aryStep.Length; idx++)
        {
            int nStep = Convert.ToInt32(aryStep[idx]);
            if (nStep == 0) continue;

            GameObject goItem = UnityEngine.Object.Instantiate(Resources.Load(TouchResource[ds.Type], typeof(GameObject))) as GameObject;
            if (goItem)
            {
                goItem.transform.parent = this.GetMount(idx);
                TouchInterval ti = goItem.AddComponent<TouchInterval>();
                if( ti )
                {
                    ti.ID = ds.ID;
                    ti.SetDuration(ds.Duration);
                }

                GameSupport.RegisterPressedEvent(goItem, this.OnPressedIntervalTouch);
                ltStep.Add(goItem);
            }
        }

        this.dTouch.Add(ds.ID, ltStep);
        return true;
    }

    // 删除一个自己创建出来的图标
    public void Destroy(int nID)
    {
        // Unknown IDs are ignored, so a second call for the same step does nothing.
        if (this.dTouch.ContainsKey(nID))
        {
            foreach (GameObject go in this.dTouch[nID])
            {
                NGUITools.Destroy(go);
            }
            this.dTouch.Remove(nID);
        }
    }

    /// <summary>
    /// Stops this component's coroutines, then destroys every recorded prompt and empties dTouch.
    /// dStand and curCheckIdx are left as they are.
    /// </summary>
    public void Clearup()
    {
        // 先停止掉所有的协程
        base.StopAllCoroutines();

        // 再删除
        foreach (KeyValuePair<int, List<GameObject>> each in this.dTouch)
        {
            foreach (GameObject go in each.Value)
            {
                NGUITools.Destroy(go);
            }
        }

        this.dTouch.Clear();
    }

    Transform GetMount(int idx)
    {
        // The mount index equals the entry's position in the step string. A position at or beyond
        // dMount.Count throws ArgumentOutOfRangeException.
        return dMount[idx].transform;
    }

    public TouchDanceStep.CheckResult CheckTouchResult(string name)
    {
        // Compares the pressed name with the next expected name. A match advances curCheckIdx and
        // returns OK. Any other press, including any press while dStand is empty, returns Invalid
        // and changes nothing. Example: with dStand "1","3", pressing "1" then "3" gives OK, OK,
        // and leaves curCheckIdx at 2.
        CheckResult cr = CheckResult.Invalid;
        if (this.dStand.Count > 0)
        {
            string strCur = this.dStand[this.curCheckIdx];
            if (strCur == name)
            {
                // 计数加一
                this.curCheckIdx++;
                cr = CheckResult.OK;
            }
        }
        return cr;
    }

    public CheckResult CheckFnish()
    {
        // Fnish once every expected name has been matched. With an empty dStand this holds at
        // once, because 0 equals Count.
        CheckResult cr = CheckResult.Invalid;
        if (this.curCheckIdx == this.dStand.Count)
        {
            cr = CheckResult.Fnish;
        }
        return cr;
	}

    //////////////////////////////////////////////Default UI 操作
    void SetEnabled(GameObject goItem, bool bEnabled)
    {
        // 设置图标可点击性
        UIButton uiBtn = goItem.GetComponent<UIButton>();
        // Disabling the UIButton keeps an already matched prompt from being pressed again. Again
        // turns it back on.
        if (uiBtn) uiBtn.isEnabled = bEnabled;
    }

    bool IsAgain()
    {
        return this.CheckFnish() == CheckResult.Fnish;
    }

    // 再点一次
    void Again(int nID)
    {
        // Re-enables every prompt of the step and restarts the sequence at its first number, so
        // any wrong press makes the player begin again.
        if (dTouch.ContainsKey(nID))
        {
            foreach (GameObject go in dTouch[nID])
            {
                SetEnabled(go, true);
            }
        }

        // 重置检测计数
        this.curCheckIdx = 0;
    }

    void OnPressedDefaultTouch(GameObject goSend, bool bFlag)
    {
        // Acts only when bFlag is set. A correct press plays the touch effects and disables that
        // prompt, and a wrong one resets the step through its ID.
        if (bFlag)
        {
            // 检查点击结果
            CheckResult cr = CheckTouchResult(goSend.name);
            if (cr == CheckResult.OK)
            {
                // 播放图标点击特效
                eftPlayer.PlayEffect(EffectDef.DefaultTouch, goSend.transform, false);
                eftPlayer.PlayEffect(EffectDef.DefaultButton, goSend.transform.position);

                // 设置点击过标记
                SetEnabled(goSend, false);
            }
            else
            {
                // 错误的点击，取id才可以在左右两块找到一样的图标
                TouchStandard ts = goSend.GetComponent<TouchStandard>();
                if (ts) Again(ts.ID);
            }
        }
    }

    // Default Yes
    void OnPressedDefaultYes(GameObject goSend, bool bFlag)
    {
        // Yes succeeds only after all numbers have been pressed in order. The grade is read from
        // the Yes ring's current size, reported to the game, shown as a star effect, and then the
        // step's prompts are destroyed. An early press resets the sequence instead.
        if (bFlag)
        {
            // 获取点击结果
            TouchYes ty = goSend.GetComponent<TouchYes>();
            if (ty)
            {
                // 再检查点击过程
                if (this.CheckFnish() == CheckResult.Fnish)
                {
                    // 成功
                    // 向游戏报告这一步已经通过
                    gm.Report(ty.ID, ty.Result);

                    // 对自己的角色应用状态3009
                    Player m = plMgr.GetMain();
                    if (m) m.AppEffect(EffectDef.Prefect);

                    // Effect
                    PlayResultEffect(ty.Result);

                    eftPlayer.PlayEffect(EffectDef.DefaultYes, goSend.transform.position);

                    // 删除自己创建出来的图标
                    this.Destroy(ty.ID);
                }
                else
                {
                    // 错误，重点
                    Again(ty.ID);
                }
            }
        }
    }

    //////////////////////////////////////////////Duration UI 操作
    // Durantion
    void OnPressedDurationTouch(GameObject goSend, bool bFlag)
    {
        // Handles both flag states. A press plays the grade and freezes it in the prompt through
        // SetResult, so the periodic reports repeat that grade. It then marks the prompt held and
        // empties the fill. Releasing at any point destroys the step's prompts.
        TouchDuration td = goSend.GetComponent<TouchDuration>();
        if (td)
        {
            if (bFlag)
            {               
                PlayResultEffect(td.Result);

                // 设置结果
                td.SetResult(td.Result);

                // 设置点击过标记
                td.Pressed = true;

                td.FillAmount = 0;
            }
            else
            {
                // 失败
                this.Destroy(td.ID);
            }
        }
    }

    //////////////////////////////////////////////Interval UI 操作
    // Interval
    void OnPressedIntervalTouch(GameObject goSend, bool bFlag)
    {
        // A tap reports the ring's current grade at once and removes the step. Release events are
        // ignored.
        if (bFlag)
        {
            TouchInterval ti = goSend.GetComponent<TouchInterval>();
            if (ti)
            {
                // 成功
                // 向游戏报告这一步已经通过
                gm.Report(ti.ID, ti.Result);

                PlayResultEffect(ti.Result);

                eftPlayer.PlayEffect(EffectDef.DefaultYes, goSend.transform.position);

                // 删除自己创建出来的图标
                this.Destroy(ti.ID);
            }
        }
    }

    /// <summary>
    /// The result value indexes aryEffect directly, so result codes are expected to be 1 to 4. Zero
    /// or a negative value plays nothing.
    /// </summary>
    void PlayResultEffect(int nResult)
    {
        // 播放星星特效
        int[] aryEffect = new int[] { 
            0, 
            EffectDef.ResultMiss, // 1
            EffectDef.ResultCool, // 2
            EffectDef.ResultGreat, 
            EffectDef.ResultPrefect, // 4
        };

        if (nResult > 0)
            eftPlayer.PlayEffect(aryEffect[nResult], goResultEffectMount.transform, true);
    }
}
