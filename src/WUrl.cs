#region 系统命名空间
using System;
#endregion

/// <summary>
/// Addresses of the downloadable resources. Everything lives under one base,
/// "&lt;server&gt;/Bundles", where the server is the GAME_SERVER setting (the address HttpSession
/// talks to) or, when that is unset, the game server's own address. The results are full URLs and
/// the same name always gives the same URL, because ResourceManager keys its assets by them.
/// </summary>
public static class WUrl
{
    /// <summary>
    /// Server used when GAME_SERVER is not set.
    /// </summary>
    private const string DEFAULT_SERVER     = "https://203.0.113.10:8080";
    private const string BUNDLES            = "/Bundles";

    /// <summary>
    /// Read on every call, so a setting changed while running takes effect at the next request. A
    /// trailing '/' is dropped: "http://127.0.0.1:8080/" gives "http://127.0.0.1:8080/Bundles".
    /// </summary>
    private static string Base
    {
        get
        {
            string szServer = Environment.GetEnvironmentVariable("GAME_SERVER") ?? DEFAULT_SERVER;
            return szServer.TrimEnd('/') + BUNDLES;
        }
    }

    /// <summary>
    /// Config XML: "Name", "Equip", "Music", "Effect", or a song's MusicItem.Name for its dance
    /// chart.
    /// </summary>
    public static string GetConfigURL(string szName)
    {
        return Base + "/Config/" + szName + ".xml";
    }

    /// <summary>
    /// Outfit part, by EquipItem.Name.
    /// </summary>
    public static string GetEquipURL(string szName)
    {
        return Base + "/Equip/" + szName + ".bundle";
    }

    /// <summary>
    /// Animation: "NvStand", "NanStand", "lose" or a song's MusicItem.Action.
    /// </summary>
    public static string GetActionURL(string szName)
    {
        return Base + "/Action/" + szName + ".bundle";
    }

    /// <summary>
    /// Song audio, by MusicItem.Action.
    /// </summary>
    public static string GetMusicsURL(string szName)
    {
        return Base + "/Music/" + szName + ".bundle";
    }

    /// <summary>
    /// Dancer model, by sex: "0" female, "1" male.
    /// </summary>
    public static string GetSkeletonURL(string szName)
    {
        return Base + "/Skeleton/" + szName + ".bundle";
    }

    /// <summary>
    /// Effect, by EffectItem.Name.
    /// </summary>
    public static string GetEffectURL(string szName)
    {
        return Base + "/Effect/" + szName + ".bundle";
    }
}
