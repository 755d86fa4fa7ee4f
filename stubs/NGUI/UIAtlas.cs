// Stand-in for NGUI 3.x's UIAtlas (written for this project): a sprite atlas asset with a material.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    public Material spriteMaterial { get; set; }
}
