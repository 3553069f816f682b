#region 系统命名空间
using UnityEngine;
#endregion

/// <summary>
/// 游戏中数据
/// </summary>
public class NotificationConstants
{
    /// <summary>
    /// 游戏点事件
    /// </summary>
    public const string UPDATE_GOLD = "updateGold";
    /// <summary>
    /// 游戏币事件
    /// </summary>
    public const string UPDATE_MONEY = "updateMoney";
    /// <summary>
    /// 体力事件事件
    /// </summary>
    public const string UPDATE_POWER = "updatePower";
}
