// Stand-in for UnityStandardAssets.ImageEffects.ColorCorrectionCurves (Unity Standard Assets): the colour-correction screen effect, switched by enabled only (nothing is drawn).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ColorCorrectionCurves : MonoBehaviour
    {
    }
}
