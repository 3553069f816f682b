/*
 * Shows one ChatMsg as a row of the expanded chat list and plays its voice clip. MainChat adds the
 * component to a new row, so Awake finds the children first, and then assigns msg to set the name,
 * text and bubble. A click on a voice row plays the clip from the local DbSound store, or
 * downloads it through the HTTP session, plays it and stores it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Ionic.Zlib;

public class ChatItem : MonoBehaviour
{
	private ChatMsg _msg;
	private GameObject labelText;
	private GameObject labelBg;
	private GameObject speckBtn;
	
	private GameObject noSpeak;
	private GameObject speaking;

	void Awake()
	{
		speckBtn = GameSupport.DepthFindChild(gameObject, "SPEAKWAVE");
		if(!speckBtn){ throw new NullReferenceException("SPEAKWAVE"); }
		
		labelBg = GameSupport.DepthFindChild(gameObject, "SPEAKBG");
		if(!labelBg){ throw new NullReferenceException("SPEAKBG"); }

		labelText = GameSupport.DepthFindChild(gameObject, "TALK");
		if(!labelText){ throw new NullReferenceException("TALK"); }
		
		noSpeak = GameSupport.DepthFindChild(gameObject, "SpeakWave");
		if(!noSpeak){ throw new NullReferenceException("SpeakWave"); }
		
		speaking = GameSupport.DepthFindChild(gameObject, "FRAMESPEAK");
		if(!speaking){ throw new NullReferenceException("FRAMESPEAK"); }
	}

	void Start()
	{
		speaking.SetActive(false);
	}

	public ChatMsg msg
	{
		set
		{
			_msg = value;
			// Type 0 is text and hides the speak button; any other type makes the button play the
			// sound.
			if(_msg.Type == 0)
			{
				speckBtn.SetActive(false);
			}
			else
			{
				GameSupport.RegisterClickedEvent(speckBtn, SpeakSound);
			}

			// ChatContent is sex|vip|body as UIChatInput builds it; fewer than three fields makes
			// the indexing below throw.
			string[] info = _msg.ChatContent.Split('|');
			
			GameObject pName = GameSupport.DepthFindChild(gameObject, "PLAYERNAME");
			if(pName)
			{
				string col = (info[0] == "1")?"[60EEFF]":"[FF9ADB]";
				pName.GetComponent<UILabel>().text = col + _msg.ChatFrom + ":[-]";
			}
			
			labelText.GetComponent<UILabel>().text = info[2];
			// A second field other than "0" picks the rainbow bubble, whatever the first field is.
			if(info[1] != "0")
			{
				labelBg.GetComponent<UISprite>().spriteName = "Bubble_Rainbow";
			}
			else
			{
				if(info[0] == "1")
				{
					labelBg.GetComponent<UISprite>().spriteName = "Bubble_Blue";
				}
				else
				{
					labelBg.GetComponent<UISprite>().spriteName = "Bubble_Pink";
				}
			}
			
			if(_msg.Type == 0)
			{
				Vector3 localScale = labelText.transform.localScale;
				Vector3 newSize = (Vector3)labelText.GetComponent<UILabel>().relativeSize;
				// Width is the label's scaled size plus 1.5 times its offset from the bubble: a
				// relative width of 10 at scale 20 with an offset of 8 gives 200 + 12 = 212.
				newSize.x = newSize.x * localScale.x + Mathf.Abs(labelText.transform.localPosition.x - labelBg.transform.localPosition.x) * 1.5f;
				newSize.y = newSize.y * localScale.y + Mathf.Abs(labelText.transform.localPosition.y - labelBg.transform.localPosition.y) * 1.5f;
				newSize.z = 1;
				labelBg.transform.localScale = newSize;
			}
		}
	}

	void SpeakSound(GameObject o)
	{
		DbSound _sd = new DbSound();
		byte[] sd = _sd.SelectSound(_msg.SoundId);
		_sd.CloseSqlConnection();
		
		// A null result means there is no cached copy, so OnDownSound will play and store the
		// download.
		if(null != sd)
		{
			StartCoroutine(PlaySound(sd));
		}
		else
		{
			GameSupport.GetHttpSession().DownSound(_msg.SoundId, OnDownSound);
		}
	}

	void OnDownSound(byte[] sound)
	{
		Debug.Log("received sound length:" + sound.Length);
		
		StartCoroutine(PlaySound(sound));
		
		Player player = GameSupport.GetPlayerManager().GetMain();
		DbSound _sd = new DbSound();
		// Storing the clip under SoundId lets later clicks on this row skip the download.
		_sd.InsertSound(_msg.SoundId, _msg.ChatFrom , _msg.ChatTo, sound);
		_sd.CloseSqlConnection();
	}

	IEnumerator PlaySound(byte[] sound)
	{
		AudioClip clip = AudioClipCompressor.DecompressAudioClip(sound, 1, false, 8000, 1.0f);
		PlaySound(clip);
		
		noSpeak.SetActive(false);
		speaking.SetActive(true);
		string[] strs = _msg.ChatContent.Split('|');
		string text = strs[2];
		// A voice body is the seconds followed by two apostrophes: "3''" has its first apostrophe
		// at index 1, leaving "3", so the playing frame shows for 3 seconds.
		int index = text.IndexOf('\'');
		int time = Convert.ToInt16 (text.Substring(0,index));
		yield return new WaitForSeconds(time);
		speaking.SetActive(false);
		noSpeak.SetActive(true);
	}
	
	/// <summary>
	/// These rows share one AudioSource on the MainChat object, so starting a clip stops any clip
	/// already playing. UIChatItem rows play through their UIChat window instead.
	/// </summary>
	protected virtual void PlaySound(AudioClip clip)
	{
		AudioListener listen;
		// An AudioListener is added to MainChat only when the scene has none.
		listen = FindObjectOfType(typeof(AudioListener)) as AudioListener;
		if (listen == null)
			listen = MainChat.mChat.gameObject.AddComponent<AudioListener>();
		
		AudioSource aMusicSource;
		aMusicSource = MainChat.mChat.gameObject.GetComponent<AudioSource>();
		if(aMusicSource == null)
			aMusicSource = MainChat.mChat.gameObject.AddComponent<AudioSource>();
		
		aMusicSource.Stop();
		aMusicSource.clip = clip;
		aMusicSource.Play();
	}
}
