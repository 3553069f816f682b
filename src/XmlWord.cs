#region 系统命名空间
using UnityEngine;
#endregion

/// <summary>
/// Element and attribute names of the config XML files under Bundles/Config (Name, Equip, Music,
/// Effect and one dance chart a song) and of Resources/VipInfoVietnam. The root is selected from
/// the document, so XML_ROOT is both the root element's name and its XPath.
/// </summary>
public static class XmlWord
{
    #region Element
    public const string XML_ROOT        = "config";
    public const string XML_EQUIP       = "equip";
    public const string XML_MP3         = "mp3";
    public const string XML_EFFECT      = "effect";
    public const string XML_DANCE       = "dance";
    public const string XML_ITEM        = "item";
    /// <summary>
    /// An element in the Name config and an attribute everywhere else.
    /// </summary>
    public const string XML_NAME        = "name";
    #endregion

    #region Attribute
    public const string XML_ID          = "id";
    public const string XML_TYPE        = "type";
    public const string XML_DURATION    = "duration";
    public const string XML_VERSION     = "version";
    public const string XML_MOUNT       = "mount";
    public const string XML_ICON        = "icon";
    public const string XML_SUIT        = "suit";
    public const string XML_PRICE       = "price";
    public const string XML_SEX         = "sex";
    public const string XML_PRICETYPE   = "pricetype";
    public const string XML_DESC        = "desc";
    public const string XML_TEXT        = "text";
    public const string XML_ACTI        = "action";
    public const string XML_DIFF        = "diff";
    public const string XML_LEVEL       = "level";
    public const string XML_SCORE       = "score";
    public const string XML_TIME        = "time";
    public const string XML_HOLD        = "hold";
    public const string XML_STEP        = "step";
    #endregion
}
