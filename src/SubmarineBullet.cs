/*
 * Moves a shot from its start point along its facing after a short hold, then spawns its follow-up
 * objects where it stopped and resets on Restart. OnEnable places the TSTransform at firstPos and
 * starts UpdateCorotine. The first moving frame calls AddPouch once, and VisibleDelay calls
 * onLooseBullet and Restart once the shot has been off screen for a second.
 */
using System.Collections;
using UnityEngine;

public class SubmarineBullet : Bullet
{
    [SerializeField] private TrueSync.TSQuaternion _direction;
    [SerializeField] private int bulletSpeed = 1;
    public TrueSync.FP delay;

    [SerializeField] private TrueSync.TSTransform trans;
    [SerializeField] private GameObject exploreGo;
    [SerializeField] private GameObject _onEndGoActive;
    private bool _reset=false;
    [SerializeField] TrueSync.TSVector firstPos;
    private bool addPouch = false;
    public TrueSync.TSQuaternion Direction
    {
        get { return _direction; }
        set { _direction = value; }
    }

    public override void OnEnable()
    {
        base.OnEnable();

        delay = 0.1f;
        if (trans.Initialized)
        {
            trans.enabled = true;
            trans.rotation = Direction;
            trans.position = firstPos;
        }

        AddFire();

        StartCoroutine(UpdateCorotine());
    }

    public override void Start()
    {
        base.Start();
        if (trans.Initialized)
        {
            firstPos = trans.position;
            trans.firstPosition =firstPos;
        }
    }

    private IEnumerator UpdateCorotine()
    {
        while (true)
        {
            if (trans.Initialized)
            {
                // delay starts at 0.1 and drops by fixedDeltaTime per rendered frame; while it is
                // positive, the shot is held at firstPos.
                delay -= Time.fixedDeltaTime;
                if (delay <= 0)
                {
                    // addPouch limits AddPouch to one call per flight; Restart clears it.
                    if (!addPouch)
                    {
                        addPouch = true;
                        AddPouch();
                    }
                    trans.rotation =  Direction;
                    trans.position += trans.right * Time.fixedDeltaTime * bulletSpeed * GameConstants.FixedFrameSpeed;
                    // Each moving frame starts its own one-second visibility check.
                    StartCoroutine(VisibleDelay());
                }
                else
                {
                    trans.rotation = Direction;
                    trans.position = firstPos;
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }


    private IEnumerator VisibleDelay()
    {
        yield return new WaitForSeconds(1);
        if (!GetComponent<SpriteRenderer>().isVisible)
        {
            onLooseBullet();
            Restart();
        }
    }

    public override void Restart()
    {
        // Runs whatever the sprite's state. exploreGo gets the owner, ArmyDamage and Slots and is
        // placed at the current position before trans is reset to firstPos, so that order must
        // hold.
        base.Restart();
        addPouch = false;
        if (exploreGo != null)
        {
            exploreGo.GetComponent<Bullet>().Set(PlayerType, ArmyDamage,ArmyName);
            exploreGo.GetComponent<Bullet>().SetSlots(Slots);
            ColliderManager.SetActiveColider(exploreGo, true);
            exploreGo.GetComponent<TrueSync.TSTransform>().position = trans.position;
        }
        if (_onEndGoActive != null)
        {
            // _onEndGoActive is switched on through NGUITools and moved to the Unity transform's
            // position.
            NGUITools.SetActive(_onEndGoActive, true);
            _onEndGoActive.transform.position = transform.position;
        }
        trans.position = firstPos;
        trans.rotation = TrueSync.TSQuaternion.Euler(TrueSync.TSVector.zero);
        overScreen();
        ColliderManager.SetActiveColider(gameObject, false);
        trans.enabled = false;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.Euler(Vector3.zero);
    }
}
