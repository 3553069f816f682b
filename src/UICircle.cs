/*
 * Drives a rotating ring menu. Each frame Update reads UIClicked.CIRCLENUM, and a value from 0 to
 * 4 rotates this object to that slot's angle over 0.5 s and starts the burst animation on the
 * matching button. The shared value is then reset to 10, which matches no case, so each selection
 * is handled once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UICircle : MonoBehaviour {
    private const string HALL_RETURN = "HALLRETURN";
    private const string ADVANCE = "BTNADVANCED";
	private const string SUPER   = "BTNSUPER";
	private const string PRICTICE = "BTNPRACTICE"; 
	private const string LOW = "BTNLOW";
	private const string MIDDLE = "BTNMID";
    private Dictionary<string, GameObject> dButton = new Dictionary<string, GameObject>();
    private int _iGetCircleNum;
	// Use this for initialization
	void Awake () {
		try {
            GameSupport.RegisterClickedEvent(HALL_RETURN, OnHallReturn);
		} catch(Exception ex) {
			Debug.LogException(ex);
		}
     	
		
	}
    
    void Start()
    {
        string[] ary = { ADVANCE, SUPER, PRICTICE, LOW, MIDDLE };
        foreach(string st in ary)
        {
            // Buttons are looked up by name once in Start, and the cases index dButton by these
            // keys.
            dButton.Add(st, GameObject.Find(st));
        }

        // Update overwrites this from UIClicked.CIRCLENUM every frame.
        _iGetCircleNum = 10;
    }

    void OnHallReturn(GameObject goSend)
    {
        Menu.GetMenuSystem().Show("UIMENU", true);
    }

    void Update()
    {
		// A value set on the static field is picked up on the next Update.
		_iGetCircleNum = UIClicked.CIRCLENUM;
		
		switch(_iGetCircleNum)
		{
		case 0:
            // Each selection adds a new TweenRotation and UICircleAnim rather than reusing one.
            // The target angles around z rise by slot: 0, 75, 145, 215 and 285 degrees.
            TweenRotation tq0 = gameObject.AddComponent<TweenRotation>();
            tq0.from = new Vector3(0.0f, 0.0f, 0.0f);
            tq0.to = new Vector3(0.0f, 0.0f, 0.0f);
            tq0.duration = 0.5f;
            UICircleAnim cs0 = dButton[ADVANCE].AddComponent<UICircleAnim>();
			// Resetting to 10 stops the same selection from running again next frame.
			UIClicked.CIRCLENUM = 10;
						
			Resources.UnloadUnusedAssets();
            break;
		case 1:
            TweenRotation tq1 = gameObject.AddComponent<TweenRotation>();
            tq1.from = new Vector3(0.0f, 0.0f, 0.0f);
            tq1.to = new Vector3(0.0f, 0.0f, 75.0f);
            tq1.duration = 0.5f;
			
            UICircleAnim cs1 = dButton[SUPER].AddComponent<UICircleAnim>();
			UIClicked.CIRCLENUM = 10;

			Resources.UnloadUnusedAssets();
            break;
		case 2:
            TweenRotation tq2 = gameObject.AddComponent<TweenRotation>();
            tq2.from = new Vector3(0.0f, 0.0f, 0.0f);
            tq2.to = new Vector3(0.0f, 0.0f, 145.0f);
            tq2.duration = 0.5f;
			
            UICircleAnim cs2 = dButton[PRICTICE].AddComponent<UICircleAnim>();
			UIClicked.CIRCLENUM = 10;
           
			Resources.UnloadUnusedAssets();
            break;
			
		case 3:
            TweenRotation tq3 = gameObject.AddComponent<TweenRotation>();
            tq3.from = new Vector3(0.0f, 0.0f, 0.0f);
            tq3.to = new Vector3(0.0f, 0.0f, 215.0f);
            tq3.duration = 0.5f;
			
            UICircleAnim cs3 = dButton[LOW].AddComponent<UICircleAnim>();
			UIClicked.CIRCLENUM = 10;
			
			Resources.UnloadUnusedAssets();
		    break;
			
		case 4:
            TweenRotation tq4 = gameObject.AddComponent<TweenRotation>();
            tq4.from = new Vector3(0.0f, 0.0f, 0.0f);
            tq4.to = new Vector3(0.0f, 0.0f, 285.0f);
            tq4.duration = 0.5f;
			
            UICircleAnim cs4 = dButton[MIDDLE].AddComponent<UICircleAnim>();
			UIClicked.CIRCLENUM = 10;
			
			Resources.UnloadUnusedAssets();
            break;
		}   
    }
}
