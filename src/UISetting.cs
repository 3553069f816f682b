/*
 * Binds three settings checkboxes to stored preferences. Awake finds each checkbox and sets it
 * from PlayerPrefsManager, then Start registers handlers that write each change back. A stored
 * value of 0 means checked and any other value means unchecked. A checked box writes 0 and an
 * unchecked one writes 1. The return button hides this screen by its own object name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class UISetting : MonoBehaviour
{
    private const string TOOL_MUSICOPEN = "TOOL_MUSICOPEN";
    private const string TOOL_ADVANCED = "TOOL_ADVANCED";
    private const string TOOL_SOUNDOPEN = "TOOL_SOUNDOPEN";
    private const string TOOL_RETURN = "TOOL_RETURN";

    private Dictionary<string, UICheckbox>  dCheck = new Dictionary<string,UICheckbox>();

    void Awake()
    {
        GameSupport.RegisterClickedEvent(TOOL_RETURN, OnReturn);

        string[] check = { TOOL_MUSICOPEN, TOOL_ADVANCED, TOOL_SOUNDOPEN };
        foreach (string sz in check)
        {
            GameObject all = GameObject.Find(sz);
            // Each checkbox object is required. A missing one throws, and checkboxes after it in
            // the array are not added to dCheck.
            if (!all) throw new NullReferenceException();

            dCheck.Add(sz, all.GetComponent<UICheckbox>());
        }

        Invaldate();
    }

    void Start()
    {
        GameSupport.RegisterCheckBox(TOOL_MUSICOPEN, OnMusicOpen);
        GameSupport.RegisterCheckBox(TOOL_ADVANCED, OnAdvanced);
        GameSupport.RegisterCheckBox(TOOL_SOUNDOPEN, OnSoundOpen);
    }

    void Invaldate()
    {
        // For example, OpenMusic 0 checks the box and OpenMusic 1 clears it; the same rule holds
        // for the other two.
        bool musicCheck = (PlayerPrefsManager.OpenMusic == 0) ? true : false;
        SetCheck(TOOL_MUSICOPEN, musicCheck);

        bool advancedCheck = (PlayerPrefsManager.Advanced == 0) ? true : false;
        SetCheck(TOOL_ADVANCED, advancedCheck);

        bool soundCheck = (PlayerPrefsManager.OpenSound == 0) ? true : false;
        SetCheck(TOOL_SOUNDOPEN, soundCheck);
    }

    void SetCheck(string szName, bool bCheck)
    {
        // Names not in dCheck are ignored.
        if (dCheck.ContainsKey(szName))
        {
            dCheck[szName].isChecked = bCheck;
        }
    }

    void OnReturn(GameObject goSend)
    {
        Menu.GetMenuSystem().Hide(gameObject.name);
    }

    void OnMusicOpen(bool bState)
    {
        PlayerPrefsManager.OpenMusic = bState ? 0 : 1;
    }

    void OnAdvanced(bool bState)
    {
        PlayerPrefsManager.Advanced = bState ? 0 : 1;
    }

    void OnSoundOpen(bool bState)
    {
        PlayerPrefsManager.OpenSound = bState ? 0 : 1;
    }
}
