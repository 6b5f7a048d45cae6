/*
 * Shows the match-intro panel with one data set per side. When the panel is dismissed, it turns
 * off the grayscale and blur effects and then hides itself.
 */
using UnityEngine;
using TrueSync;
using UnityStandardAssets.ImageEffects;

public class FirstGameManager : MonoBehaviour
{
    [SerializeField] private FirstGameObject _leftObject;
    [SerializeField] private FirstGameObject _rightObject;
    
    [SerializeField] private Grayscale grayScale;

    public void SetObjects(UserTinyData leftData,UserTinyData rightData)
    {
        _leftObject.Set(leftData);
        _rightObject.Set(rightData);
    }

    public void Deactive()
    {
        grayScale.enabled = false;
        
        // The blur is fetched from the same object as the Grayscale component, so both must sit on
        // that object.
        grayScale.GetComponent<BlurOptimized>().enabled = false;
        
        
        NGUITools.SetActive(gameObject,false);
    }
    
    
    
}
