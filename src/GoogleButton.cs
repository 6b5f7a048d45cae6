/*
 * Shows the Google link state: a null or empty email marks it disconnected in red, and any email
 * marks it connected in green. It runs on Awake and can be called again after the email changes.
 */
using Server;
using UnityEngine;

public class GoogleButton : MonoBehaviour
{
    [SerializeField] private UILabel _label;
    [SerializeField] private UISprite _sprite;
    private void Awake()
    {
        Set();
    }

    public void Set()
    {
        if (string.IsNullOrEmpty(User.Instance.email))
        {
            _label.text = Localization.Get("googleDisconnect");
            _sprite.color = Color.red;
        }
        else
        {
            _label.text = Localization.Get("googleConnect");
            _sprite.color = Color.green;
        }
    }
}
