/*
 * Runs the character-creation screen. Awake loads candidate names from an XML config asset, and
 * Start wires the RANDOM, FEMALE, MALE and JOIN buttons. The handlers fill the name input, record
 * the chosen sex in nSex and, on join, ask the HTTP session to create a player. OnCreatePlayer
 * parses the server reply, registers the new player as the main one and switches to the menu
 * scene. Parse runs in Awake, so the names are already loaded before Start registers any click
 * handler.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class Generate : MonoBehaviour
{
	// Member Data
	private int nSex;
	/// <summary>
	/// Sex buttons keyed by their GameObject name, filled in Start; the sex handlers compare the
	/// clicked object's name with these keys.
	/// </summary>
	private Dictionary<string, GameObject> dButton = new Dictionary<string, GameObject>();
	/// <summary>
	/// Candidate names from the config; it stays empty if loading fails, and OnRandomName then does
	/// nothing.
	/// </summary>
	private List<string> dName = new List<string>();

	private void Parse()
	{
		// Any failure, a missing asset included, is logged and swallowed, leaving dName as it was.
		try {
			UnityEngine.Object localObject = GameSupport.GetResourceManager().QueryAsset(WUrl.GetConfigURL("Name"));
			if(!localObject) 
				throw new System.NullReferenceException();

			var textAsset = localObject as TextAsset;
			if(textAsset) {
				XmlDocument localDocument = new XmlDocument();
				localDocument.LoadXml(textAsset.text);
		
				// Each node that XmlWord.XML_NAME selects under the document's first node adds its
				// inner text as one candidate.
				XmlNodeList localNodeList = localDocument.FirstChild.SelectNodes(XmlWord.XML_NAME);
				foreach(XmlNode localNode in localNodeList) {
					dName.Add(localNode.InnerText);
				}	
			}
		}
		catch(Exception ex) {
			Debug.LogException(ex);
		}
	}

	private void Awake()
	{
		Parse();
	}

	private void Start()
	{
		GameSupport.RegisterClickedEvent("RANDOM", OnRandomName);
		GameSupport.RegisterClickedEvent("FEMALE", OnFemale);
		GameSupport.RegisterClickedEvent("MALE", OnMale);
		GameSupport.RegisterClickedEvent("JOIN", OnJoin);

		string[] sAry = {"FEMALE", "MALE"};
		foreach(string s in sAry) {
			GameObject go = GameObject.Find(s);
			// A missing button throws and ends Start, so buttons after it are not stored.
			if(!go) 
				throw new System.NullReferenceException();
			dButton.Add(s, go);
		}
	}

	private void OnRandomName(GameObject goSend)
	{
		// Name
		if(dName.Count == 0)
			return;
		// Random.Range with int arguments excludes the upper bound, so with 3 names the index is
		// 0, 1 or 2.
		string name = dName[UnityEngine.Random.Range(0, dName.Count)];

		try {
			GameObject obj = GameObject.Find("INPUT");
			if(!obj) 
				throw new System.NullReferenceException();

			UIInput uiInput = obj.GetComponent<UIInput>();
			if(uiInput) {
				uiInput.text = name;
			}
		}
		catch(Exception ex) {
			Debug.LogException(ex);
		}
	}

	private string GetUserName()
	{
		GameObject obj = GameObject.Find("INPUT");
		if(!obj) 
			throw new System.NullReferenceException();
		
		UIInput uiInput = obj.GetComponent<UIInput>();
		if(!uiInput) 
			throw new System.NullReferenceException();

		return uiInput.text;
	}

	private void OnMale(GameObject goSend)
	{
		foreach(KeyValuePair<string, GameObject> kv in dButton) {
			UIButton localButton = kv.Value.GetComponent<UIButton>();
			if(localButton) {
				// The clicked button is disabled and every other one is enabled, so the current
				// choice can't be clicked again.
				localButton.isEnabled = (goSend.name == kv.Key) ? false : true;
			}
			// The first UISprite under each button decides the highlight: here the male background
			// gets a white tint at 0.58 alpha and the female one is hidden.
			UISprite localSprite = kv.Value.GetComponentInChildren<UISprite>();
			if(localSprite && localSprite.name == "MaleBg") {
				localSprite.color = new Color(1, 1, 1, 0.58f);
			}
			else if(localSprite && localSprite.name == "FemaleBg") {
				localSprite.alpha = 0;
			}
		}

		// nSex is what CreatePlayer sends: 1 after a male click, 0 after a female click, and the
		// int default 0 if neither was clicked.
		nSex = 1;
		Debug.Log(">> Select sex " + nSex);
	}

	private void OnFemale(GameObject goSend)
	{
		foreach(KeyValuePair<string, GameObject> kv in dButton) {
			UIButton localButton = kv.Value.GetComponent<UIButton>();
			if(localButton) {
				localButton.isEnabled = (goSend.name == kv.Key) ? false : true;
			}
			UISprite localSprite = kv.Value.GetComponentInChildren<UISprite>();
			if(localSprite && localSprite.name == "FemaleBg") {
				localSprite.color = new Color(1, 1, 1, 0.58f);
			}
			else if(localSprite && localSprite.name == "MaleBg") {
				localSprite.alpha = 0;
			}
		}
		
		nSex = 0;
		Debug.Log(">> Select sex " + nSex);
	}

	private void OnJoin(GameObject goSend)
	{
		string name = GetUserName();
		// An empty name sends nothing and shows no message.
		if(name.Length > 0) {
			HttpSession localSession = GameSupport.GetHttpSession();
			if(!localSession) 
				throw new System.NullReferenceException();

			// OnCreatePlayer receives the raw response text.
			localSession.CreatePlayer(nSex, name, OnCreatePlayer);
		}
	}

	private void OnCreatePlayer(string text)
	{
		var message = HttpProtocl.ConvertObject<SCNetCreatePlayer>(text);
		// A nonzero ret is ignored and the screen stays as it is; on success only the first list
		// entry is used.
		if(message.ret == 0) {
			
			var player = GameSupport.GetPlayerManager().AddPlayer(
				message.list[0].playerid,
				message.list[0].sex,
				message.list[0].name,
				message.list[0].lv
			);
			if(!player) 
				throw new System.NullReferenceException();

			// Equip
			PlayerManager.MainID = message.list[0].playerid;
			player.Equip = message.list[0].equip;
			player.Power = message.list[0].power;
			player.CurEquip = message.list[0].equip;

			// Change
			GameSupport.GrabChangeScene((int)LEVELS.MENU);
		}
	}
}
