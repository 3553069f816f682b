/*
 * Plays a burst effect on a ring button: after a 0.5 s delay it moves toward (1, 1, 0) over 0.5 s,
 * while it scales from 1 to 3 and fades alpha to 0 over 1 s.
 */
using UnityEngine;

public class UICircleAnim : MonoBehaviour {

	// Use this for initialization
	void Start () {
            TweenPosition tp0 = gameObject.AddComponent<TweenPosition>();
            tp0.to = new Vector3(1.0f, 1.0f, 0.0f);
            tp0.duration = 0.5f;
            tp0.delay    = 0.5f;
            TweenScale ts0 = gameObject.AddComponent<TweenScale>();
            ts0.from = new Vector3(1.0f, 1.0f, 1.0f);
            ts0.to = new Vector3(3.0f, 3.0f, 3.0f);
            ts0.duration = 1.0f;
            ts0.delay    = 0.5f;
            TweenAlpha ta0 = gameObject.AddComponent<TweenAlpha>();
            ta0.to = 0.0f;
            ta0.duration = 1.0f;
            ta0.delay    = 0.5f;
			Resources.UnloadUnusedAssets();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
