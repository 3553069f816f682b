/*
 * Builds a scrollable list of song rows for one difficulty and fills the rows with the player's
 * results from the server. Awake registers the button handlers, finds the list parent and builds
 * rows for the stored difficulty. Start zeroes every song's results, requests the player's results
 * over HTTP and disables the button for the current difficulty. When the reply arrives,
 * OnMusicInfoResult copies the results into the song data, and UpdateMusic rebuilds the rows so
 * the Evaluate values reach them. dChildReg maps song ID to row object and is shared by the build,
 * clear and lookup methods.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// Song list screen showing one difficulty at a time. InitMusic builds the rows for the stored
/// difficulty, and UpdateMusic builds them again for the chosen one and fills in the results.
/// </summary>
public class UIMusic : MonoBehaviour
{
    /// <summary>
    /// Scene object names for this screen. The three difficulty names also key dButton and are
    /// compared with the clicked object's name in SetEnabled.
    /// </summary>
    private const string MUSIC_RETURN = "MUSIC_RETURN";
    private const string MUSIC_EASY = "MUSIC_EASY";
    private const string MUSIC_NORMAL = "MUSIC_NORMAL";
    private const string MUSIC_HARD = "MUSIC_HARD";
    private const string MUSIC_LIST = "MUSICLIST";

    /// <summary>
    /// Difficulty codes, matched against MusicItem.Diff and stored in PlayerPrefsManager.MusicDiff.
    /// Start also uses them as indexes into its button-name array, so EASY, NORMAL and HARD must
    /// stay 0, 1 and 2 in that order.
    /// </summary>
    private const int EASY   = 0;
    private const int NORMAL = 1;
    private const int HARD   = 2;

    /// <summary>
    /// List object that gets one child row per song; it is found once in Awake.
    /// </summary>
    private GameObject                 goParent;
    /// <summary>
    /// Maps song ID to row object. InitMusic fills it in MusicList order and Clear empties it. Its
    /// enumeration order is counted as the row index when scrolling to the selected song.
    /// </summary>
    private Dictionary<int, GameObject> dChildReg = new Dictionary<int,GameObject>();
    /// <summary>
    /// Maps difficulty button name to button object; filled in Start and read by SetEnabled.
    /// </summary>
    private Dictionary<string, GameObject> dButton= new Dictionary<string,GameObject>();


    void Awake()
    {
        // Any failure during setup, including a missing list parent or row prefab, is logged
        // instead of propagating, and the component keeps whatever rows were built.
        try
        {
            GameSupport.RegisterClickedEvent(MUSIC_RETURN, OnMusicReturn);
            GameSupport.RegisterClickedEvent(MUSIC_EASY, OnMusicEasy);
            GameSupport.RegisterClickedEvent(MUSIC_NORMAL, OnMusicNormal);
            GameSupport.RegisterClickedEvent(MUSIC_HARD, OnMusicHard);
            goParent = GameObject.Find(MUSIC_LIST);

            // With no list parent, no rows can be added, so setup stops before InitMusic.
            if(!goParent) throw new NullReferenceException();

            InitMusic(PlayerPrefsManager.MusicDiff);
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    void Start()
    {
        // Results are zeroed before the request, so songs absent from the server reply end up with
        // zero results. If no MusicManager exists this throws, and the rest of Start, including
        // the request, does not run.
        ResetMusicInfo();

        // The reply arrives later through OnMusicInfoResult. Until then, the rows built in Awake
        // have not had Evaluate set.
        GameSupport.GetHttpSession().GetMusicInfo(PlayerManager.MainID, OnMusicInfoResult);

        string[] btn = { MUSIC_EASY, MUSIC_NORMAL, MUSIC_HARD };
        foreach(string sz in btn)
        {
            dButton.Add(sz, GameObject.Find(sz));
        }
        // MusicDiff indexes the array directly, so a stored value outside 0 to 2 throws here.
        SetEnabled(btn[PlayerPrefsManager.MusicDiff]);
    }

    void SetEnabled(string szName)
    {
        foreach(var kvp in dButton)
        {
            UIButton btn = kvp.Value.GetComponent<UIButton>();
            if (btn)
            {
                // Disables only the button whose name equals szName and enables every other one,
                // so the active difficulty cannot be pressed again. Objects without a UIButton are
                // skipped.
                btn.isEnabled = (szName == kvp.Key) ? false : true;
            }
        }
    }

    /// <summary>
    /// Adds a row for each song whose Diff equals nDiff, skipping the tutorial entry. It then
    /// scrolls to the selected song (PlayerPrefsManager.MusicID) and lays out the grid. No existing
    /// rows are removed, which is why UpdateMusic calls Clear first. A song ID already in dChildReg
    /// would make Add throw.
    /// </summary>
    void InitMusic(int nDiff)
    {
        int curMus = PlayerPrefsManager.MusicID;
        MusicManager mm = GameSupport.GetMusicManager();
        // Without a MusicManager no rows are added, but the panel is still reset and the
        // difficulty is still stored.
        if (mm)
        {
            GameObject prefMus = Resources.Load("UIMusicItem", typeof(GameObject)) as GameObject;
            // The prefab is loaded once per build and cloned for each matching song.
            if (!prefMus) throw new NullReferenceException();

            foreach (KeyValuePair<int, MusicItem> em in mm.MusicList)
            {
                if (em.Value.Diff == nDiff && em.Value.ID != MusicManager.TUTORIAL)
                {
                    GameObject objMus = NGUITools.AddChild(goParent, prefMus);
                    if (objMus)
                    {
                        UIMusicItem sm = objMus.AddComponent<UIMusicItem>();
                        if (!sm) throw new NullReferenceException();

                        // The selected song is tinted with yellow scaled by 0.8 on all four
                        // channels, alpha included; every other row is white.
                        sm.Colour = em.Key == curMus ?  Color.yellow * 0.8f : Color.white;
                        sm.ID = em.Key;
                        sm.Name = em.Value.Text;
                        sm.Icon = em.Value.Icon;
                        sm.Lev = em.Value.Lev;
                        dChildReg.Add(sm.ID, objMus);
                    }
                }
            }
            // Asks Unity to unload assets that nothing references any more.
            Resources.UnloadUnusedAssets();
        }

        UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(goParent);
        if (drag)
        {
            drag.ResetPosition();

            // Counts rows in dChildReg order until it reaches the selected song. For example, if
            // the song is the third row, k is 2 and the panel moves to y = 0.904. If the selected
            // song is not in this difficulty, the loop ends without moving and the list stays at
            // its reset position.
            short k = 0;
            foreach (KeyValuePair<int, GameObject> kvp in dChildReg)
            {
                if (kvp.Key == curMus)
                {
                    drag.MoveAbsolute(new Vector3(0, k * 0.452f, 0));
                    break;
                }
                k++;
            }
        }
        // Arranges the newly added rows into the grid's layout.
        UIGrid grid = goParent.GetComponent<UIGrid>();
        if (grid) grid.Reposition();

        // Stored so that Start and OnMusicInfoResult use the difficulty last shown.
        PlayerPrefsManager.MusicDiff = nDiff;
    }

    /// <summary>
    /// Builds the rows again for nDiff, which may have more or fewer songs than the old rows, then
    /// fills them by position: the n-th song matching nDiff goes into child n of goParent.
    /// </summary>
    void UpdateMusic(int nDiff)
    {
        MusicManager mm = GameSupport.GetMusicManager();
        if (mm)
        {
            // Clear followed by InitMusic rebuilds the rows for nDiff. The loop below then walks
            // MusicList with the same filter InitMusic used, so it meets the songs in the same
            // order the rows were created.
            Clear();
            InitMusic(nDiff);
            int childNum = 0;
            int curMus = PlayerPrefsManager.MusicID;

            foreach (KeyValuePair<int, MusicItem> em in mm.MusicList)
            {
                if (em.Value.Diff == nDiff && em.Value.ID != MusicManager.TUTORIAL)
                {
                    // Depends on goParent's children being exactly the rows just built, in the
                    // same order. For example, the third matching song writes to child index 2.
                    Transform child = goParent.transform.GetChild(childNum);
                    if (!child) throw new NullReferenceException();
                    UIMusicItem childItem = child.gameObject.GetComponent<UIMusicItem>();
                    // The colour rule matches InitMusic. Evaluate is written only here, from the
                    // Eva value that OnMusicInfoResult stored.
                    childItem.Colour = em.Key == curMus ? Color.yellow * 0.8f : Color.white;
                    childItem.ID = em.Value.ID;
                    childItem.Name = em.Value.Text;
                    childItem.Icon = em.Value.Icon;
                    childItem.Lev = em.Value.Lev;
                    childItem.Evaluate = em.Value.Eva;
                    childNum++;
                }
            }

            // The scroll, layout and stored difficulty steps are repeated after the rows' contents
            // have been rewritten.
            UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(goParent);
            if (drag)
            {
                drag.ResetPosition();

                short k = 0;
                foreach (KeyValuePair<int, GameObject> kvp in dChildReg)
                {
                    if (kvp.Key == curMus)
                    {
                        drag.MoveAbsolute(new Vector3(0, k * 0.452f, 0));
                        break;
                    }
                    k++;
                }
            }

            UIGrid grid = goParent.GetComponent<UIGrid>();
            if (grid) grid.Reposition();

            PlayerPrefsManager.MusicDiff = nDiff;
        }
    }

    /// <summary>
    /// Destroys every row tracked in dChildReg and empties the dictionary, so the next InitMusic
    /// can add the same IDs without a duplicate-key error.
    /// </summary>
    void Clear()
    {
        foreach (KeyValuePair<int, GameObject> kvp in dChildReg)
        {
            NGUITools.Destroy(kvp.Value);
        }
        dChildReg.Clear();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Sets Batter, Score and Eva to zero on every song in the MusicManager, tutorial included.
    /// Throws if no MusicManager exists.
    /// </summary>
    void ResetMusicInfo()
    {
        MusicManager mm = GameSupport.GetMusicManager();
        if (!mm) throw new NullReferenceException();
        foreach (KeyValuePair<int, MusicItem> em in mm.MusicList)
        {
            em.Value.Batter = 0;
            em.Value.Score = 0;
            em.Value.Eva = 0;
        }
    }

    void OnMusicInfoResult(string text)
    {
        // A ret of 0 is treated as success; any other value leaves the song data and rows
        // unchanged.
        SCNetGetMusicInfo o = HttpProtocl.ConvertObject<SCNetGetMusicInfo>(text);
        if (o.ret == 0)
        {
            MusicManager mm = GameSupport.GetMusicManager();
            if (!mm) throw new NullReferenceException();

            foreach (KeyValuePair<int, MusicItem> em in mm.MusicList)
            {
                // Each song is compared with every entry in the reply by musicid. If the reply
                // lists the same ID twice, the last entry wins.
                foreach (MusicInfo mi in o.list)
                {
                    if (em.Key == mi.musicid)
                    {
                        em.Value.Batter = mi.maxcombo;
                        em.Value.Score = mi.score;
                        em.Value.Eva = mi.estimate;
                    }
                }
            }

            // Rebuilds the stored difficulty so that the new results, including Evaluate, show in
            // the rows.
            UpdateMusic(PlayerPrefsManager.MusicDiff);
        }
    }

    void OnMusicReturn(GameObject goSend)
    {
        Menu.GetMenuSystem().Show("UIMENU", true);
    }

    void OnMusicEasy(GameObject goSend)
    {
        // The clicked object's name must equal one of the dButton keys for the right button to be
        // disabled. The list is then rebuilt for that difficulty.
        SetEnabled(goSend.name);
        UpdateMusic(EASY);
    }

    void OnMusicNormal(GameObject goSend)
    {
        SetEnabled(goSend.name);
        UpdateMusic(NORMAL);
    }

    void OnMusicHard(GameObject goSend)
    {
        SetEnabled(goSend.name);
        UpdateMusic(HARD);
    }

    public UIMusicItem GetMusicItem(int nID)
    {
        // Only rows of the difficulty currently built are in dChildReg. Any other ID throws, with
        // the ID as the message.
        if (!dChildReg.ContainsKey(nID)) throw new NullReferenceException(nID.ToString());
        return dChildReg[nID].GetComponent<UIMusicItem>();
    }

    public static UIMusic GetMusicUI()
    {
        // Finds the screen by the object name UIMUSIC and throws if the object is absent. If the
        // object exists but has no UIMusic component, GetComponent returns null.
        GameObject obj = GameObject.Find("UIMUSIC");
        if (!obj) throw new NullReferenceException();
        return obj.GetComponent<UIMusic>();
    }
}
