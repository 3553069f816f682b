/// <summary>
/// A sliced sprite whose type getter returns Tiled; it runs in edit mode too.
/// </summary>
[UnityEngine.ExecuteInEditMode()]
public class UITiledSprite : UISlicedSprite
{
	public override UISprite.Type type { get { return UISprite.Type.Tiled; } }
}
