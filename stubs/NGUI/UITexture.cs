// Stand-in for NGUI 3.x's UITexture (written for this project): keeps its texture and material; draws nothing.
using UnityEngine;

public class UITexture : UIBasicSprite
{
    Texture mTexture;

    public Texture mainTexture
    {
        get
        {
            if (mTexture != null) return mTexture;
            Material m = material;
            return m != null ? m.mainTexture : null;
        }
        set { mTexture = value; }
    }
}
