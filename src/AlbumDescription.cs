/*
 * Passes a click on this object to the GumObject on its parent, through ClickOnAchievement.
 */
using UnityEngine;

public class AlbumDescription : MonoBehaviour {
    private void OnClick() {
        transform.parent.GetComponent<GumObject>().ClickOnAchievement();
    }
}
