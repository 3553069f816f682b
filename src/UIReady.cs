/*
 * Shows a ready panel that slides in from the left. Awake finds the ICON, NAME and DIFF children
 * and six star objects under START, then parks the panel at x -1100. Start adds a 1.5 s ease-in
 * tween back to the origin. The write-only properties fill those children; Icon, Name and Diff do
 * nothing when their child was not found.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIReady : MonoBehaviour
{
	// Member Data
	private Dictionary<string, GameObject> dValue = new Dictionary<string, GameObject>();
	private List<GameObject> dStart = new List<GameObject>();

	private const string ICON = "ICON";
	private const string NAME = "NAME";
	private const string DIFF = "DIFF";
	private const string START = "START";

	private void Awake()
	{
		// Top
		string[] localName = {
			ICON, NAME, DIFF
		};

		Transform[] localChild = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform child in localChild) {
			// Value
			foreach(string name in localName) {
				// Name
				if(child.name == name) {
					// Add throws if two children share one of these names.
					dValue.Add(name, child.gameObject);
				}
			}

			// Star
			if(child.name == START) {
				// The stars must be children of START named 1 through 6; a missing one throws and
				// ends Awake.
				for(int i=1; i<=6; i++) {
					Transform transStar = child.Find(i.ToString());
					if(!transStar) 
						throw new System.NullReferenceException();
					dStart.Add(transStar.gameObject);
				}
			}
		}

		// Set outside
		transform.localPosition = new Vector3(-1100, 0, 0);
	}

	private void Start()
	{
		TweenPosition tweenPosition = gameObject.AddComponent<TweenPosition>();
		if(tweenPosition) {
			// The start point matches the position Awake sets, so the panel never shows in place
			// before it slides.
			tweenPosition.from = new Vector3(-1100, 0, 0);
			tweenPosition.to = new Vector3(0, 0, 0);
			tweenPosition.duration = 1.5f;
			tweenPosition.method = UITweener.Method.EaseIn;
		}
	}

	/// <summary>
	/// Properties
	/// </summary>
	public string Icon {
		set {
			if(dValue.ContainsKey(ICON)) {
				UISprite uiSprite = dValue[ICON].GetComponent<UISprite>();
				if(uiSprite) {
					uiSprite.spriteName = value;
				}
			}
		}
	}

	public string Name {
		set {
			if(dValue.ContainsKey(NAME)) {
				UILabel uiLabel = dValue[NAME].GetComponent<UILabel>();
				if(uiLabel) {
					uiLabel.text = value;
				}
			}
		}
	}

	public int Diff {
		set {
			if(dValue.ContainsKey(DIFF)) {
				string[] localText = {
					Internationalization.QueryLocalText(10015),
					Internationalization.QueryLocalText(10016),
					Internationalization.QueryLocalText(10017)
				};

				UILabel uiLabel = dValue[DIFF].GetComponent<UILabel>();
				if(uiLabel) {
					// value indexes three localized texts, so 0 to 2 are the valid difficulties;
					// for example 1 shows text 10016.
					uiLabel.text = localText[value];
				}
			}
		}
	}

	public int Lev
	{
		set {
			for(int i=0; i<6; i++) {
				// value is the number of stars lit: 4 shows stars 1 to 4 and hides 5 and 6, any
				// value above 6 lights all six, and 0 or less hides them all.
				dStart[i].SetActive(i<value ? true : false);
			}
		}
	}
}
