/*
 * Drives an aiming helper. In each FixedUpdate a ballista helper turns away from the pointer, and
 * when it has a range sprite it scales that sprite and the Tube radius by pointer distance. On
 * touch release it stores its signed Z angle in rotationZ, calls the static Release, fires
 * onRelease or onReleaseByRange, then deactivates. Other helpers with activeLinkObject deactivate
 * and call Release once per enable. fakeMode turns off input handling.
 */
using UnityEngine;
using TrueSync;
using System;

public class Helper : MonoBehaviour
{

    #region fields
    Vector2 mousePos;
    Vector3 pointerWorldPos;
    public GameObject helperDegree;
    [SerializeField]
    private GameObject rotateByHelper;
    [SerializeField]
    private GameObject rangGo;
    [SerializeField]
    private Tube tube;
    [SerializeField]
    private bool _cowboyMode;
    [SerializeField]
    private bool _cowBoyUp;
    [SerializeField]
    private FP rangeSpriteOffset;
    [SerializeField]
    private HelperType _helperType;
    [SerializeField]
    private GameObject activeLinkObject;
    [SerializeField]
    private bool _tutorialMode;
    public bool fakeMode;

    #endregion

    #region properties

    /// <summary>
    /// Applies only to the helpers collected at the last non-fake OnEnable. m_Helpers is null
    /// before that.
    /// </summary>
    public static void SetRotation(float customRotation)
    {
        foreach (var helper in m_Helpers)
        {
            helper.transform.rotation = Quaternion.Euler(0, 0, customRotation);
        }
    }
    public GameObject RotateByHelper
    {
        get
        {
            return rotateByHelper;
        }
    }

    public Tube Tube
    {
        get
        {
            return tube;
        }

    }

    public static float rotationZ;

    public HelperType HelperType
    {
        get
        {
            return _helperType;
        }

        set
        {
            _helperType = value;
        }
    }

    private static Helper[] m_Helpers;
    #endregion

    #region unityFunctions
    private void OnEnable()
    {
        if (fakeMode)
        {
            return;
        }
        // FindObjectsOfType returns only active objects, so a helper enabled later is missing
        // until some helper enables again.
        m_Helpers = FindObjectsOfType<Helper>();
        releaseCount = 0;
        // The handler is added on enable and removed on disable or destroy, so only active helpers
        // react to touches.
        HedgehogTeam.EasyTouch.EasyTouch.On_TouchUp+= TouchUp;
        _cancelTimer = 0;
    }

    private void OnDisable()
    {
        if (fakeMode)
        {
            return;
        }
        HedgehogTeam.EasyTouch.EasyTouch.On_TouchUp -= TouchUp;
    }

    private void OnDestroy()
    {
        if (fakeMode)
        {
            return;
        }
        HedgehogTeam.EasyTouch.EasyTouch.On_TouchUp -= TouchUp;
    }

    private void TouchUp(HedgehogTeam.EasyTouch.Gesture gesture)
    {
        if (fakeMode)
        {
            return;
        }

        // Angles above 270 become negative: 300 becomes -60, while 200 stays 200.
        if (transform.rotation.eulerAngles.z > 270)
        {
            rotationZ =transform.rotation.eulerAngles.z - 360;
        }
        else
        {
            rotationZ = transform.rotation.eulerAngles.z;
        }
        Release();
       if(rangGo == null)
        {
            if (helperDegree == null)
            {
                onRelease(transform.rotation.ToTSQuaternion());
            }
            else
            {
                onRelease(helperDegree.transform.rotation.ToTSQuaternion());
            }
        }
       else
        {
            if (helperDegree == null)
            {
                // Range is the offset times the range sprite's world X scale; for example, offset
                // 0.5 and scale 4 give 2. Tutorial mode fixes it at 1.5.
                FP realRange = rangeSpriteOffset * (FP)rangGo.transform.lossyScale.x;
                if (_tutorialMode)
                {
                    realRange = (FP)1.5f;
                }
                onReleaseByRange(transform.rotation.ToTSQuaternion(), realRange);
            }
            else
            {
                FP realRange = rangeSpriteOffset * (FP)rangGo.transform.lossyScale.x;
                if (_tutorialMode)
                {
                    realRange = (FP)1.5f;
                }
                onReleaseByRange(helperDegree.transform.rotation.ToTSQuaternion(), realRange);
            }
            
        }
        
        // Disabling runs OnDisable, which unsubscribes, so one touch release fires the callbacks
        // once.
        gameObject.SetActive(false);
    }
    #endregion

