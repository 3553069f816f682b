/*
 * Marks a numbered prompt. On creation it snaps onto its parent mount, and setting Number shows
 * the number by naming the child sprite after it.
 */
using UnityEngine;

public class TouchStandard : MonoBehaviour
{
    void Awake()
    {
        // Reset Position
        transform.localPosition = Vector3.zero;
        // Reset Scale
        transform.localScale = Vector3.one;
    }

    public int Number
    {
        set
        {
            Transform trNumber = transform.Find(GameNameDef.NAME_NUMBER);
            if(trNumber)
            {
                UISprite spNumber = trNumber.gameObject.GetComponent<UISprite>();
                // The sprite name is the number's decimal text, so the atlas must contain sprites
                // named that way.
                if(spNumber) spNumber.spriteName = value.ToString();
            }
        }
    }

    public int ID { get; set; }
}
