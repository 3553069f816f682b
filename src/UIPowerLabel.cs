/*
 * Shows a label that reads "+N" for extra power, "MAX" when there is none, or a mm:ss countdown of
 * ReplyTime that ticks once per second. Setting ExtroPower above zero sets ReplyTime to -1, which
 * stops the countdown. When the countdown reaches zero, the menu's character display is refreshed.
 * The static powerLabel holds the live instance between Awake and OnDestroy.
 */
using UnityEngine;


public class UIPowerLabel : MonoBehaviour
{
    private int     extroPower;
    private UILabel lab;
    public static UIPowerLabel powerLabel = null;

    public int ExtroPower
    {
        get { return extroPower;  }
        set
        {
            extroPower = value;
            if (extroPower > 0)  ReplyTime = -1;
        }
    }

    public int ReplyTime
    {
        get;
        set;
    }

    void Awake()
    {
        powerLabel = this;
    }

    void OnDestroy()
    {
        powerLabel = null;
    }

    void Start()
    {
        lab = gameObject.GetComponent<UILabel>();
        if (lab)
        {
            lab.text = ExtroPower > 0 ? "+" + ExtroPower : "MAX";
        }

        InvokeRepeating("OnUptateTime", 1, 1);
    }

    void OnUptateTime()
    {
        if (ReplyTime > 0)
        {
            // The count is decremented before formatting. For example, 126 becomes 125 and shows
            // "02:05".
            ReplyTime--;

            lab.text = string.Format("{0:D2}:{1:D2}", ReplyTime/60, ReplyTime%60);
            if (ReplyTime == 0)
            {
                Player  player = GameSupport.GetPlayerManager().GetMain();
                if (player)
                {
                    Menu.GetMenuSystem().UpdateChar();
                }
            }
        }
        else
        {
            lab.text = ExtroPower > 0 ? "+" + ExtroPower : "MAX";
        }
    }
}
