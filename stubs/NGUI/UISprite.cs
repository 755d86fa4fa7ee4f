// Stand-in for NGUI 3.x's UISprite (written for this project): a sprite name from an atlas; its material is the atlas's.
using UnityEngine;

public class UISprite : UIBasicSprite
{
    public string spriteName = "";
    public UIAtlas atlas;

    public override Material material
    {
        get { return atlas != null ? atlas.spriteMaterial : null; }
    }
}
