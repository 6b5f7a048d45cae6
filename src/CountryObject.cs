/*
 * On click, asks the server to change the user's country to this object's name. Success stores the
 * name and refreshes the settings, and both results close the loading box.
 */
using UnityEngine;
using Server;

public class CountryObject : MonoBehaviour {

    public void OnClick()
    {
        DialogBox.Instance.ShowLoading();
        ServerManager.Instance.ChangeCountry(gameObject.name, () => {
            DialogBox.Instance.CloseLoading();
            User.Instance.country = gameObject.name;
            MainMenuUI.SettingManager.Instance.RefreshCountry();
        },()=> 
        { DialogBox.Instance.CloseLoading(); });
    }

}
