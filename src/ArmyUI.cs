/*
 * Shows an army's rank sprite and health on labels, tints every child widget with the army's color
 * and, unless dontRotate is set, turns itself to face the viewer. Set gives the Army two
 * callbacks, setHealth and changeHealth, so the army pushes later health changes into the labels.
 * Start runs Set, then ChangeColor, then the rotation.
 */
using UnityEngine;

public class ArmyUI : MonoBehaviour {

    #region fields

    [SerializeField]
    private UISprite deegreeSprite;
    [SerializeField]
    private UILabel healthLabel;
    [SerializeField]
    private Army army;
    [SerializeField]
    private UILabel newHealthLabel;
    [SerializeField]
    private bool dontRotate;

    private int _lastHelath;
    #endregion
    #region UnityFunctions

    void Start()
    {
        Set();
        ChangeColor();
        if (dontRotate)
        {
            return;
        }
        float degree = 0;
        if (!MatchUIManager.Instance.isLeft)
        {
            degree =180f;
        }
        // The yaw adds the parent's and grandparent's local yaw, plus 180 when the match UI is not
        // on the left and another 180 when PlayerSide is not 0. For example, parents at 90 and 0,
        // the right side and PlayerSide 1 give 90+0+180+180 = 450, the same as 90.
        transform.localRotation = Quaternion.Euler(MainMenuUI.SettingManager.PlayerSide == 0 ? new Vector3(0, transform.parent.localRotation.eulerAngles.y+ transform.parent.parent.localRotation.eulerAngles.y+degree, 0) : new Vector3(0, transform.parent.localRotation.eulerAngles.y + transform.parent.parent.localRotation.eulerAngles.y + degree+180, 0));
    }

    public void ChangeColor()
    {
        // Passing true includes inactive children, so widgets that are shown later, such as
        // newHealthLabel, are tinted too.
        foreach (var widget in transform.GetComponentsInChildren<UIWidget>(true))
        {
            widget.color = army.color;
        }
    }

    #endregion

    #region privateFunctions


    private void Set()
    {
        deegreeSprite.spriteName = army.Degree.ToString();
        deegreeSprite.MakePixelPerfect();
        healthLabel.text = army.MaxHealth.ToString();
        army.setHealth = () =>healthLabel.text = army.Health.ToString();
        // The main label shows currentHealth and newHealthLabel shows the change. A gain shows the
        // difference. A loss with add false is stored in _lastHelath, and a loss with add true
        // shows both that stored loss and the new one. For example, 10 to 7 with add false stores
        // 3.
        army.changeHealth = (currentHealth, newHealth,add) =>
        {
            healthLabel.text = currentHealth.ToString();
            NGUITools.SetActive(newHealthLabel.gameObject, true);
            if (newHealth > currentHealth)
            {
                newHealthLabel.text = string.Format(Localization.Get("addHelath"), newHealth - currentHealth);
            }
            else
            {
                if (!add)
                {
                    _lastHelath = currentHealth - newHealth;
                    newHealthLabel.text = string.Format(Localization.Get("desHelath"), _lastHelath);
                }
                else
                {
                    newHealthLabel.text = string.Format(Localization.Get("desHelath2"), _lastHelath, currentHealth - newHealth);
                }
            }

        };
      
    }




    #endregion

}
