/*
 * Moves a laser shot from its start point along its facing after a short hold, and bounces it off
 * enemy units it strikes. OnEnable resets the shot and starts UpdateCorotine, which advances the
 * TSTransform each frame unless _stop is set. The collision callback starts Reflection, which
 * mirrors Direction, adds a bend to the line renderer, pauses movement for 0.02 seconds and raises
 * damage by a quarter. VisibleDelay and Restart return the shot to firstPos once it has been off
 * screen for a second.
 */
using System.Collections;
using UnityEngine;

public class LaserBullet : Bullet
{
    [SerializeField] private TrueSync.TSQuaternion _direction;
    [SerializeField] private int bulletSpeed = 1;

    public TrueSync.FP delay;

    [SerializeField] private TrueSync.TSTransform trans;
    private bool _reset;
    [SerializeField] private LaserLineRederer _line;
    [SerializeField] private OnCol _onCol;
    [SerializeField] TrueSync.TSVector firstPos;

    [SerializeField] private AudioClip _colideSound;
    private bool _allowReflection;
    private GameObject _lastArmy;
    private bool _stop;

    private float damageF;
    public TrueSync.TSQuaternion Direction
    {
        get { return _direction; }
        set { _direction = value; }
    }

    public override void OnEnable()
    {
        base.OnEnable();
        _allowReflection = false;
        _lastArmy = null;

        // Only enemy armies trigger a bounce, and only while no bounce is running. A repeat hit on
        // the same object, or a hit on another object under the same parent as the last one,
        // clears the flag instead of bouncing. The hit object must have a parent.
        _onCol.hitAction = (obj, s) =>
        {
            if (obj.name != "Radar")
            {
                var army = obj.transform.parent.GetComponent<Army>();
                if (army && army.PlayerType != PlayerType && !_allowReflection)
                {
                    if (_lastArmy != obj)
                    {
                        if (_lastArmy != null)
                        {

                            if (_lastArmy.transform.parent != obj.transform.parent)
                            {
                                _lastArmy = obj;
                                _allowReflection = true;
                                StartCoroutine(Reflection());
                            }
                            else
                            {
                                _allowReflection = false;
                            }
                        }
                        else
                        {
                            _lastArmy = obj;
                            _allowReflection = true;
                            StartCoroutine(Reflection());
                        }
                    }
                    else
                    {
                        _allowReflection = false;
                    }
                }
            }
        };
        damageF = Damage;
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

    public override void Start() {
        base.Start();
        if (trans.Initialized) {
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
                // delay starts at 0.1 and drops by fixedDeltaTime once per rendered frame. Until
                // it runs out, the shot is held at firstPos facing Direction.
                delay -= Time.fixedDeltaTime;
                if (delay <= 0)
                {
                    // _stop is set during Reflection, so the shot stands still for its 0.02 second
                    // pause.
                    if (!_stop)
                    {
                        trans.rotation = Direction;
                        trans.position += trans.right * Time.fixedDeltaTime * bulletSpeed *
                                          GameConstants.FixedFrameSpeed;
                        // Each moving frame starts its own check, so a shot that is off screen a
                        // second later is lost and restarted.
                        StartCoroutine(VisibleDelay());
                    }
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

    public override void Restart() {
        // Does nothing while the sprite is still visible, so a shot on screen keeps flying.
        if (!GetComponent<SpriteRenderer>().isVisible) {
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

    private IEnumerator Reflection()
    {
        _stop = true;
        // Mirrors the heading across the vertical: a shot at 30 degrees turns to 150.
        Direction = TrueSync.TSQuaternion.Euler(0, 0, 180 - trans.rotation.eulerAngles.z);

        _line.AddLine();
        AudioSource audio = GetComponent<AudioSource>();
        audio.clip = _colideSound;
        audio.Stop();
        audio.Play();
        yield return new WaitForSeconds(0.02f);

        // damageF keeps the unrounded value so the increases compound: 100 becomes 125, then
        // 156.25, applied as 156.
        damageF *= 1.25f;
        ChangeDamage((int) damageF);

        _stop = false;
        _allowReflection = false;
    }
}
