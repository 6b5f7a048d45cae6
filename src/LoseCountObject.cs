/*
 * Turns a single lose marker on with SetLose and off with Reset.
 */
using UnityEngine;

public class LoseCountObject : MonoBehaviour
{
    [SerializeField] private GameObject _loseGo;

    public void SetLose()
    {
        NGUITools.SetActive(_loseGo, true);
    }

    public void Reset()
    {
        NGUITools.SetActive(_loseGo, false);
    }
}
