// Stand-in for NGUI 3.x's UIPanel (written for this project): a group of widgets with its own alpha; draws nothing.
using UnityEngine;

public class UIPanel : UIRect
{
    float mAlpha = 1f;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = System.Math.Max(0f, System.Math.Min(1f, value)); }
    }
}
