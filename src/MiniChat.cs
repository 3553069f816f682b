/*
 * Collapsed chat bar that shows only the newest p2all message's sender and text. It mirrors
 * MainChat: the static miniChat is live between Awake and OnDestroy, UpdateFlag marks work for the
 * next Update, the add button swaps to MainChat, and the send button opens a UIChatInput popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class MiniChat : MonoBehaviour
{
	public static MiniChat miniChat;
	
	public GameObject talkInput;
	
	/// <summary>
	/// Starts false, so the labels keep the prefab's text until UpdateFlag is first called.
	/// </summary>
	private bool updateFlag;
	private GameObject labelName;
	private GameObject labelText;

	void Awake()
	{
		miniChat = this;
	}

	// Use this for initialization
	void Start ()
	{
		GameSupport.RegisterClickedEvent(GameSupport.DepthFindChild(gameObject, "BTNTALKADD"), ScaleUI);
		GameSupport.RegisterClickedEvent(GameSupport.DepthFindChild(gameObject, "BTNTALKSEND"), ShowInput);

		labelName = GameSupport.DepthFindChild(gameObject, "LABELNAME");
		if(!labelName){ throw new System.NullReferenceException("LABELNAME"); }
		
		labelText = GameSupport.DepthFindChild(gameObject, "LABELTEXT");
		if(!labelText){ throw new System.NullReferenceException("LABELTEXT"); }
	}

	void Update()
	{
		if(updateFlag)
		{
			updateFlag = false;
			
			List<ChatMsg> msgs = ChatContents.cChat.P2AllChats;
			// An empty list leaves the labels as they were.
			if(msgs.Count > 0)
			{
				ChatMsg msg = msgs[msgs.Count - 1];
				
				string[] info = msg.ChatContent.Split('|');
			
				// The name is tinted by the first field using NGUI colour markup, and [-] ends the
				// tint.
				string col = (info[0] == "1")?"[60EEFF]":"[FF9ADB]";
				labelName.GetComponent<UILabel>().text = col + msg.ChatFrom + ":[-]";
				labelText.GetComponent<UILabel>().text = info[2];
			}
		}
	}
	
	void OnDestroy()
	{
		miniChat = null;
	}

	void ScaleUI(GameObject sender)
	{
		// The other view is created only if none exists; Destroy takes effect at the end of the
		// frame, after Create has run.
		if(MainChat.mChat == null)
		{
			MainChat.Create();
		}
		
		Destroy(gameObject);
	}

	void ShowInput(GameObject sender)
	{
		if(!talkInput)
		{
			GameObject root = GameSupport.DepthFindChild(gameObject, "ANCHORLEFT");
			if(!root){ throw new System.NullReferenceException("ANCHORLEFT"); }

			talkInput = NGUITools.AddChild(root, Resources.Load("UIPOPSEND") as GameObject);
			if(!talkInput){ throw new System.NullReferenceException("UIPOPSEND"); }
			
			talkInput.AddComponent<UIChatInput>();
			talkInput.transform.localPosition = new Vector3(0, 0, -10);
			Resources.UnloadUnusedAssets();
		}
		else
		{
			talkInput.SetActive(true);
		}
	}
	
	public void UpdateFlag()
	{
		updateFlag = true;
	}

	static public void Create()
	{
		GameObject go = Instantiate(Resources.Load("UITALK")) as GameObject;
		go.AddComponent<MiniChat>();
		go.name = "MINICHAT";
		Resources.UnloadUnusedAssets();
	}
}
