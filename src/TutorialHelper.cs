/*
 * On Start, sets the static ClickToArmy callback, replacing any earlier one. When it is called,
 * the first collider object is hidden and the second is shown.
 */
using UnityEngine;

public class TutorialHelper : MonoBehaviour {

    [SerializeField]
    private GameObject collides1;
    [SerializeField]
    private GameObject colliders2;

    public void Start()
    {
        ArmyShootManager.ClickToArmy = () => {
            collides1.SetActive(false);
            colliders2.SetActive(true);
        };
    }
}
