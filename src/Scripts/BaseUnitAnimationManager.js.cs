using UnityEngine;

namespace melritec.unity
{
    public class BaseUnitAnimationManager : MonoBehaviour
    {
    }
}
