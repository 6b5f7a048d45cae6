// Stand-in for NGUI's UIInput: a text field that holds the text typed into it.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public string value = "";
}
