/*
 * Drives the song start screen. Awake wires the return and start buttons and collects the display
 * widgets. Other code fills these widgets through write-only properties and sets ID, reaching this
 * component through GetStartUI. Start asks the server for the song's ranking by that ID. The start
 * button sends a single-battle request, and its reply sets the player's music ID and switches to
 * the game scene.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class UIStart : MonoBehaviour
{
    Dictionary<string, GameObject> dValue = new Dictionary<string, GameObject>();

    const string START_RETURN = "START_RETURN";
    const string START_GAME = "START_GAME";
    const string START_ICON = "START_ICON";
    const string START_MAXSCORE = "START_MAXSCORE";
    const string START_MUSICNAME = "START_MUSICNAME";
    const string START_EVA = "START_EVA";
    const string START_BATTR = "START_BATTR";
    const string START_DIFF = "START_DIFF";
    const string START_NOLIST = "START_NOLIST";

    void Awake()
    {
        try
        {
            GameSupport.RegisterClickedEvent(START_RETURN, this.OnStartReturn);
            GameSupport.RegisterClickedEvent(START_GAME, this.OnStartGame);

            // A missing widget throws and is logged, which leaves later names out of dValue;
            // SetText and SetImage then skip them.
            string[] array = { START_ICON, START_MAXSCORE, START_MUSICNAME, START_EVA, START_BATTR, START_DIFF };

            foreach (string szName in array)
            {
                GameObject go = GameObject.Find(szName);
                if (!go)
                {
                    throw new NullReferenceException();
                }

                dValue.Add(szName, go);
            }

            this.Invalidate();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    void Start()
    {
        // ID is read here, so it must be assigned before Start runs, for example right after the
        // object is found through GetStartUI.
        GameSupport.GetHttpSession().MusicRank(PlayerManager.MainID, ID, this.OnMusicRankResult);
    }

    void OnMusicRankResult(string text)
    {
        SCNetMusicRank scMusicRank = HttpProtocl.ConvertObject<SCNetMusicRank>(text);
        if (scMusicRank.ret == 0)
        {

        }
    }

    public int ID
    {
        get;
        set;
    }

    public string Icon
    {
        set
        {
            SetImage(START_ICON, value);
        }
    }

    public int Score
    {
        set
        {
            SetText(START_MAXSCORE, value.ToString());
        }
    }

    public string Name
    {
        set
        {
            SetText(START_MUSICNAME, value);
        }
    }

    public int Batter
    {
        set
        {
            SetText(START_BATTR, value.ToString());
        }
    }

    public int Eva
    {
        set
        {
            string[] res = new string[] { "n", "6", "1", "2", "3", "4", "5" };
            // value indexes the seven sprite names, so only 0 to 6 are valid; anything else throws
            // IndexOutOfRangeException.
            SetImage(START_EVA, res[value]);
        }
    }

    public int Diff
    {
        set
        {
            string[] res = new string[] { "UI_MusicInfo03", "UI_MusicInfo05", "UI_MusicInfo04" };
            // Only 0 to 2 are valid indexes here; anything else throws.
            SetImage(START_DIFF, res[value]);
        }
    }

    void Invalidate()
    {

    }

    void OnStartReturn(GameObject goSend)
    {
        Menu.GetMenuSystem().Show("UIMUSIC", true);
    }

    void OnStartGame(GameObject goSend)
    {
        ResourceManager resManager = GameSupport.GetResourceManager();
        // A missing resource manager throws before any request is sent.
        if (!resManager)
        {
            throw new NullReferenceException();
        }

        Player player = GameSupport.GetPlayerManager().GetMain();
        if (player)
        {
            // The reply arrives in OnSingleBattle; nothing is sent if there is no main player.
            GameSupport.GetHttpSession().SingleBattle(player.ID, ID, this.OnSingleBattle);            
        }
    }

    void OnSingleBattle(string text)
    {
        SCNetSingleBattle scSingle = HttpProtocl.ConvertObject<SCNetSingleBattle>(text);
        if (scSingle.ret == 0)
        {
            Player player = GameSupport.GetPlayerManager().GetMain();
            if (player)
            {
                // The server's music ID replaces the player's before the scene change, so the game
                // scene uses the ID from the reply.
                player.MusicID = scSingle.musicid;

                GameSupport.GrabChangeScene((int)LEVELS.GAME);
            }

            // These flags are set on every successful reply, even when no main player was found
            // and no scene change happened.
            Game.SingleMode = true;
            Menu.OptType = Menu.OptUI.OptMusic;
        }
    }

    void SetImage(string szName, string spName)
    {
        // Unknown keys and objects without the component are ignored without error.
        if (dValue.ContainsKey(szName))
        {
            UISprite sp = dValue[szName].GetComponent<UISprite>();
            if (sp)
            {
                sp.spriteName = spName;
            }
        }
    }

    void SetText(string szName, string szText)
    {
        if (dValue.ContainsKey(szName))
        {
            UILabel lb = dValue[szName].GetComponent<UILabel>();
            if (lb)
            {
                lb.text = szText;
            }
        }
    }

    public static UIStart GetStartUI()
    {
        // Throws when no object named UISTART exists, and returns null if that object has no
        // UIStart.
        GameObject goUIStart = GameObject.Find("UISTART");
        if (!goUIStart)
        {
            throw new NullReferenceException();
        }

        return goUIStart.GetComponent<UIStart>();
    }
}
