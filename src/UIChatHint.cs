/*
 * Animates three dots over a 60-frame cycle driven by a frame counter in Update: one, two, then
 * three sprites show, then all hide.
 */
using UnityEngine;

public class UIChatHint : MonoBehaviour {
    
    private UISprite[] uiChatPoints;
    private int iFrameCount;
	// Use this for initialization
	void Start () {
        uiChatPoints = gameObject.GetComponentsInChildren<UISprite>();
        // This needs at least three UISprite components on this object or its children; fewer
        // throws.
        for (int i = 0; i < 3; i++)
        {
            if (!uiChatPoints[i])
                throw new System.NullReferenceException();
            uiChatPoints[i].enabled = false;
        }
	}
	
	// Update is called once per frame
	void Update () {
        iFrameCount++;
	    // Frames 0–9 of each 60 show one dot, 10–19 two, 20–39 three and 40–59 none. For example,
	    // frame 125 is 5, so one dot shows.
	    if (iFrameCount % 60 >= 0 && iFrameCount % 60 < 10) 
        {
            uiChatPoints[0].enabled = true;
        }
        else if (iFrameCount % 60 >= 10 && iFrameCount % 60 < 20)
        {
            uiChatPoints[0].enabled = true;
            uiChatPoints[1].enabled = true;
        }
        else if (iFrameCount % 60 >= 20 && iFrameCount % 60 < 40)
        {
            uiChatPoints[0].enabled = true;
            uiChatPoints[1].enabled = true;
            uiChatPoints[2].enabled = true;
        } else
        {
            for (int i = 0; i < 3; i++)
                uiChatPoints[i].enabled = false;
        }
	}
}
