#region 系统命名空间
using System.Collections.Generic;
#endregion

/// <summary>
/// Texts shown to the player, by id: 1001-1004 and 10001-10064 for the screens, and the small
/// numbers for the server's ret codes (HttpSession shows the text of any non-zero ret that has
/// one). Only English is kept. The table is plain data, so it can be read before any scene object
/// exists, for example from a static field initializer.
/// </summary>
public static class Internationalization
{
    /// <summary>
    /// Entries with "{0}" and "{1}" are passed through string.Format by their callers.
    /// </summary>
    private static readonly Dictionary<int, string> dText = new Dictionary<int, string>()
    {
        #region Server ret codes
        { 1,     "Wrong user name or password." },
        { 2,     "That name is taken." },
        { 3,     "Not enough money." },
        { 4,     "Not enough gold." },
        { 5,     "No horn left." },
        { 6,     "Wrong room password." },
        { 7,     "The room is full." },
        { 8,     "Player not found." },
        { 9,     "Not enough power." },
        { 10,    "You are already friends." },
        { 19,    "No opponent found." },
        { 46,    "Please log in again." },
        #endregion

        #region Tutorial
        // Menu help: the tutorial starts only on yes.
        { 1001,  "Play the dance tutorial?" },
        // End of the tutorial: yes plays it again, no leaves.
        { 1002,  "Tutorial finished. Play it again?" },
        // Guide line for the first 12 seconds, then the second one.
        { 1003,  "Tap the numbers in order, then tap Yes as its ring closes." },
        { 1004,  "Hold a long note until it fills. Tap a ring as it closes." },
        #endregion

        #region Account
        { 10001, "Please enter your user name." },
        { 10002, "Please enter your password." },
        { 10003, "Please choose a user name." },
        { 10004, "Please choose a password." },
        { 10005, "The two passwords do not match." },
        { 10006, "Your account is ready." },
        #endregion

        #region Shop packs (buyproperty ids 1020-1024 and 1001-1003)
        { 10007, "Buy 10 gold for 1000 money?" },
        { 10008, "Buy 50 gold for 4500 money?" },
        { 10009, "Buy 100 gold for 8000 money?" },
        { 10010, "Buy 500 gold for 35000 money?" },
        { 10011, "Buy 1000 gold for 60000 money?" },
        { 10012, "Buy 1 power for 5 gold?" },
        { 10013, "Buy 3 power for 12 gold?" },
        { 10014, "Buy 6 power for 20 gold?" },
        #endregion

        #region Difficulty
        { 10015, "Easy" },
        { 10016, "Normal" },
        { 10017, "Hard" },
        #endregion

        #region Friends
        { 10018, "Friend request sent." },
        // Shown above the friend count ("Friends\n12/50").
        { 10019, "Friends" },
        { 10020, "Requests" },
        { 10021, "Shake" },
        { 10022, "Nearby" },
        { 10023, "Shake your phone to find other dancers." },
        { 10024, "Searching..." },
        { 10025, "No one found." },
        #endregion

        #region Ranking (money, gold, battle)
        { 10026, "Money ranking" },
        { 10027, "Gold ranking" },
        { 10028, "Battle ranking" },
        #endregion

        { 10029, "Delete this friend?" },
        { 10030, "Power sent." },
        { 10031, "Level up!" },

        #region VIP
        // {0} days, {1} price in gold.
        { 10035, "VIP: {0} days for {1} gold." },
        { 10036, "Gold VIP: {0} days for {1} gold." },
        // {0} days left of VIP, {1} price in gold.
        { 10037, "Upgrade your {0} days left to Gold VIP for {1} gold." },
        #endregion

        #region Chat channels (matched by text)
        { 10040, "Room" },
        { 10041, "Hall" },
        { 10042, "World" },
        #endregion

        #region Battle search
        { 10043, "Shake your phone to find an opponent." },
        { 10044, "Looking for an opponent..." },
        { 10045, "Opponent found!" },
        { 10046, "No opponent found." },
        #endregion

        #region Room button
        { 10047, "Ready" },
        { 10048, "Start" },
        { 10049, "Cancel" },
        #endregion

        #region Level titles, three levels each (1-3 ... 28-30)
        { 10050, "Newcomer" },
        { 10051, "Beginner" },
        { 10052, "Learner" },
        { 10053, "Dancer" },
        { 10054, "Good Dancer" },
        { 10055, "Fine Dancer" },
        { 10056, "Star" },
        { 10057, "Super Star" },
        { 10058, "Dance King" },
        { 10059, "Dance Legend" },
        #endregion

        #region Items
        // The item's description follows.
        { 10060, "Buy this item? " },
        // Time left on an owned item: none, or {0} days.
        { 10061, "Never expires" },
        { 10062, "{0} days left" },
        // The server sent another outfit than the one worn.
        { 10063, "Your outfit has changed. Wear the new one?" },
        // {0} is the VIP discount in percent.
        { 10064, "VIP discount: {0}% off" },
        #endregion
    };

    /// <summary>
    /// The text of nID, or "" when there is none (callers test Length).
    /// </summary>
    public static string QueryLocalText(int nID)
    {
        string szText;
        if (dText.TryGetValue(nID, out szText))
            return szText;
        return string.Empty;
    }
}
