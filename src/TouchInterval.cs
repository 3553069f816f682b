/*
 * Drives a tap prompt whose ring shrinks from MaxScale to MinScale over the time given to
 * SetDuration. Reading Result grades the current ring size with the same windows as the hold and
 * Yes prompts. If the ring reaches MinScale untapped, the game removes the step and records a
 * miss.
 */
using UnityEngine;

public class TouchInterval : MonoBehaviour
{
    float PerfectTime = 0.4f;
    float Perfect = 0.05f;
    float Great = 0.15f;
    float Cool = 0.4f;
    float MaxScale = 1.0f;
    float MinScale = 0.2f;

    int nID = 0;
	
    float fCurScale = 0.0f; // 当前框的大小
    float fStep = 0;
    Vector3 vSprite = Vector3.zero;
    UISprite spScale = null;

    Game gm = null;

    void Awake()
    {
        // 游戏
        GameObject goGame = GameObject.Find(GameNameDef.NAME_GAME);
        if (!goGame) throw new System.NullReferenceException();
        gm = goGame.GetComponent<Game>();
        if (!goGame) throw new System.NullReferenceException();

        Transform trScale = transform.Find(GameNameDef.NAME_SCALE);
        if (trScale) spScale = trScale.gameObject.GetComponent<UISprite>();

        // Reset Position
        transform.localPosition = Vector3.zero;
        // Reset Scale
        transform.localScale = Vector3.one;
    }

    // Use this for initialization
    void Start()
    {
        fCurScale = this.MaxScale;
        // Keeps the sprite's base scale; each frame multiplies it by fCurScale.
        vSprite = spScale.transform.localScale;
    }

    // Update is called once per frame
    void Update()
    {
        // 控制大小比例
        spScale.transform.localScale = vSprite * fCurScale;
        
        // 控制时间
        fCurScale -= fStep * Time.deltaTime;
        // A miss is only reported when the Game component was found in Awake. The ring restarts at
        // MaxScale either way.
        if (fCurScale <= MinScale)
        {
            // 失败 miss
            if (gm)
            {
                gm.DestroyDanceStep(nID);
                gm.Miss(nID);
            }

            fCurScale = MaxScale;
        }
    }

    // 计算动画时间
    public void SetDuration(float fDuration)
    {
        // Example: 0.8 seconds gives fStep (1.0 - 0.2) / 0.8 = 1.0 per second, so the ring passes
        // the 0.4 Prefect centre after 0.6 s.
        fStep = (MaxScale - MinScale) / fDuration;
        fCurScale = MaxScale;
    }

    public int ID
    {
        get { return nID; }
        set { nID = value; }
    }

    public int Result
    {
        get
        {
            // Same windows as the hold prompt: within 0.05 of 0.4 gives Prefect, within 0.15 gives
            // Great, within 0.4 gives Cool, and anything else gives Miss.
            if (this.fCurScale >= this.PerfectTime - this.Perfect && this.fCurScale <= this.PerfectTime + this.Perfect) return TouchType.Prefect;
            if (this.fCurScale >= this.PerfectTime - this.Great && this.fCurScale <= this.PerfectTime + this.Great) return TouchType.Great;
            if (this.fCurScale >= this.PerfectTime - this.Cool && this.fCurScale <= this.PerfectTime + this.Cool) return TouchType.Cool;
            return TouchType.Miss;
        }
    }
}
