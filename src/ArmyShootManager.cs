/*
 * Turns a touch on one of the player's own armies into a selection. On each touch start, while
 * MatchManager.CAN_SHOOT is on, it raycasts from the pointer, stores the hit army in CurrntArmy
 * and acts on its drag type. A POINT army turns CAN_SHOOT off until other code sets it again.
 */
using System;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using EasyTouch = HedgehogTeam.EasyTouch.EasyTouch;


public class ArmyShootManager : MonoBehaviour
{
    [SerializeField] private Camera camera;
    [SerializeField] private GameObject _tutorialSounds;

    public static Army CurrntArmy;


    private void Start()
    {
        MatchManager.CAN_SHOOT = true;
        if (GameConstants.Market == MarketType.GOOGLE_PLAY)
        {
            NGUITools.SetActive(_tutorialSounds,false);
        }
    }

    /// <summary>
    /// Empty hook that other code can replace; it runs before CurrntArmy changes, so it still sees
    /// the previous army.
    /// </summary>
    public static Action ClickToArmy = () =>
    {
        
    };
    private void Update()
    {
        var gesture = EasyTouch.current;
        if (gesture.type == EasyTouch.EvtType.On_TouchStart)
        {
            if (MatchManager.CAN_SHOOT)
            {
                RaycastHit hit;
                // Rays are cast from Input.mousePosition, not from the gesture's own position.
                if (Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit))
                {
                    if (hit.collider.GetComponent<Army>())
                    {
                        if (hit.collider.GetComponent<Army>().PlayerType == PlayerType.Player)
                        {
                            ClickToArmy.Invoke();
                            var army = hit.collider.GetComponent<Army>();
                            CurrntArmy = army;

                            // DRAGABLE only shows its helper and leaves shooting on; OTHER is
                            // stored in CurrntArmy and nothing more.
                            switch (army.DragType)
                            {
                                
                                case DragType.DRAGABLE:
                                    army.ShowHelper();
                                    break;
                                case DragType.POINT:
                                    army.Select();
                                    MatchManager.CAN_SHOOT = false;
                                    break;
                                case DragType.OTHER:
                                    break;
                                    
                            }
                        }
                    }
                }
            }
        }
    }
}
