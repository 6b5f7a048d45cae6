/*
 * Moves a tank shell in TrueSync fixed-point space along Direction from a fixed start point until
 * it has covered Rang, scaling it up then down and lifting a child sprite along a curve to suggest
 * an arc. On arrival it activates onEndGo at the landing point with this shell's damage, then
 * resets and deactivates itself, as it also does once its sprite leaves view.
 */
using TrueSync;
using UnityEngine;

public class TankBullet : Bullet
{
    [SerializeField]
    private TSTransform trans;
    private TSQuaternion _direction;
    public FP delay;
    private FP _firstDelay;
    private FP _rang;
    [SerializeField]
    private GameObject onEndGo;
    [SerializeField]
    private GameObject bulletAnim;
    [SerializeField]
    private AnimationCurve animationCurve;
    private TSVector firstPos;
    private FP halfDis;
    public bool right;
    private FP scaleTime = 1;

    public TSQuaternion Direction
    {
        get { return _direction; }
        set { _direction = value; }
    }

    public FP Rang
    {
        get { return _rang; }
        set { _rang = value; }
    }

    private bool isRight
    {
        get
        {
            // True when the grandparent is turned about y at all, for example by 180 degrees, so
            // the shell must sit two levels below it.
            if (transform.parent.parent.localRotation.eulerAngles.y != 0)
                return true;
            else
                return false;
        }
    }

    public override void OnEnable()
    {
        // delay is counted down in flight, so the first enable records its starting value and
        // every later enable restores it.
        if (_firstDelay == 0)
            _firstDelay = delay;
        else
            delay = _firstDelay;

        base.OnEnable();
        AddFire();

        // The turn adds 90 degrees to the sprite's current z angle instead of setting it outright.
        if (right && bulletAnim != null)
        {
            bulletAnim.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90f + bulletAnim.transform.localRotation.eulerAngles.z));
        }

        StartCoroutine(UpdateCorotine());
    }

    public override void Start()
    {
        base.Start();
        Endable = true;
        // Recorded once; Restart and DestroyBullet move the shell back here, so every reuse
        // departs from this point.
        firstPos = trans.position;
        StartCoroutine(changeAnimRotation());
    }

    System.Collections.IEnumerator changeAnimRotation()
    {
        // Facing is read 0.1 s after Start, and a right-facing shell gets the same 90 degree
        // sprite turn.
        yield return new UnityEngine.WaitForSeconds(0.1f);
        right = isRight;
        if (right && bulletAnim != null)
        {
            bulletAnim.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90f + bulletAnim.transform.localRotation.eulerAngles.z));
        }
    }

    System.Collections.IEnumerator UpdateCorotine()
    {
        // Runs once per rendered frame but always advances by fixedDeltaTime, so the step per
        // frame is fixed however long frames take.
        while (true)
        {
            delay -= UnityEngine.Time.fixedDeltaTime;
            if (delay<=0)
            {
                if (this.gameObject.activeSelf && bulletAnim != null)
                {
                    // progress is distance travelled over Rang: with Rang 10 and 5 covered it is
                    // 0.5, and a curve value of 1 there gives 5, clamped to 0..5 and doubled to a
                    // height of 10.
                    float progress = (float)FP.Abs(TSVector.Distance(trans.position, firstPos)/Rang);
                    float y = animationCurve.Evaluate(progress);
                    y *= (float)Rang/ 2f;
                    y = Mathf.Clamp(y, 0, 5f)* 2f;
                    if (right)
                    {
                        y = -1f * y;
                        // The right-facing tilt runs from 323 degrees at launch to 397 (that is,
                        // 37) at the end and the height is negated, mirroring the left case, which
                        // tilts from 37 down to -37.
                        bulletAnim.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 143f + progress * 74f + 180f));
                    }
                    else
                    {
                        bulletAnim.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 37f - progress * 74f));
                    }
                    bulletAnim.transform.localPosition = new Vector3(bulletAnim.transform.localPosition.x, y, bulletAnim.transform.localPosition.z);
                }

                trans.rotation = Direction;
                trans.position += trans.right * UnityEngine.Time.fixedDeltaTime * GameConstants.FixedFrameSpeed;

                // Scale grows by fixedDeltaTime per frame until half of Rang is covered, then
                // shrinks at the same rate; z scale stays 0.
                halfDis = Rang / 2;

                if (this.gameObject.activeSelf)
                {
                    if (TSVector.Distance(trans.position, firstPos) < halfDis)
                    {
                        scaleTime += UnityEngine.Time.fixedDeltaTime;
                        trans.scale = new TSVector(scaleTime, scaleTime, 0);
                    }
                    else
                    {
                        scaleTime -= UnityEngine.Time.fixedDeltaTime;
                        trans.scale = new TSVector(scaleTime, scaleTime, 0);
                    }
                }

                // The shell ends once it has covered Rang, less a 0.02 tolerance.
                if (TSVector.Distance(trans.position, firstPos) - Rang >= -0.02f)
                {
                    OnEnd();
                }

                // OnEnd deactivates the shell through Restart, so once it has landed this skips
                // the visibility check.
                if (this.gameObject.activeSelf)
                {
                    StartCoroutine(VisibleDelay());
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }

    System.Collections.IEnumerator VisibleDelay()
    {
        yield return new WaitForSeconds(0.5f);
        // isVisible is false when no camera renders the sprite; the shell is then counted as lost
        // and reset.
        if (!GetComponent<SpriteRenderer>().isVisible)
        {
            onLooseBullet();
            Restart();
        }
    }

    /// <summary>
    /// Deactivating the GameObject stops its coroutines, so the next OnEnable starts a fresh flight
    /// loop from firstPos.
    /// </summary>
    public override void Restart()
    {
        base.Restart();
        RemoveFire();
        scaleTime = 1f;
        trans.position=firstPos;
        trans.scale = TSVector.one;
        transform.localScale = Vector3.one;
        transform.position = Vector3.zero;
        overScreen();
        gameObject.SetActive(false);
    }

    public override void DestroyBullet()
    {
        base.DestroyBullet();
        RemoveFire();
        scaleTime = 1f;
        trans.position = firstPos;
        trans.scale = TSVector.one;
        transform.localScale = Vector3.one;
        transform.position = Vector3.zero;
        overScreen();
        gameObject.SetActive(false);
    }

    public override void OnEnd()
    {
        // ExplotionMode hands onEndGo FakeDamage instead of Damage; the same settings are applied
        // both before and after it is activated and moved.
        if (!ExplotionMode)
        {
            Bullet bullet = onEndGo.GetComponent<Bullet>();
            bullet.Set(PlayerType, Damage, ArmyName);
            bullet.SetSlots(Slots);
        }
        else
        {
            Bullet bullet = onEndGo.GetComponent<Bullet>();
            bullet.Set(PlayerType, FakeDamage, ArmyName);
            bullet.SetSlots(Slots);
        }

        ColliderManager.SetActiveColider(onEndGo, true);
        onEndGo.GetComponent<TSTransform>().position = trans.position;
        if (!ExplotionMode)
        {
            Bullet bullet = onEndGo.GetComponent<Bullet>();
            bullet.Set(PlayerType, Damage, ArmyName);
            bullet.SetSlots(Slots);
        }
        else
        {
            Bullet bullet = onEndGo.GetComponent<Bullet>();
            bullet.Set(PlayerType, FakeDamage, ArmyName);
            bullet.SetSlots(Slots);
        }
        Restart();
    }
}
