// Stand-in for NGUI 3.x's UIBasicSprite (written for this project): the common base of UISprite and UITexture (fill and flip).
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
    public enum Flip { Nothing, Horizontally, Vertically, Both }

    public float fillAmount = 1f;
    public Flip flip = Flip.Nothing;
}
