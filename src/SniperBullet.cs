/*
 * Flies an arcing shot a set distance, Rang, along Target once Run is switched on, then spawns its
 * impact effects and resets itself. While running, UpdateCorotine moves the TSTransform in a
 * straight line and fakes the arc by lifting and tilting the bulletAnim child according to the
 * fraction of Rang covered. On arrival, OnEnd hands Slots, the player and damage to an explosion
 * object or to red or blue sub-bullet groups. Restart then runs Deactive, which places these at
 * the impact point, puts the shot back at its start and disables the object.
 */
using System.Collections;
using UnityEngine;

public class SniperBullet : Bullet
{
    TrueSync.TSVector firstPos;

    TrueSync.TSQuaternion firstRot;
    Quaternion firstRotTransform;

    [SerializeField] private TrueSync.TSTransform trans;
    [SerializeField] private GameObject exploreGo;
    [SerializeField] private GameObject _redBullets;
    [SerializeField] private GameObject _blueBullets;
    [SerializeField] private GameObject bulletAnim;
    [SerializeField] private AnimationCurve animationCurve;
    [SerializeField] private bool _forceRight = false;

    private TrueSync.TSQuaternion _target;
    private TrueSync.FP _rang;
    private TrueSync.FP halfDis;
    private float timeUp;
    
    [SerializeField] private bool _run;
    private int playSound = 0;
    public bool right;
    TrueSync.FP scaleTime = 1;
    private Vector3 lastPos = Vector3.zero;
    public TrueSync.FP Rang
    {
        get { return _rang; }
        set { _rang = value; }
    }
    public TrueSync.TSQuaternion Target
    {
        get { return _target; }
        set { _target = value; }
    }

    public bool Run
    {
        get { return _run; }
        set { _run = value; }
    }


