/*
 * Moves this object sideways every frame and, after a delay, keeps dropping bursts of gifts.
 * Update moves the object along world x by speed units per second. Once the 4-second spawnDelay
 * set in OnEnable runs out, repeatTimer starts a new burst through AddGift each second. Each burst
 * comes from the GiftDelay coroutine and spawns three gifts, 0.5 s apart. A burst lasts 1.5 s, so
 * a new one starts before the previous one ends and the two overlap.
 */
using System.Collections;
using UnityEngine;

public class AirObject : MonoBehaviour {
    [SerializeField]
    private GameObject giftPlace;

    [SerializeField]
    private GameObject gift;

    [SerializeField]
    private float health;

    [SerializeField]
    private bool _dead;

    public bool Dead {
        get { return _dead; }
        set { _dead = value; }
    }

    [SerializeField]
    private GameObject destroyAir;

    [SerializeField]
    private GameObject air;

    [SerializeField]
    private float speed;

    private int giftCount;
    private float remainingTime;
    private int firstUse;

    /// <summary>
    /// Re-enabling the object resets both timers, so the 4-second wait before the first burst
    /// starts again.
    /// </summary>
    private void OnEnable() {
        StartCoroutine(Deactive());
        spawnDelay = 4f;
        repeatTimer = 1f;
    }

    public void Start() {
        
    }
    private float repeatTimer;
    private float spawnDelay;

    void Update() {
        transform.position += new Vector3(speed * Time.deltaTime, 0, 0);
        spawnDelay -= Time.deltaTime;
        if (spawnDelay <= 0) {
            repeatTimer -= Time.deltaTime;
            if (repeatTimer <= 0) {
                repeatTimer = 1f;
                AddGift();
            }
        }
    }

    private void AddGift() {
        StartCoroutine(GiftDelay());
    }

    private IEnumerator GiftDelay() {
        for (int i = 0; i < 3; i++) {
            yield return new WaitForSeconds(.5f);
            // Each gift is created under giftPlace so it starts at that spot. It is then moved
            // under this object's parent so it does not keep moving with the plane. Random.Range
            // with integer arguments excludes the upper bound, so the value falls in 20..99.
            GiftObject giftObject = NGUITools.AddChild(giftPlace, gift).GetComponent<GiftObject>();
            giftObject.transform.SetParent(transform.parent);
            giftObject.Set(Random.Range(20, 100));
        }
    }

    private IEnumerator Deactive() {
        yield return new WaitForSeconds(15);
        
    }
}
