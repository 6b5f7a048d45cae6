/*
 * Appends log lines to one static label, so an enabled DebugLabel must exist first; each line
 * keeps at most 300 characters.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DebugLabel : MonoBehaviour
{
    private static UILabel label;

    void OnEnable()
    {
        label = GetComponent<UILabel>();
    }

    public static void  AddLabel(string log)
    {
        label.text += "\n" + log.Substring(0, Math.Min(300, log.Length));

    }
}
