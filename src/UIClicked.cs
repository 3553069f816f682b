/*
 * Rotates a ring of five difficulty buttons to a chosen position and rescales the buttons around
 * it. Every instance shares the static CIRCLENUM: a click copies that instance's iCircleNum into
 * it, and Update picks a case from it. Start must have looked up the buttons by name before Update
 * reaches cases 1 to 4, which use them.
 */
using UnityEngine;

public class UIClicked : MonoBehaviour
{
	/// <summary>
	/// Starts at 10, which matches no case, so nothing turns or scales until the first click sets a
	/// value from 0 to 4.
	/// </summary>
	public static int CIRCLENUM = 10;
	public int iCircleNum;
	private GameObject objA;
	private GameObject objS;
	private GameObject objP;
	private GameObject objL;
	private GameObject objM;

	void Start () 
		
	{
		objA = GameObject.Find ("BTNADVANCED");
		objS = GameObject.Find ("BTNSUPER");
		objP = GameObject.Find ("BTNPRACTICE");
		objL = GameObject.Find ("BTNLOW");
		objM = GameObject.Find ("BTNMID");
		

	}
																																																									
	void Update () 
	{
		// Each case sets a z rotation target (0, -75, -145, -215 or -285) with a half-second tween
		// and scales four buttons to 0.95, 0.9, 0.85 and 0.8. The fifth button, and every button
		// in case 0, keeps whatever scale it had before.
		switch(CIRCLENUM)
		{
			case 0:
			TweenRotation ani = this.gameObject.AddComponent<TweenRotation>();
			ani.to = new Vector3 (0,0,0);
			ani.duration = 0.5f;
			Resources.UnloadUnusedAssets ();
			break;
			
			case 1:
			TweenRotation ani1 = this.gameObject.AddComponent<TweenRotation>();
			ani1.to = new Vector3 (0,0,-75);
			ani1.duration = 0.5f;
			objP.transform.localScale = new Vector3(0.95f,0.95f,0.95f);	
			objL.transform.localScale = new Vector3(0.9f,0.9f,0.9f);	
			objM.transform.localScale = new Vector3(0.85f,0.85f,0.85f);	
			objA.transform.localScale = new Vector3(0.8f,0.8f,0.8f);				
			Resources.UnloadUnusedAssets ();
			break;
			
			case 2:
			TweenRotation ani2 = this.gameObject.AddComponent<TweenRotation>();
			ani2.to = new Vector3 (0,0,-145);
			ani2.duration = 0.5f;
			objL.transform.localScale = new Vector3(0.95f,0.95f,0.95f);	
			objM.transform.localScale = new Vector3(0.9f,0.9f,0.9f);	
			objA.transform.localScale = new Vector3(0.85f,0.85f,0.85f);	
			objS.transform.localScale = new Vector3(0.8f,0.8f,0.8f);	
			Resources.UnloadUnusedAssets ();
			break;
			
			case 3:
			TweenRotation ani3 = this.gameObject.AddComponent<TweenRotation>();
			ani3.to = new Vector3 (0,0,-215);
			ani3.duration = 0.5f;
			objM.transform.localScale = new Vector3(0.95f,0.95f,0.95f);	
			objA.transform.localScale = new Vector3(0.9f,0.9f,0.9f);	
			objS.transform.localScale = new Vector3(0.85f,0.85f,0.85f);	
			objP.transform.localScale = new Vector3(0.8f,0.8f,0.8f);	
			Resources.UnloadUnusedAssets ();
			break;
			
			case 4:
			TweenRotation ani4 = this.gameObject.AddComponent<TweenRotation>();
			ani4.to = new Vector3 (0,0,-285);
			ani4.duration = 0.5f;
			objA.transform.localScale = new Vector3(0.95f,0.95f,0.95f);	
			objS.transform.localScale = new Vector3(0.9f,0.9f,0.9f);	
			objP.transform.localScale = new Vector3(0.85f,0.85f,0.85f);	
			objL.transform.localScale = new Vector3(0.8f,0.8f,0.8f);	
			Resources.UnloadUnusedAssets ();
			break;
		}
	}

	void OnClick() {
		// The field is static, so this one click changes the case for every UIClicked at once.
		CIRCLENUM = iCircleNum;
		Debug.Log(CIRCLENUM);
	}
}