    public override void OnEnable()
    {
        base.OnEnable();
        // In explosion mode, the explosion object is given this shot's owner and ArmyDamage up
        // front.
        if (ExplotionMode && exploreGo != null)
        {
            var b = exploreGo.GetComponent<Bullet>();
            b.SetSlots(Slots);
            b.Set(PlayerType, ArmyDamage, ArmyName);
        }
        playSound = 0;
        _run = false;
        // Adds 90 degrees to bulletAnim's current tilt for shots facing right.
        if (right && bulletAnim != null)
        {
            bulletAnim.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90 +bulletAnim.transform.localRotation.eulerAngles.z));
        }

        StartCoroutine(UpdateCorotine());
    }

    private IEnumerator UpdateCorotine()
    {
        while (true)
        {
            if (_run)
            {
                AddFire();
                // The sound plays only on the first running frame after an enable, since OnEnable
                // resets playSound.
                if (playSound == 0)
                {
                    playSound++;
                    GetComponent<AudioSource>().Play();
                }

                if (gameObject.activeSelf && bulletAnim != null)
                {
                    // progress is the fraction of Rang covered so far, 0 at launch and about 1 at the
                    // end; it divides by Rang, so Rang must not be zero.
                    float progress = (float) TrueSync.FP.Abs(TrueSync.TSVector.Distance(trans.position, firstPos) / Rang);
                    // Height comes from the curve scaled by half of Rang, capped at 5 and doubled.
                    // Rang 8 with a curve value of 1 gives 4, then 8; Rang 20 gives 10, capped at
                    // 5, then 10.
                    float height = animationCurve.Evaluate(progress);
                    height *= (float) Rang / 2f;
                    height = Mathf.Clamp(height, 0f, 5f) * 2f;
                    // Right-facing shots dip below instead of rising and tilt from 323 to 397
                    // degrees, that is -37 to 37. Left-facing shots tilt from 37 down to -37
                    // across the flight.
                    if (right)
                    {
                        height = -1 * height;
                        bulletAnim.transform.localRotation = Quaternion.Euler(new Vector3(0, 0,143 +progress*74+180));
                    }
                    else
                    {
                        bulletAnim.transform.localRotation = Quaternion.Euler(new Vector3(0, 0,37 -progress*74));
                    }
                    bulletAnim.transform.localPosition = new Vector3(bulletAnim.transform.localPosition.x, height,
                        bulletAnim.transform.localPosition.z);

                }

                trans.rotation =  Target;
                // Moves along the TSTransform's right axis by fixedDeltaTime times FixedFrameSpeed
                // each frame; no speed field scales this shot.
                trans.position += trans.right * Time.fixedDeltaTime * GameConstants.FixedFrameSpeed;
                // The shot ends once it has covered Rang, less a 0.02 tolerance.
                if (TrueSync.TSVector.Distance(trans.position, firstPos) - Rang >= -0.02f)
                {
                    OnEnd();
                }
                halfDis = Rang / 2;
            }

            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Captures the start state in both the TrueSync and Unity transforms; Deactive and
    /// DestroyBullet restore these values.
    /// </summary>
    public override void Start() {
        firstPos = trans.position;
		firstRot = trans.rotation;
		firstRotTransform = transform.rotation;
        StartCoroutine(changeAnimRotation());
    }

    /// <summary>
    /// After 0.1 seconds, reads the facing from isRight and turns bulletAnim by 90 degrees when it
    /// is right.
    /// </summary>
    IEnumerator changeAnimRotation() {
        yield return new WaitForSeconds(0.1f);
	    right = isRight;
	    if (right && bulletAnim!= null) {
		    bulletAnim.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 90f + bulletAnim.transform.localRotation.eulerAngles.z));
	    }
    }


    /// <summary>
    /// True when _forceRight is set or when the grandparent's local Y rotation is anything but 0.
    /// The object needs a parent and a grandparent.
    /// </summary>
    private bool isRight {
	    get {
		    if (!_forceRight)
		    {
			    if (transform.parent.parent.localRotation.eulerAngles.y != 0)
			    {
				    return true;
			    }
			    else
			    {
				    return false;
			    }
		    }
		    return true;
	    }
    }

    public override void Restart()
    {
        base.Restart();
        RemoveFire();
        // Deactive is started by name and waits for the end of the frame before spawning effects
        // and resetting.
        StartCoroutine("Deactive");
    }
	IEnumerator Deactive() {
        yield return new WaitForEndOfFrame();
        // The effects are placed at trans.position here, before the reset further down moves it
        // back to firstPos. Reordering would spawn them at the start point.
        if (exploreGo != null)
        {
            ColliderManager.SetActiveColider(exploreGo, true);
            exploreGo.GetComponent<TrueSync.TSTransform>().position = trans.position;
            var b = exploreGo.GetComponent<Bullet>();
            b.SetSlots(Slots);
            b.Set(PlayerType, ArmyDamage, ArmyName);
        }
        else if (_redBullets != null)
        {
            // The sub-bullet group follows the Color saved in PlayerPrefs. Red children go one
            // unit above the impact point; blue ones land on it with their OnCol turned off.
            if (ColorParse.Parse(PlayerPrefs.GetString("Color")) == GameConstants.RedColor)
            {
                ColliderManager.SetActiveColider(_redBullets.gameObject, true);
                _redBullets.GetComponent<TrueSync.TSTransform>().position = trans.position;
                for (int i = 0; i < _redBullets.transform.childCount; i++)
                {
                    var bullet = _redBullets.transform.GetChild(i).GetComponent<Bullet>();
                    bullet.SetSlots(Slots);
                    bullet.Set(PlayerType, ArmyDamage, ArmyName);
                    bullet.GetComponent<TrueSync.TSTransform>().position =
                    new TrueSync.TSVector(trans.position.x, trans.position.y + 1, trans.position.z);
                }
            }
            else
            {
                ColliderManager.SetActiveColider(_blueBullets.gameObject, true);
                _blueBullets.GetComponent<TrueSync.TSTransform>().position = trans.position;
                for (int i = 0; i < _blueBullets.transform.childCount; i++)
                {
                    var bullet = _blueBullets.transform.GetChild(i).GetComponent<Bullet>();
                    bullet.SetSlots(Slots);
                    bullet.Set(PlayerType, ArmyDamage, ArmyName);

                    bullet.GetComponent<TrueSync.TSTransform>().position = trans.position;
                    bullet.GetComponent<OnCol>().enabled = false;
                }
            }

        }
	    // Restores start position, rotation and scale, clears the flight flag and turns the object
	    // off, so it waits for the next enable and Run.
	    scaleTime = 1;
	    timeUp = 1;
        if (bulletAnim != null)
        {
            bulletAnim.transform.localPosition = Vector3.zero;
            bulletAnim.transform.localRotation = Quaternion.Euler(0, 0, 45);
        }
	    _run = false;
	    transform.localScale = Vector3.one;
	    transform.position = Vector3.zero;
	    transform.localRotation = firstRotTransform;
	    trans.position = firstPos;
	    trans.scale = TrueSync.TSVector.one;
	    trans.rotation = firstRot;
	    overScreen();
        RemoveFire();
        gameObject.SetActive(false);

    }

    /// <summary>
    /// Resets the shot at once without spawning any impact effects.
    /// </summary>
    public override void DestroyBullet() {
        base.DestroyBullet();
        scaleTime = 1;
        timeUp = 1;
        if (bulletAnim != null) {
            bulletAnim.transform.localPosition = Vector3.zero;
            bulletAnim.transform.localRotation = Quaternion.Euler(0, 0, 45);
        }
        _run = false;
        transform.localScale = Vector3.one;
        transform.position = Vector3.zero;
        transform.localRotation = firstRotTransform;
        trans.position = firstPos;
        trans.scale = TrueSync.TSVector.one;
        
        trans.rotation = firstRot;
        overScreen();
        RemoveFire();

        gameObject.SetActive(false);

    }

    public override void OnEnd() {

        // In explosion mode the explosion gets FakeDamage instead of Damage; Deactive and
        // ShowEndGoDelay later set ArmyDamage on it again.
        if (exploreGo != null) {
            exploreGo.GetComponent<TrueSync.TSTransform>().position = trans.position;
            if (!ExplotionMode) {
                var b = exploreGo.GetComponent<Bullet>();
                b.SetSlots(Slots);
                b.Set(PlayerType, Damage, ArmyName);
            }
            else {
                var b = exploreGo.GetComponent<Bullet>();
                b.SetSlots(Slots);
                b.Set(PlayerType, FakeDamage, ArmyName);
            }


            StartCoroutine(ShowEndGoDelay());
        }
        if (_redBullets != null) {
            if (ColorParse.Parse(PlayerPrefs.GetString("Color")) == GameConstants.RedColor) {
                for (int i = 0; i < _redBullets.transform.childCount; i++) {
                    var bullet = _redBullets.transform.GetChild(i).GetComponent<Bullet>();
                    bullet.SetSlots(Slots);
                    bullet.Set(PlayerType, ArmyDamage, ArmyName);
                }
            }
            else {
                for (int i = 0; i < _blueBullets.transform.childCount; i++) {
                    var bullet = _blueBullets.transform.GetChild(i).GetComponent<Bullet>();
                    bullet.SetSlots(Slots);
                    bullet.Set(PlayerType, ArmyDamage, ArmyName);
                }
            }

            StartCoroutine(ShowEndGoDelay());
        }

        Restart();
    }

    /// <summary>
    /// After 0.1 seconds, turns on the explosion's collider and sets its owner and ArmyDamage once
    /// more.
    /// </summary>
    IEnumerator ShowEndGoDelay() {
        yield return new WaitForSeconds(0.1f);
        if (exploreGo != null) {
            ColliderManager.SetActiveColider(exploreGo, true);
            var b = exploreGo.GetComponent<Bullet>();
            b.SetSlots(Slots);
            b.Set(PlayerType, ArmyDamage, ArmyName);
        }

    }
}
