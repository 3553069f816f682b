#region 系统命名空间
using UnityEngine;
#endregion

/// <summary>
/// Effects preloaded for the game scene (Loading queues only these). Each value is the id of a
/// row in the Effect config, and together they cover every EffectDef id (Game.cs), so every
/// effect the dance uses is loaded.
/// </summary>
public enum EFFNAME
{
    /// <summary>
    /// EffectDef.DefaultTouch: a numbered prompt tapped in order.
    /// </summary>
    DAODAN              = 1007,
    /// <summary>
    /// EffectDef.DefaultAperture: foot light of a player without VIP.
    /// </summary>
    DINGGUANG           = 3000,
    /// <summary>
    /// EffectDef.DefaultButton: burst at a tapped numbered prompt.
    /// </summary>
    GUANGQIU            = 1009,
    /// <summary>
    /// EffectDef.DefaultYes: burst at a tapped Yes or interval prompt.
    /// </summary>
    GUANGQIU2           = 1010,
    /// <summary>
    /// EffectDef.ResultPrefect.
    /// </summary>
    HUOSHANYAN1         = 1001,
    /// <summary>
    /// EffectDef.ResultGreat.
    /// </summary>
    HUOSHANYAN2         = 1002,
    /// <summary>
    /// EffectDef.ResultCool.
    /// </summary>
    KUAIXUE             = 1004,
    /// <summary>
    /// EffectDef.ResultMiss.
    /// </summary>
    KUAIXUE2            = 1006,
    /// <summary>
    /// EffectDef.DefaultVIP1: foot light of a VIP 1 player.
    /// </summary>
    QIBAOHUAHUAN        = 3001,
    /// <summary>
    /// EffectDef.DefaultVIP2: foot light of a VIP 2 player.
    /// </summary>
    QIBAOLIUGUANG       = 3012,
    /// <summary>
    /// EffectDef.DefaultFirework.
    /// </summary>
    QIJIEBANANZHA       = 2002,
    /// <summary>
    /// EffectDef.DefaultDuration: a held prompt that filled.
    /// </summary>
    SHIYAN              = 1011,
    /// <summary>
    /// EffectDef.Prefect: on the dancer after a finished numbered step.
    /// </summary>
    SPELLER             = 3009,
    /// <summary>
    /// EffectDef.DefaultLeft.
    /// </summary>
    XIUKONGRAOLIUQIU    = 3007,
    /// <summary>
    /// EffectDef.DefaultFootNan.
    /// </summary>
    ZHONGGUANG1         = 3002,
    /// <summary>
    /// EffectDef.DefaultFootNv.
    /// </summary>
    ZHONGGUANG2         = 3003,
    /// <summary>
    /// EffectDef.DefaultRight.
    /// </summary>
    ZIGUAN              = 3008,
}
