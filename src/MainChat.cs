/*
 * Expanded chat window. The static mChat points at the live instance from Awake until OnDestroy,
 * so other code can flag it or play sound through it. UpdateFlag only marks the list as dirty; the
 * next Update destroys every row and rebuilds one ChatItem per p2all message, so a rebuild happens
 * at most once per frame. The minus button swaps to MiniChat, and the send button opens a
 * UIChatInput popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainChat : MonoBehaviour
{
	public static MainChat mChat;
	
	private bool updateFlag;

	private GameObject talkList;
	private GameObject talkInput;

	void Awake()
	{
		mChat = this;
	}

	// Use this for initialization
	void Start ()
	{
		updateFlag = true;
		GameSupport.RegisterClickedEvent(GameSupport.DepthFindChild(gameObject, "BTNTALKMINUS"), ScaleUI);
		GameSupport.RegisterClickedEvent(GameSupport.DepthFindChild(gameObject, "BTNTALKSEND"), ShowInput);
		
		talkList = GameSupport.DepthFindChild(gameObject, "SPEAKLIST");
		if(!talkList){ throw new System.NullReferenceException("SPEAKLIST"); }
	}

	void Update()
	{
		if(updateFlag)
		{
			updateFlag = false;
			
			// NGUITools.Destroy detaches the child at once, so childCount falls and the loop ends;
			// a deferred Destroy on its own would not lower it.
			while(talkList.transform.childCount > 0)
			{
				NGUITools.Destroy(talkList.transform.GetChild(0).gameObject);
			}

			GameObject itemPref = Resources.Load("UISPEAKITEM") as GameObject;
			List<ChatMsg> msgs = ChatContents.cChat.P2AllChats;
			for(int i = 0; i < msgs.Count; i ++)
			{
				ChatMsg msg = msgs[i];
				GameObject go = NGUITools.AddChild(talkList, itemPref);
				ChatItem item = go.AddComponent<ChatItem>();
				item.msg = msg;
			}

			talkList.GetComponent<UIGrid>().Reposition();
			GameSupport.DepthFindChild(gameObject, "Scroll Bar").GetComponent<UIScrollBar>().scrollValue = 1;
		}
	}
	
	void OnDestroy()
	{
		mChat = null;
	}

	void ScaleUI(GameObject sender)
	{
		if(MiniChat.miniChat == null)
		{
			MiniChat.Create();
		}
		
		Destroy(gameObject);
	}
	
	void ShowInput(GameObject sender)
	{
		// UIChatInput.Close destroys the popup, and a destroyed object tests false here, so the
		// next click builds a new popup.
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
		GameObject go = Instantiate(Resources.Load("UISPEAK")) as GameObject;
		go.AddComponent<MainChat>();
		go.name = "MAINCHAT";
		Resources.UnloadUnusedAssets();
	}
}
