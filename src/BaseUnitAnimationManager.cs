using UnityEngine;

namespace melritec.unity
{
    /// <summary>
    /// Has no members, so adding it to an object gives no behaviour.
    /// </summary>
    public class BaseUnitAnimationManager : MonoBehaviour
    {
    }
}
