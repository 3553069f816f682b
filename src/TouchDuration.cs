/*
 * Drives a hold prompt. A ring shrinks from MaxScale toward MinScale over the step's duration, and
 * the ring size at the moment of the press gives the grade. While held, it reports its frozen
 * grade to the game every Interval seconds. It also fills a cooldown sprite at a rate derived from
 * the hold time, and the object deactivates itself when the fill reaches one. If the ring reaches
 * MinScale unpressed, the step is removed and recorded as a miss.
 */
using UnityEngine;

public class TouchDuration : MonoBehaviour
{
    /// <summary>
    /// Grade windows are measured in ring scale around 0.4: within 0.05 gives Prefect, within 0.15
    /// gives Great, within 0.4 gives Cool. Since the ring runs from 1.0 down to 0.2, any size above
    /// 0.8 grades as Miss.
    /// </summary>
    float PerfectTime = 0.4f;
    float Perfect = 0.05f;
    float Great = 0.15f;
    float Cool = 0.4f;
    float MaxScale = 1.0f;
    float MinScale = 0.2f;
    float Interval = 0.4f;
	
    int curResult = TouchType.Prefect;
    
    float fCurScale = 0.0f; // 当前框的大小
    /// <summary>
    /// Scale lost per second, set by SetDuration. It stays zero until then, and while it is zero
    /// the ring does not shrink.
    /// </summary>
    float fStep = 0;
    Vector3 vSprite = Vector3.zero;
    
    /// <summary>
    /// Fill gained per second on spCDRot while held.
    /// </summary>
    float fCDStep = 0;
    float fCDHold = 0;
    UISprite spScale = null;
    UISprite spCDRot = null;

    bool bPressed = false;
    float fElapsed = 0;

    int nID = 0;

    Game gm = null;
    EffectPlayer eftPlayer = null;

    void Awake()
    {
        // 游戏
        GameObject goGame = GameObject.Find(GameNameDef.NAME_GAME);
        if (!goGame) throw new System.NullReferenceException();

        gm = goGame.GetComponent<Game>();
        if (!goGame) throw new System.NullReferenceException();

        // 特效
        eftPlayer = GameSupport.GetEffectPlayer();
        if (!eftPlayer) throw new System.NullReferenceException();

        Transform trScale = transform.Find(GameNameDef.NAME_SCALE);
        if (trScale) spScale = trScale.gameObject.GetComponent<UISprite>();

        Transform trCD = transform.Find(GameNameDef.NAME_CD);
        if (trCD) spCDRot = trCD.gameObject.GetComponent<UISprite>();

        // Reset Position
        transform.localPosition = Vector3.zero;
        // Reset Scale
        transform.localScale = Vector3.one;
    }

    void Start()
    {
        fCurScale = this.MaxScale;

        // Captures the sprite's base scale so Update can multiply it by fCurScale.
        vSprite = spScale.transform.localScale;

        bPressed = false;
        fElapsed = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (!bPressed)
        {
            // 控制大小比例
            spScale.transform.localScale = vSprite * fCurScale;

            // 控制时间
            fCurScale -= fStep * Time.deltaTime;
            // Reaching MinScale unpressed counts as a miss. The game removes the step and records
            // the miss, and the scale is restored to MaxScale.
            if (fCurScale <= MinScale)
            {
                // 失败 miss
                gm.DestroyDanceStep(nID);
                gm.Miss(nID);

                fCurScale = MaxScale;
            }
        }
        else
        {
            // 游戏上报逻辑
            fElapsed += Time.deltaTime;
            // Each report also enlarges the cooldown sprite by 10 percent of its current size, so
            // the growth compounds: after three reports it is about 1.33 times its starting size.
            if (fElapsed >= this.Interval)
            {
                // 特效之大小美化
                Vector3 curS = spCDRot.transform.localScale;
                spCDRot.transform.localScale = curS + curS * 0.1f;

                // 向游戏报告
                gm.Report(ID, curResult);
                fElapsed = 0;
            }

            // 控制填充时间
            spCDRot.fillAmount += fCDStep * Time.deltaTime;
            // A full fill plays the end effect and deactivates the object, which stops Update and
            // so stops the reports.
            if (spCDRot.fillAmount >= 1.0f)
            {
                // 结束之大小美化
                eftPlayer.PlayEffect(EffectDef.DefaultDuration, this.transform.position);

                this.gameObject.SetActive(false);
            }

            // 隐藏掉 Sprite
            spScale.gameObject.SetActive(false);
        }
    }

    // 计算动画时间
    public void SetDuration(float fDuration, float fHold)
    {
        // Example: fDuration 2 gives fStep (1.0 - 0.2) / 2 = 0.4 per second. The ring reaches the
        // 0.4 Prefect centre after 1.5 s and MinScale after 2 s. An fHold of 0.5 gives fCDStep 2,
        // so the fill completes in half a second.
        fStep = (MaxScale - MinScale) / fDuration;
        fCurScale = MaxScale;

        fCDStep = 1.0f / fHold;
    }

    public void SetResult(int nResult)
    {
        curResult = nResult;
    }

    public int ID
    {
        get { return this.nID; }
        set { this.nID = value; }
    }

    public bool Pressed
    {
        get { return this.bPressed; }
        set { this.bPressed = value; }
    }

    public float FillAmount
    {
        get { return this.spCDRot.fillAmount; }
        set { this.spCDRot.fillAmount = value; }
    }

    public int Result
    {
        get
        {
            // Windows are tested from narrowest to widest, so the first match wins. Example: at
            // scale 0.5 the 0.05 test fails but the 0.15 test passes, giving Great. At 0.9 all
            // three fail, giving Miss.
            if (this.fCurScale >= this.PerfectTime - this.Perfect && this.fCurScale <= this.PerfectTime + this.Perfect) return TouchType.Prefect;
            if (this.fCurScale >= this.PerfectTime - this.Great && this.fCurScale <= this.PerfectTime + this.Great) return TouchType.Great;
            if (this.fCurScale >= this.PerfectTime - this.Cool && this.fCurScale <= this.PerfectTime + this.Cool) return TouchType.Cool;
            return TouchType.Miss;
        }
    }
}
