/*
 * Shows a seven-day sign-in window. Awake finds the CHECKED marker under DAY1 to DAY7, hides each
 * one and keeps them in day order. Setting Sign then shows the first Sign markers. The prize
 * button destroys the window.
 */
using UnityEngine;
using System.Collections.Generic;


public class UISign : MonoBehaviour
{
    private const string BTNPRIZE = "BTNPRIZE";
    private const string CHECKED = "CHECKED";
    private const string DAY = "DAY";

    private List<GameObject> dDay = new List<GameObject>();

    void Awake()
    {
        for (int i = 1; i <= 7; i++)
        {
            GameObject obj = GameObject.Find(DAY + i.ToString());
            if (obj)
            {
                Transform child = obj.transform.Find(CHECKED);
                if (child)
                {
                    child.gameObject.SetActive(false);
                    dDay.Add(child.gameObject);
                }
            }
        }
    }

    void Start()
    {
        GameSupport.RegisterClickedEvent(BTNPRIZE, OnGetPrize);
    }

    private void OnGetPrize(GameObject goSend)
    {
        Destroy(gameObject);
    }

    public int Sign
    {
        set
        {
            // For example, Sign 3 shows days 1 to 3 and hides days 4 to 7, and any value of 7 or
            // more shows all seven. All seven markers must have been found in Awake; with fewer,
            // dDay[i] throws.
            for (int i = 0; i < 7; i++)
            {
                dDay[i].SetActive(i < value ? true : false);
            }
        }
    }
}
