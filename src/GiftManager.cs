/*
 * Runs a timed round of the gift mini-game. Each enable or reset moves the air object back to its
 * start place, clears giftCount and allows touches. A 15-second coroutine restarts the round
 * unless the remaining-time object has been shown by then. While allowShoot is on, touching or
 * dragging over a collider tagged Player shows that object's helper.
 */
using System.Collections;
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using Gesture = HedgehogTeam.EasyTouch.Gesture;

public class GiftManager : MonoBehaviour
{
    #region [Serializable]

    [SerializeField] private GameObject airPlace;
    private static GiftManager _instance;
    [SerializeField] private GameObject air;
    [SerializeField] public GameObject RemainingTimeGo;
    [SerializeField] private Camera camera;

    public static GiftManager Instance
    {
        get
        {
            // The scene's GiftManager stores itself in its constructor; failing that, it is looked
            // up among the active objects.
            if (_instance == null)
                _instance = FindObjectOfType<GiftManager>();
            return _instance;
        }
    }

    private GiftManager()
    {
        _instance = this;
    }

    #endregion

    #region [Public Fields]

    /// <summary>
    /// Set back to true only by ResetGame.
    /// </summary>
    public bool allowShoot;

    public int giftCount;

    #endregion

    #region [Private Methods]

    private void OnEnable()
    {
        ResetGame();
    }

    private void OnDisable()
    {
        NGUITools.SetActive(air, false);
    }

    private void Update()
    {
        if (allowShoot)
        {
            Gesture gesture = EasyTouch.current;
            // Drags count as well as touch starts, so sweeping a finger across gifts shows each
            // helper in turn.
            if (gesture.type == EasyTouch.EvtType.On_Drag || gesture.type == EasyTouch.EvtType.On_TouchStart)
            {
                RaycastHit hit;
                if (Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit))
                {
                    // Any collider tagged Player is expected to carry an ArmyGiftObject.
                    if (hit.collider.tag == "Player")
                    {
                        hit.collider.gameObject.GetComponent<ArmyGiftObject>().ShowHelper();
                    }
                }
            }
        }
    }

    #endregion

    #region [Public Methods]

    public void ResetGame()
    {
        // Stopping the pending timer first keeps at most one 15-second countdown running.
        StopAllCoroutines();
        NGUITools.SetActive(air, false);
        StartCoroutine("Reset");
        NGUITools.SetActive(RemainingTimeGo, false);

        giftCount = 0;
        allowShoot = true;
        air.transform.position = airPlace.transform.position;
        NGUITools.SetActive(air, true);
    }

    #endregion

    #region [Private Methods]

    private IEnumerator Reset()
    {
        yield return new WaitForSeconds(15);
        // An active RemainingTimeGo ends the loop; otherwise ResetGame starts a fresh timer, so
        // rounds repeat every 15 s.
        if (!RemainingTimeGo.activeSelf)
        {
            NGUITools.SetActive(air, false);
            ResetGame();
        }
    }

    #endregion
}
