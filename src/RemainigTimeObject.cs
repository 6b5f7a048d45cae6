/*
 * Shows a timer bar that is hidden in offline matches; Set fills it with the time's share of
 * GameConstants.PlayerTime.
 */
using UnityEngine;


public class RemainigTimeObject : MonoBehaviour
{
    [SerializeField]private UIProgressBar progressBar;

    [SerializeField]
    private UILabel label;

    void Start()
    {
        if (!MatchManager.ONLINE)
            gameObject.SetActive(false);
    }

    public void Set(float time)
    {
        progressBar.value = time / GameConstants.PlayerTime;
        if(label!=null)
            label.text = string.Format(Localization.Get("remainingTime"),(int)time);
    }

   }
