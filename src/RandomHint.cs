/*
 * Each time the object is enabled, shows one randomly picked localized hint.
 */
using UnityEngine;

public class RandomHint : MonoBehaviour
{
    [SerializeField]
    string[] hints;
    [SerializeField]
    UILabel label;
    void OnEnable()
    {
        label.text = Localization.Get(hints[Random.Range(0, hints.Length)]);
    }
}
