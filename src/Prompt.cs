using UnityEngine;
using System.Collections;

/// <summary>
/// The game's own modal boxes, drawn from the UIYESNO prefab (root UIYesNoBox, children YES, NO
/// and TEXT), and the busy barrier: an object named BARRIER that stands while any request is open.
/// </summary>
public class Prompt
{
	const string GO_YESNO			= "UIYESNO";
	const string GO_BARRIER			= "BARRIER";
	const string GO_NO				= "NO";

	private static GameObject goBarrier = null;
	private static int nBarrier = 0;

	/// <summary>
	/// Calls are counted: the barrier object stays until every ShowBarrierBox has had its
	/// HideBarrierBox. A scene load destroys the barrier with the scene; the count then starts
	/// again from the next call, so requests cut off by the load do not leave it up for good.
	/// </summary>
	public static void ShowBarrierBox()
	{
		if (!goBarrier)
		{
			nBarrier = 0;
			goBarrier = new GameObject(GO_BARRIER);
		}

		++nBarrier;
	}

	public static void HideBarrierBox()
	{
		if (nBarrier > 0)
		{
			--nBarrier;
		}

		if (nBarrier == 0 && goBarrier)
		{
			Object.Destroy(goBarrier);
			goBarrier = null;
		}
	}

	/// <summary>
	/// A box with only YES. msg is the text, or a server ret code (an int), which shows that code's
	/// text. cb, if given, gets (true, args) when YES is clicked.
	/// </summary>
	public static void YesBox(SystemErrorCode code, object msg, object args = null, UIYesNoBox.UIYesNoBoxCallback cb = null)
	{
		string szText;
		if (msg is int)
		{
			szText = Internationalization.QueryLocalText((int)msg);
			if (szText.Length == 0)
			{
				szText = code.ToString() + " " + msg.ToString();
			}
		}
		else
		{
			szText = msg == null ? string.Empty : msg.ToString();
		}

		Debug.LogWarning(">> " + code.ToString() + " : " + szText);

		UIYesNoBox box = CreateBox(szText, args, cb);

		// UIYesNoBox.Start looks YES and NO up by name and fails on a hidden one, so NO is hidden
		// once Start has registered it.
		GameObject goNo = GameSupport.DepthFindChild(box.gameObject, GO_NO);
		if (goNo)
		{
			box.StartCoroutine(HideAfterRegister(goNo));
		}
	}

	/// <summary>
	/// A box with YES and NO; cb gets true or false.
	/// </summary>
	public static void YesOrNoBox(string szText, UIYesNoBox.UIYesNoBoxCallback cb)
	{
		CreateBox(szText, null, cb);
	}

	private static UIYesNoBox CreateBox(string szText, object args, UIYesNoBox.UIYesNoBoxCallback cb)
	{
		GameObject prefab = Resources.Load(GO_YESNO, typeof(GameObject)) as GameObject;
		if (!prefab)
		{
			throw new System.NullReferenceException(GO_YESNO);
		}

		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (!go)
		{
			throw new System.NullReferenceException(GO_YESNO);
		}
		go.name = GO_YESNO;

		UIYesNoBox box = go.GetComponent<UIYesNoBox>();
		if (!box)
		{
			box = go.AddComponent<UIYesNoBox>();
		}

		box.Text = szText;
		box.args = args;
		box.callback = cb;
		return box;
	}

	private static IEnumerator HideAfterRegister(GameObject goNo)
	{
		while (goNo)
		{
			UIEventListener listener = goNo.GetComponent<UIEventListener>();
			if (listener && listener.onClick != null)
			{
				goNo.SetActive(false);
				break;
			}
			yield return 0;
		}
	}
}