    /// <summary>
    /// These start as empty lambdas, so they can be invoked without a null check.
    /// </summary>
    public Action<TSQuaternion> onRelease = (TSQuaternion q) => { };
    public Action<TSQuaternion,FP> onReleaseByRange = (TSQuaternion q, FP f) => { };
    public static Action Release = () => { };

    int releaseCount;
    float _cancelTimer;

    private void FixedUpdate()
    {
        if(rotateByHelper!=null && gameObject.activeSelf)
        {
            // Copies the rotation even in fakeMode, since this runs before the fakeMode return.
            rotateByHelper.transform.rotation = transform.rotation;
        }
        if (fakeMode)
        {
            return;
        }
        if (_helperType == HelperType.BALLISTA)
        {
            if (!_cowboyMode)
            {
                mousePos = Input.mousePosition;
                // The depth is the helper's Z distance from the camera, so the pointer maps onto
                // the helper's plane.
                pointerWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, transform.position.z - Camera.main.transform.position.z));
                // Adding 180 points the helper away from the pointer: a pointer straight to the
                // right gives 0+180 = 180 degrees.
                transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(pointerWorldPos.y - transform.position.y, pointerWorldPos.x - transform.position.x) * Mathf.Rad2Deg + 180);
                if (rangGo != null)
                {
                    // Scale and radius grow with pointer distance times Screen.width / 30.
                    // Distance 1 at width 1200 gives scale 40 and radius 36, and tutorial mode
                    // caps the radius at 8.5.
                    rangGo.transform.localScale = new Vector3(Vector3.Distance(pointerWorldPos, transform.position) * Screen.width / 30f, Vector3.Distance(pointerWorldPos, transform.position) * Screen.width / 30f, 0);
                    tube.radius = Vector3.Distance(pointerWorldPos, transform.position) * .9f * Screen.width / 30f;
                    if (_tutorialMode)
                    {
                        tube.radius = Mathf.Min(8.5f, tube.radius);
                    }
                }

            }
            else
            {
                if (_cowBoyUp)
                {
                    mousePos = Input.mousePosition;
                    pointerWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, transform.position.z - Camera.main.transform.position.z));
                    float distance = Vector3.Distance(pointerWorldPos, transform.position);
                    // The tilt is squared distance times 100, clamped to the range 5 to 90.
                    // Distance 0.1 gives 1, which is raised to 5, and distance 0.5 gives 25.
                    float plus = Mathf.Clamp(distance * distance * 100, 5, 90);
                    // With _cowBoyUp the tilt is added to the angle; otherwise it is subtracted.
                    float rotation = Mathf.Atan2(pointerWorldPos.y - transform.position.y, pointerWorldPos.x - transform.position.x) * Mathf.Rad2Deg + 180 + plus;
                    transform.rotation = Quaternion.Euler(0f, 0f, rotation);
                }
                else
                {
                    mousePos = Input.mousePosition;
                    pointerWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, transform.position.z - Camera.main.transform.position.z));
                    float distance = Vector3.Distance(pointerWorldPos, transform.position);
                    float plus = Mathf.Clamp(distance * distance * 100, 5, 90);

                    transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(pointerWorldPos.y - transform.position.y, pointerWorldPos.x - transform.position.x) * Mathf.Rad2Deg + 180 - plus);
                }


            }




        }
        else
        {
            if (activeLinkObject != null)
            {
                // releaseCount allows this release only once per enable, and OnEnable resets it to
                // 0.
                if (releaseCount == 0)
                {
                    releaseCount++;
                    gameObject.SetActive(false);
                    Release();
                }
            }
        }
    }
}
