// Stand-in for UnityStandardAssets.ImageEffects.Grayscale (Unity Standard Assets): the grayscale screen effect, switched by enabled only (nothing is drawn).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Grayscale : MonoBehaviour
    {
    }
}
