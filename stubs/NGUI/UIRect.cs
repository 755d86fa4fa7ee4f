// Stand-in for NGUI 3.x's UIRect (written for this project): the base of widgets and panels, with an alpha.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
}
