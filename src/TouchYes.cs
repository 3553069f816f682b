/*
 * Drives the Yes prompt's shrinking ring. SetDuration sets the shrink speed, Update scales the
 * child each frame, and Result grades the current size with the same windows as the other prompts.
 * An untapped ring that reaches MinScale removes the step and records a miss.
 */
using UnityEngine;

public class TouchYes : MonoBehaviour
{
    float PerfectTime = 0.4f;
    float Perfect = 0.05f;
    float Great = 0.15f;
    float Cool = 0.4f;

    public float MaxScale = 1.0f;
    public float MinScale = 0.2f;

    GameObject goScale = null;
    
    float fCurScale = 0.0f; // 当前框的大小
    float fStep = 0;
    Vector3 vSprite = Vector3.zero;

    int nID = 0;

    void Awake()
    {
        // Reset Position
        transform.localPosition = Vector3.zero;
        // Reset Scale
        transform.localScale = Vector3.one;

        // 获取子物体
        Transform trItem = transform.Find(GameNameDef.NAME_SCALE);
        // The scale child is required; without it the prompt throws on creation.
        if (!trItem) throw new System.NullReferenceException();

        goScale = trItem.gameObject;
    }

    void Start()
    {
        fCurScale = this.MaxScale;

        vSprite = goScale.transform.localScale;
    }

    void Update()
    {
        // 控制大小比例
        goScale.transform.localScale = vSprite * fCurScale;

        // 控制时间
        fCurScale -= fStep * Time.deltaTime;
        // The game object is looked up only when a miss occurs, and its absence throws. The ring
        // then restarts at MaxScale.
        if (fCurScale <= MinScale)
        {
            // 失败 miss
            GameObject goGame = GameObject.Find(GameNameDef.NAME_GAME);
            if (!goGame) throw new System.NullReferenceException();
            Game gm = goGame.GetComponent<Game>();
            if (gm)
            {
                gm.DestroyDanceStep(nID);
                gm.Miss(nID);
            }

            fCurScale = MaxScale;
        }
    }

    // 计算动画时间
    public void SetDuration(float fTime)
    {
        // Example: fTime 4 gives (1.0 - 0.2) / 4 = 0.2 per second, so the ring reaches the 0.4
        // Prefect centre after 3 s.
        fStep = (MaxScale - MinScale) / fTime;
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
            // Checked narrowest first. A size of 0.3 misses the 0.05 window but lies inside the
            // 0.15 window, giving Great.
            if (this.fCurScale >= this.PerfectTime - this.Perfect && this.fCurScale <= this.PerfectTime + this.Perfect) return TouchType.Prefect;
            if (this.fCurScale >= this.PerfectTime - this.Great && this.fCurScale <= this.PerfectTime + this.Great) return TouchType.Great;
            if (this.fCurScale >= this.PerfectTime - this.Cool && this.fCurScale <= this.PerfectTime + this.Cool) return TouchType.Cool;
            return TouchType.Miss;
        }
    }
}
