// Stand-in for NGUI 3.x's UIAtlas (written for this project): a sprite atlas asset with a material, or a reference to a
// replacement atlas that then holds the material.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    UIAtlas mReplacement;
    Material mMaterial;

    public Material spriteMaterial
    {
        get { return Target().mMaterial; }
        set { Target().mMaterial = value; }
    }

    UIAtlas Target()
    {
        UIAtlas a = this;
        for (int i = 0; i < 16 && a.mReplacement != null; i++) a = a.mReplacement;
        return a;
    }
}
