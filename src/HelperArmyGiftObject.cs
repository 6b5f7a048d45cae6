/*
 * Every frame this object turns so its X axis points away from the pointer, since 180 degrees are
 * added to the angle toward it, and another object can copy that rotation. On any EasyTouch
 * touch-up it runs onRelease and then deactivates itself; the handler is added on enable and
 * removed on disable and on destroy.
 */
using HedgehogTeam.EasyTouch;
using UnityEngine;

public class HelperArmyGiftObject : MonoBehaviour
{
    private Vector2 mousePos;
    private Vector3 pointerWorldPos;
    [SerializeField] private GameObject rotateByHelper;
    public System.Action onRelease = () => { };

    private void OnEnable()
    {
        EasyTouch.On_TouchUp += TouchUp;
    }
    
    private void OnDisable()
    {
        EasyTouch.On_TouchUp -= TouchUp;
    }
    
    private void OnDestroy()
    {
        EasyTouch.On_TouchUp -= TouchUp;
    }

    void TouchUp(Gesture gesture)
    {
        onRelease();
        gameObject.SetActive(false);
    }

    void Update ()
    {
        mousePos = Input.mousePosition;
        // The depth is the object's z minus the camera's z, so the pointer maps onto the object's
        // own plane.
        pointerWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(mousePos.x,mousePos.y,transform.position.z - Camera.main.transform.position.z));
        
        transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(pointerWorldPos.y - transform.position.y, pointerWorldPos.x - transform.position.x)*Mathf.Rad2Deg + 180);

        if (rotateByHelper != null)
        {
            rotateByHelper.transform.rotation = transform.rotation;
        }
    }
}
