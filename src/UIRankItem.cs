/*
 * Row widget for the leaderboard. Awake collects named child objects into the inherited dValue
 * map, and write-only properties push one entry's data into them.
 */
using System;
using UnityEngine;

public class UIRankItem : UIChildItem
{
    const string COLOR = "COLOR";
    const string NAME = "NAME";
    const string NO = "NO";
    const string TITLE = "TITLE";
    const string TEXT = "TEXT";
    const string TROPHY = "TROPHY";

    void Awake()
    {
        string[] array = { COLOR, NAME, NO, TITLE, TEXT, TROPHY };
        foreach (String szName in array)
        {
            Transform tr = this.transform.Find(szName);
            if(tr)
            {
                // Missing children are not added, and Trophy then does nothing.
                dValue.Add(szName, tr.gameObject);
            }
        }
    }

    public string Name
    {
        set
        {
            SetText(NAME, value);
        }
    }
    
    public int Rank
    {
        set
        {
            // A rank of 5 is shown as "No.5".
            SetText(NO, "No." + value.ToString());
        }
    }

    public string Title
    {
        set
        {
             SetText(TITLE, value);
        }
    }
    
    public string Text
    {
        set
        {
            SetText(TEXT, value);
        }
    }

    public bool Trophy
    {
        set
        {
            if(dValue.ContainsKey(TROPHY))
            {
                dValue[TROPHY].SetActive(value);
            }
        }
    }

    public Color Colour
    {
        set
        {
            // Only the score, level and name labels are tinted; the rank label keeps its colour.
            SetTextColour(TEXT, value);
            SetTextColour(TITLE, value);
            SetTextColour(NAME, value);
        }
    }    
}
