/*
 * Empty MonoBehaviour that only marks a GameObject with this component type.
 */
using UnityEngine;

namespace melritec.unity.cosmo
{
    public class InvisibleObject : MonoBehaviour
    {
    }
}
