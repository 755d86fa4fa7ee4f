// Stand-in for NGUI 3.x's UILabel (written for this project): keeps its text, color and effect settings; draws nothing.
// Its material is the one set on it, else its font's.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline }

    public string text = "";
    public UIFont bitmapFont;
    public Effect effectStyle = Effect.None;
    public Vector2 effectDistance = new Vector2(1f, 1f);
    public Color effectColor = Color.black;

    public override Material material
    {
        get
        {
            Material m = base.material;
            if (m == null && bitmapFont != null) m = bitmapFont.material;
            return m;
        }
        set { base.material = value; }
    }
}
