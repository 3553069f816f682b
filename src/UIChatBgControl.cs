/*
 * Sizes a chat bubble background to its text. Start scans the direct children by name; if a
 * CHATTEXT label was found, Update stretches the ChatBg sprite to 20 units per character by 54 and
 * moves it onto the label every frame.
 */
using UnityEngine;

/// <summary>
/// 聊天framebg的Scale控制
/// </summary>
public class UIChatBgControl : MonoBehaviour
{
    private UISprite spriteBg;
    private UILabel labelChat;
    private int iLabelLength;

    //判断是 textinput ui 还是chatlabel ui
    //textinput ui 的长宽需要判断根据字符串长度改变
    private bool bInput;

    private void Start()
    {
        GameObject objtext = GameObject.Find("CHATTEXT");

        // Only direct children are checked, and CHATSPEAK switches resizing off, so whichever of
        // the two comes last wins.
        foreach (Transform childObjTrans in transform)
        {
            if (childObjTrans.gameObject.name == "CHATTEXT")
            {
                Debug.Log(".....");
                bInput = true;
                labelChat = childObjTrans.gameObject.GetComponent<UILabel>();
            }
            else if (childObjTrans.gameObject.name == "ChatBg")
            {
                spriteBg = childObjTrans.gameObject.GetComponent<UISprite>();
            }
            else if (childObjTrans.gameObject.name == "CHATSPEAK")
            {
                bInput = false;

                Debug.Log("!!!");
            }

          
        }
       
    }

    private void Update()
    {
        if (bInput)
        {
            iLabelLength = labelChat.text.Length;
            // e.g. a 5-character label gives a scale of 100 by 54.
            spriteBg.transform.localScale = new Vector3(iLabelLength * 20, 54, 1);

            // The two-argument Vector3 sets z to 0.
            spriteBg.transform.position = new Vector3(labelChat.transform.position.x, labelChat.transform.position.y);
        }
    }
}
