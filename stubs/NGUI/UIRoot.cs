// Stand-in for NGUI 3.x's UIRoot (written for this project): the top of a UI hierarchy; it scales nothing here.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}
