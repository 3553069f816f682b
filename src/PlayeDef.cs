#region 系统命名空间
using UnityEngine;
#endregion

/// <summary>
/// 角色定义
/// </summary>
public class PlayeDef
{
    /// <summary>
    /// 挂载名称
    /// </summary>
    public const string BIPMOUNT = "Bip001";

    /// <summary>
    /// 失败动作名称
    /// </summary>
    public const string LOSACTION = "lose";

}
