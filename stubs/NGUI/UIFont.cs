// Stand-in for NGUI 3.x's UIFont (written for this project): a font asset that may point at a replacement font, whose
// material it then answers with.
using UnityEngine;

public class UIFont : MonoBehaviour
{
    UIFont mReplacement;
    Material mMaterial;

    public UIFont replacement
    {
        get { return mReplacement; }
        set { mReplacement = value == this ? null : value; }
    }

    public Material material
    {
        get
        {
            UIFont f = this;
            for (int i = 0; i < 16 && f.mReplacement != null; i++) f = f.mReplacement;
            return f.mMaterial;
        }
        set { mMaterial = value; }
    }
}
