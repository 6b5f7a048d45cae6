// Stand-in for UnityStandardAssets.ImageEffects.BlurOptimized (Unity Standard Assets): the blur screen effect, switched by enabled only (nothing is drawn).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
    }
}
