using UnityEngine;

/// <summary>
/// One row of the private chat (prefabs UICHATITEMSELF / UICHATITEMOTHER). It is a ChatItem that
/// plays voice through the UIChat window it sits in, as the friend scene has no MainChat.
/// </summary>
public class UIChatItem : ChatItem
{
	protected override void PlaySound(AudioClip clip)
	{
		NGUITools.FindInParents<UIChat>(gameObject).PlaySound(clip);
	}
}
