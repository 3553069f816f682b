// Stand-in for NGUI 2.x UISlicedSprite: the legacy nine-sliced sprite class (UITiledSprite in src derives from it).
using UnityEngine;

public class UISlicedSprite : UISprite
{
	public override UISprite.Type type { get { return UISprite.Type.Sliced; } }
}
