#region 系统命名空间
using UnityEngine;
#endregion

/// <summary>
/// 游戏中事件，发送者，数据
/// </summary>
public class Notification {
	public Component sender;
	public string name;
	public object data;
	
    /// <summary>
    /// 构造传入参数无数据
    /// </summary>
    /// <param name="aSender"></param>
    /// <param name="aName"></param>
    public Notification(Component aSender, string aName) {
		this.sender = aSender;
		this.name = aName;
		// Events built this way carry no payload, so receivers must allow data to be null.
		this.data = null;
	}
	
    /// <summary>
    /// 构造传入参数有数据
    /// </summary>
    /// <param name="aSender"></param>
    /// <param name="aName"></param>
    /// <param name="aData"></param>
    public Notification(Component aSender, string aName, object aData) {	
		this.sender = aSender;
		this.name = aName;
		this.data = aData;
	}
}
