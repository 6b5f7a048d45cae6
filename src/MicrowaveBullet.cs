/*
 * Moves a shot from its start point along its facing after a short hold, raising its damage on
 * every moving frame. OnEnable resets position, damage and frame count and starts UpdateCorotine.
 * Once the shot has been off screen for a second, VisibleDelay calls onLooseBullet and Restart,
 * which puts the shot back at firstPos and disables it.
 */
using System.Collections;
using UnityEngine;

public class MicrowaveBullet : Bullet
{

    [SerializeField] private TrueSync.TSQuaternion _direction;
    [SerializeField] private int bulletSpeed = 1;
    [SerializeField] private TrueSync.TSTransform trans;
    [SerializeField] private float _damageEtta;

    public TrueSync.FP delay;
    private bool _reset=false;
    [SerializeField] TrueSync.TSVector firstPos;
    private float _damageF;
    public TrueSync.TSQuaternion Direction
    {
        get { return _direction; }
        set { _direction = value; }
    }
    private int _frame = 1;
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
        _frame = 1;
        _damageF = Damage;
        StartCoroutine(UpdateCorotine());
    }

    public override void Start()
    {
        base.Start();
        if (trans.Initialized)
        {
            // Records the spawn point once the TSTransform is ready; OnEnable and the hold phase
            // return the shot there.
            firstPos = trans.position;
            trans.firstPosition = firstPos;
        }
    }
    private IEnumerator UpdateCorotine()
    {
        while (true)
        {
            if (trans.Initialized)
            {
                // delay starts at 0.1 and drops by fixedDeltaTime per rendered frame; while it is
                // positive, the shot waits at firstPos.
                delay -= Time.fixedDeltaTime;
                if (delay <= 0)
                {
                    trans.rotation =  Direction;
                    trans.position += trans.right * Time.fixedDeltaTime * bulletSpeed * GameConstants.FixedFrameSpeed;
                    StartCoroutine(VisibleDelay());
                    // Growth compounds on the unrounded value and is rounded up: with Damage 10
                    // and _damageEtta 1.5 the frames apply 15, 23 and 34.
                    _damageF *= _damageEtta;
                    ChangeDamage(Mathf.CeilToInt(_damageF));
                    _frame++;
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
        // Only acts once the sprite is off screen; a visible shot is left running.
        if (!GetComponent<SpriteRenderer>().isVisible)
        {
            base.Restart();
            trans.position = firstPos;
            trans.rotation = TrueSync.TSQuaternion.Euler(TrueSync.TSVector.zero);
            overScreen();
            ColliderManager.SetActiveColider(gameObject, false);
            trans.enabled = false;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
    }
}
