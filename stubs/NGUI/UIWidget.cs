// Stand-in for NGUI 3.x's UIWidget (written for this project): keeps depth, size, color and material; draws nothing.
using UnityEngine;

public class UIWidget : UIRect
{
    public int depth;
    public int width = 100;
    public int height = 100;
    public Color color = Color.white;
    Material mMaterial;

    public override float alpha
    {
        get { return color.a; }
        set { Color c = color; c.a = value; color = c; }
    }

    public virtual Material material
    {
        get { return mMaterial; }
        set { mMaterial = value; }
    }

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }
}
