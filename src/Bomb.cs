/*
 * Holds an explosion bullet and the turn number on which it fires, and saves or restores both
 * through BombData. Update checks the global turn each frame; on a match, it waits ten frames,
 * raises BombDestroy and enables the explosion collider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BombData
{
    public int explotionTurn;
    public BulletData bulletData;
}

public class Bomb : MonoBehaviour
{
    [SerializeField] public Bullet exploreGo;

    /// <summary>
    /// Compared for equality with MatchManager.CHANGE_TURN_NUMBER.
    /// </summary>
    private int _exporeTurn;

    public BombData GetData
    {
        get
        {
            return new BombData()
            {
                explotionTurn = _exporeTurn,
                bulletData = exploreGo.GetData
            };
        }
    }

    public void Set(BombData data, PlayerType playerType)
    {
        exploreGo.Set(playerType, data.bulletData.damage, data.bulletData.armyName);
        _exporeTurn = data.explotionTurn;
    }

    public int ExporeTurn { get { return _exporeTurn; } set { _exporeTurn = value; } }

    /// <summary>
    /// Starts as an empty action, so it can be invoked when nothing has subscribed.
    /// </summary>
    public static Action BombDestroy = () => { };

    /// <summary>
    /// Keeps Explore from starting a second coroutine while the turn number stays equal.
    /// </summary>
    private bool _exploding;

    public void Update()
    {
        Explore();
    }

    /// <summary>
    /// Starts the explosion once, on the turn whose number equals ExporeTurn.
    /// </summary>
    public void Explore()
    {
        if (MatchManager.CHANGE_TURN_NUMBER == _exporeTurn && !_exploding)
        {
            _exploding = true;
            StartCoroutine(ExplodionDelay());
        }
    }

    IEnumerator ExplodionDelay()
    {
        // Ten end-of-frame waits delay the explosion by ten frames.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        BombDestroy();
        ColliderManager.SetActiveColider(exploreGo.gameObject, true);
    }
}
