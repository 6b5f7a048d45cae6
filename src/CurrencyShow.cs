/*
 * On start, installs the page-change hook so the currency display shows only when the new page's
 * name matches the name of one of the listed objects.
 */
using MainMenuUI;
using UnityEngine;

public class CurrencyShow : MonoBehaviour
{
    [SerializeField] private GameObject[] gameObjects;
    [SerializeField] private GameObject showGo;
    
    // Start is called before the first frame update
    private void Start()
    {
        MainManager.CHANGE_PAGE = (n) =>
        {
            NGUITools.SetActive(showGo, check(n));
        };
    }

    /// <summary>
    /// Compares names exactly and is case-sensitive; an empty list gives false.
    /// </summary>
    private bool check(string n)
    {
        for (int i = 0; i < gameObjects.Length; i++)
        {
            if (gameObjects[i].name == n)
            {
                return true;
            }
        }

        return false;
    }
    
    
    
    
}
