/*
 * Models one unit on the battlefield. It takes health, damage and degree from a UserCard, keeps
 * timed slot effects, reacts to enemy bullets, and drives its own sprites, animators, sounds and
 * attached bomb or chemical objects. Hits arrive through OnCollision, which the cols call after
 * Awake wires them, and through CalculateHealth, which reduces a bullet's damage by defence slots
 * before passing the result to SetHealth. SetHealth is where health is clamped and the
 * changeHealth and setHealth callbacks fire. Death visuals come from CheckHealth and OnDead.
 * GetData and Set(ArmyData) snapshot and restore the unit, including its bombs and chemical
 * effect.
 */
using Server;
using System;
using TrueSync;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Snapshot of an army's state that passes between GetData and Set(ArmyData). GetData does not fill
/// turn, and slots refers to the army's own list rather than a copy.
/// </summary>
public class ArmyData{
    public int turn;
    public int health;
    public int maxHealth;
    public int damage;
    public List<Slot> slots;
    public List<BombData> bombs;
    public ChemicalEfficentData chemicalData;
}

/// <summary>
/// A timed effect on an army or bullet. The pair of id and type identifies it, so AddSlot replaces
/// an entry with the same pair. CalculateHealth treats an effect as active while expireTime is
/// greater than MatchManager.CHANGE_TURN_NUMBER.
/// </summary>
[Serializable]
public class Slot{
    public uint id;
    public SlotType type;
    public int amount;
    public int expireTime;
}

public class Army : MonoBehaviour, IArmy
{
    /// <summary>
    /// Renderers that ChangeColor tints with the team colour.
    /// </summary>
    [SerializeField]
    SpriteRenderer[] _changeColorsSprite;
    /// <summary>
    /// Degree-gated sprite sets; ChangeColor applies every entry whose level is at or below the
    /// current degree.
    /// </summary>
    [SerializeField]
    private Level[] levels;
    /// <summary>
    /// ChangeColor toggles all of these by team, while ShowGerenade and HiddenGerenade touch only
    /// element 0 of each array.
    /// </summary>
    [SerializeField]
    private GameObject[] redGos;
    [SerializeField]
    private GameObject[] blueGos;
    [SerializeField]
    Animator[] _animators;
    public string armyName;
    [SerializeField]
    int _health;
    [SerializeField]
    int _maxHealth;
    [SerializeField]
    int _degree;
    [SerializeField]
    int _damage;
    [SerializeField]
    bool _dead;
    [SerializeField]
    uint _id;
    /// <summary>
    /// Indexed by role: 0 plays on damaging hits, 1 on heals and repairs, 2 on the first death, so
    /// at least three clips are needed.
    /// </summary>
    [SerializeField]
     AudioClip[] sounds;
    [SerializeField]
     AudioSource audioSource;
    /// <summary>
    /// Turned on by OnDead; CheckHealth turns it back off on revival unless _exploreOnDead is set.
    /// </summary>
    [SerializeField]
    GameObject onDeadGo;
    [SerializeField]
    GameObject deactiveOnDeadGo;
    /// <summary>
    /// Filled in Awake from the parent transform, so an army must sit under an object carrying a
    /// Snap.
    /// </summary>
    [SerializeField]
    Snap _snap;
    [SerializeField]
    List<Slot> _slots;
    public List<Slot> Slots{
        get{
            return _slots;
        }
    }
    [SerializeField]
    int _score;
    public int Score
    {
        get{
            return _score;
        }
        set{
            _score = value;
        }
    }
    UserCard _card;
    public UserCard Card
    {
        get
        {
            return _card;
        }
        set
        {
            _card = value;
        }
    }
    public bool rotateMode;
    public bool Dead
    {
        get
        {
            return _dead;
        }
        set
        {
            _dead = value;
        }
    }
    [SerializeField]
    ArmyType _armyType;
    [SerializeField]
    DragType _dragType;
    [SerializeField]
    PlayerType _playerType;
    [SerializeField]
    ArmyClass _armyClass;
    public UnityEngine.Transform[] bombPositions;
    public Snap Snap{
        get{
            return _snap;
        }
    }
    /// <summary>
    /// Upserts a slot: an existing entry with the same id and type is overwritten in place,
    /// otherwise the slot is appended.
    /// </summary>
    public void AddSlot(Slot slot){
        int index = IndexOfSlot(slot);
        if(index > -1){
            _slots[index] = slot;
        }else{
            _slots.Add(slot);
        }
    }

    /// <summary>
    /// Builds a fresh ArmyData on every read. Bombs are collected from the first child of each bomb
    /// position that has one, so empty positions are skipped and the list is packed.
    /// </summary>
    public ArmyData GetData{
        get{
            ArmyData data = new ArmyData(){ health = _health, maxHealth = _maxHealth, damage = _damage, slots = _slots };
            data.bombs = new List<BombData>();
            if(bombPositions.Length > 0){
                foreach (var item in bombPositions)
                {
                    if(item.childCount > 0){
                        data.bombs.Add(item.GetChild(0).GetComponent<Bomb>().GetData);
                    }
                }
            }
            // At most one chemical effect is captured, the first ChemicalEfficent found under this
            // army; null means no effect is active.
            var ce = transform.GetComponentInChildren<ChemicalEfficent>();
            if(ce != null){
                data.chemicalData = ce.GetData;
            }else{
                data.chemicalData = null;
            }
            return data;
        }
    }
    /// <summary>
    /// Restores a snapshot from GetData: stats first, then the attached objects are torn down and
    /// rebuilt from the data.
    /// </summary>
    public void Set(ArmyData data){
        _health = data.health;
        _maxHealth = data.maxHealth;
        _damage = data.damage;
        _slots = data.slots;
        // Fires listeners with the restored values before the bomb and chemical objects are
        // recreated.
        setHealth.Invoke();
        // Clears any bomb already parented under each position so the restored list does not stack
        // on old ones.
        if(bombPositions.Length > 0)
        for(int i = 0; i < bombPositions.Length; i++){
            if(bombPositions[i].childCount > 0){
                Destroy(bombPositions[i].GetChild(0).gameObject);
            }
        }
        var chemical = GetComponentInChildren<ChemicalEfficent>();
        if(chemical != null){
            Destroy(chemical.gameObject);
        }
        // Bombs are placed in list order, so data.bombs[i] goes under bombPositions[i] starting
        // from the first position, whatever position it came from.
        if(data.bombs.Count > 0){
            for (int i = 0; i < data.bombs.Count; i++)
            {
                GameObject bombGo = Instantiate(Resources.Load("Bomb") as GameObject);
                bombGo.transform.SetParent(bombPositions[i]);
                bombGo.GetComponent<Bomb>().Set(data.bombs[i], PlayerType);
            }
        }
        if(data.chemicalData != null){
            GameObject chem = Instantiate(Resources.Load("ChemicalEfficent") as GameObject);
            chem.transform.SetParent(transform);
            chem.GetComponent<ChemicalEfficent>().Set(data.chemicalData, PlayerType);
        }
    }
    /// <summary>
    /// Returns the index of the slot matching both id and type, or -1 when there is none.
    /// </summary>
    int IndexOfSlot(Slot slot){
        if(_slots.Count <= 0) return -1;
        return _slots.FindIndex(s => s.id == slot.id && s.type == slot.type);
    }
    public uint ID
    {
        get
        {
            return _id;
        }
        set
        {
            _id = value;
        }
    }

    public int Health
    {
        get
        {
            return _health;
        }
        set
        {
            _health = value;
        }
    }
    public int MaxHealth
    {
        get
        {
            return _maxHealth;
        }
        set
        {
            _maxHealth = value;
        }
    }
    public int Degree
    {
        get
        {
            return _degree;
        }
        set
        {
            _degree = value;
        }
    }
    public int Damage
    {
        get
        {
            return _damage;
        }
        set
        {
            _damage = value;
        }
    }
    bool _selected;
    public bool Selected
    {
        get
        {
            return _selected;
        }
        set
        {
            _selected = value;
        }
    }
    public PlayerType PlayerType
    {
        get
        {
            return _playerType;
        }
        set
        {
            _playerType = value;
        }
    }

    public ArmyType ArmyType
    {
        get
        {
            return _armyType;
        }
        set
        {
            _armyType = value;
        }
    }

    public ArmyClass ArmyClass
    {
        get
        {
            return _armyClass;
        }
        set
        {
            _armyClass = value;
        }
    }
    /// <summary>
    /// No-op defaults let SetHealth invoke these without checking for subscribers. changeHealth
    /// receives the old health, the new clamped health and the add flag.
    /// </summary>
    public Action<int, int, bool> changeHealth = (h, n, b) => { };
    public Action setHealth = () => { };
    /// <summary>
    /// Clamps newHealth to the range 0 to MaxHealth, reports the change, then stores it. The call
    /// is ignored when the value is unchanged, when current health is negative, or when the unit is
    /// already full and would stay full.
    /// </summary>
    public void SetHealth(int newHealth, bool add = false)
    {

        if (_health >= 0)
            if (newHealth != _health)
            {
                // At full health, a heal or any value at or above the cap does nothing. For
                // example, with health 100 and max 100, newHealth 120 returns here.
                if (_health == MaxHealth)
                    if (newHealth >= MaxHealth)
                        return;
                // Example: health 50, max 100, newHealth 130 becomes 100; newHealth -5 becomes 0.
                // changeHealth sees the old 50 and the clamped value.
                int value = Mathf.Min(newHealth, MaxHealth);
                changeHealth(_health, Mathf.Max(value, 0), add);
                _health = Mathf.Max(value, 0);
                setHealth();
            }
    }

    public void HiddenGerenade()
    {
        NGUITools.SetActive(redGos[0], false);
        NGUITools.SetActive(blueGos[0], false);
    }

    /// <summary>
    /// Hides the first bullet and shows the grenade visual for the team, deciding red against
    /// everything else by comparing color with GameConstants.RedColor.
    /// </summary>
    public void ShowGerenade()
    {
        NGUITools.SetActive(bullets[0].gameObject, false);
        if (color == GameConstants.RedColor)
        {
            NGUITools.SetActive(redGos[0], true);
            NGUITools.SetActive(blueGos[0], false);
        }
        else
        {
            NGUITools.SetActive(redGos[0], false);
            NGUITools.SetActive(blueGos[0], true);
        }
    }
    /// <summary>
    /// Switches to another card degree and refills health to that degree's maximum. Degrees are
    /// 1-based, so degree 2 reads entry 1 of the damage and health tables.
    /// </summary>
    public void ChangeDegree(int degreeLevel)
    {
        _card.degree = degreeLevel;
        _degree = degreeLevel;
        _damage = _card.card.damages[degreeLevel - 1].amount;

        _maxHealth = _card.card.healths[degreeLevel - 1].amount;
        _health = _card.card.healths[degreeLevel - 1].amount;
        // The true argument includes inactive bullets, so even hidden projectiles get the new
        // damage.
        Bullet[] bullets = transform.GetComponentsInChildren<Bullet>(true);
        if (bullets.Length > 0)
        {
            for (int i = 0; i < bullets.Length; i++)
            {
                bullets[i].SetForce(PlayerType, _damage, armyName);
            }
        }
    }
    /// <summary>
    /// Turns the unit 180 degrees around the Y axis on its TSTransform and records that with
    /// rotateMode.
    /// </summary>
    public void Flip()
    {
        TSTransform[] trans = transform.GetComponentsInChildren<TSTransform>(true);
        GetComponent<TSTransform>().rotation = TSQuaternion.Euler(0, 180, 0);
        rotateMode = true;
    }
    /// <summary>
    /// Caches the Snap and TSTransform, routes every collider's hits to OnCollision, and stamps
    /// each bullet with this army's side so OnCollision can tell enemy shots from friendly ones.
    /// </summary>
    void Awake()
    {
        _snap = transform.parent.GetComponent<Snap>();
        _tsTransform = GetComponent<TSTransform>();
        foreach (var col in cols)
        {
            col.hitAction = OnCollision;
        }
        if (bullets.Length > 0)
            foreach (var item in bullets)
            {
                item.PlayerType = PlayerType;
            }
    }


    public DragType DragType
    {
        get
        {
            return _dragType;
        }
    }

    /// <summary>
    /// Sets health and side directly without touching the card, degree, damage or max health.
    /// </summary>
    public void Set(int health, ArmyType armyType, PlayerType playerType)
    {
        _health = health;
        ArmyType = armyType;
        PlayerType = playerType;
    }
    /// <summary>
    /// Loads stats for the card's current degree from its tables; like ChangeDegree, this needs a
    /// degree of at least 1. It also takes the card's ID and name, and the name is what
    /// ArmyTutorial and bullets use.
    /// </summary>
    public void Set(UserCard card, PlayerType type)
    {
        _card = card;
        _degree = _card.degree;
        _damage = _card.card.damages[_card.degree - 1].amount;
        _maxHealth = _card.card.healths[_card.degree - 1].amount;
        _health = _card.card.healths[_card.degree - 1].amount;
        _id = _card.ID;
        _playerType = type;
        armyName = _card.card.name;
    }
    /// <summary>
    /// Applies the death state when health is at or below zero, clamping it to 0. Otherwise it
    /// reverses the death visuals so a healed unit looks alive again.
    /// </summary>
    public void CheckHealth()
    {
        if (_health <= 0)
        {
            _health = 0;
            OnDead();
        }
        else
        {
            _dead = false;
            if (_animators != null)
                foreach (var item in _animators)
                {
                    item.SetBool("dead", false);
                }
            if (deactiveOnDeadGo != null)
                deactiveOnDeadGo.SetActive(true);
            // Units flagged _exploreOnDead keep their death object visible after revival.
            if (!_exploreOnDead)
            {
                if (onDeadGo != null)
                    onDeadGo.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Sets the tesla flag on every animator; OnCollision calls this when electric damage lands.
    /// </summary>
    public void RunTeslaAnimation()
    {
        if (_animators != null)
            foreach (var item in _animators)
            {
                item.SetBool("tesla", true);
            }
    }

    [SerializeField]
    int damageRange;

    [SerializeField]
    GameObject selectedGo;

    public Color color;
    /// <summary>
    /// Stores the team colour, tints the sprites, shows the red or blue object set, and swaps in
    /// the sprites for every level unlocked at the current degree.
    /// </summary>
    public void ChangeColor(Color color)
    {
        this.color = color;
        if (_changeColorsSprite != null)
            foreach (var item in _changeColorsSprite)
            {
                item.color = color;
            }
        if (color == GameConstants.RedColor)
        {
            foreach (var item in blueGos)
            {
                NGUITools.SetActive(item, false);
            }
            foreach (var item in redGos)
            {
                NGUITools.SetActive(item, true);
            }
        }
        else
        {
            foreach (var item in blueGos)
            {
                NGUITools.SetActive(item, true);
            }
            foreach (var item in redGos)
            {
                NGUITools.SetActive(item, false);
            }
        }
        // The renderer and sprite arrays of a level are used in parallel by index, so the red and
        // blue arrays need at least as many entries as blueSpriteRenderers.
        if (levels != null)
            foreach (var item in levels)
            {
                if (_degree >= item.level)
                {
                    for (int i = 0; i < item.blueSpriteRenderers.Length; i++)
                    {
                        item.blueSpriteRenderers[i].sprite = item.blueSprites[i];
                        item.redSpriteRenderers[i].sprite = item.redSprites[i];
                    }
                }
            }
    }
    /// <summary>
    /// Static, so these hooks are shared by every army rather than set per unit.
    /// </summary>
    public static Action ReleaseSelect;
    public static Action OnShowOnline;
    /// <summary>
    /// Marks the unit selected, shows its selection marker and starts the reload animation on every
    /// animator.
    /// </summary>
    public virtual void Select()
    {
        _selected = true;
        selectedGo.SetActive(true);
        if (_animators != null)
            foreach (var item in _animators)
            {
                item.SetBool("reload", true);
            }
    }
    public virtual void Deselect()
    {
        _selected = false;
        if (selectedGo != null)
            selectedGo.SetActive(false);
    }
    public virtual void ShowHelper()
    { }

    public Action<PlayerType, int> RageAction;

    public virtual void Cancel()
    { }
    [SerializeField]
    public Bullet[] bullets;
    [SerializeField]
    public OnCol[] cols;
    private GameObject _lastCol;
    /// <summary>
    /// Handles hits reported by the cols and reacts only to bullets from the other side. Tower
    /// electric bullets play the tesla effect, tesla slots deal their amount as damage, and
    /// chemical bullets attach a ChemicalEfficent built from the bullet.
    /// </summary>
    public virtual void OnCollision(GameObject go, string colName )
    {
        var bullet = go.GetComponent<Bullet>();
        if(bullet != null && bullet.PlayerType != PlayerType){
            if(go.name == "TowerElectricBullet"){
                NGUITools.SetActive(teslaAnim, true);
                RunTeslaAnimation();
            }
            if(bullet.Slots.Count > 0){
                for (int i = 0; i < bullet.Slots.Count; i++)
                {
                    var slot = bullet.Slots[i];
                    // A tesla slot hurts only while the bullet is not in explosion mode.
                    if(slot.type == SlotType.TESLA && !bullet.ExplotionMode){
                        // _lastCol stops the same bullet object from applying tesla damage again
                        // until RemoveLastCol clears it 0.3 seconds later.
                        if(_lastCol != go){
                            _lastCol = go;
                            NGUITools.SetActive(teslaAnim, true);
                            RunTeslaAnimation();
                            SetHealth(Health - slot.amount, true);
                            StartCoroutine(RemoveLastCol(go));
                        }
                    }
                }
            }
            if(go.name == "ChemicalBullet"){
                GameObject chem = Resources.Load("ChemicalEfficent") as GameObject;
                var chemGo = NGUITools.AddChild(transform, chem);
                chemGo.GetComponent<ChemicalEfficent>().Set(bullet);
            }
            
        }
    }
    /// <summary>
    /// Clears _lastCol after 0.3 seconds, but only if no newer bullet has replaced it in the
    /// meantime.
    /// </summary>
    System.Collections.IEnumerator RemoveLastCol(GameObject go){
        yield return new WaitForSeconds(.3f);
        if(_lastCol == go)
            _lastCol = null;
    }
    /// <summary>
    /// Doubles the current damage and pushes it to every bullet, including inactive ones. Each call
    /// compounds, so 10 becomes 20 and then 40; DefaultDamge restores the card value.
    /// </summary>
    public void RageDamage()
    {
        _damage = _damage * 2;
        Bullet[] bullets = transform.GetComponentsInChildren<Bullet>(true);
        if (bullets.Length > 0)
        {
            for (int i = 0; i < bullets.Length; i++)
            {
                bullets[i].SetForce(PlayerType, _damage, armyName);
            }
        }
    }
    /// <summary>
    /// Resets damage to the card's table value for its degree and pushes it to all bullets, undoing
    /// RageDamage.
    /// </summary>
    public void DefaultDamge()
    {
        _damage = _card.card.damages[_card.degree - 1].amount;
        Bullet[] bullets = transform.GetComponentsInChildren<Bullet>(true);
        if (bullets.Length > 0)
        {
            for (int i = 0; i < bullets.Length; i++)
            {
                bullets[i].SetForce(PlayerType, _damage, armyName);
            }
        }
    }

    [SerializeField]
    float _scaleTimer;
    [SerializeField]
    float _scaleDuration;
    Vector3 _scaleSize;
    TSVector _startSizeScale;
    /// <summary>
    /// Records the starting scale, target and duration, and raises _enableScale; the tween state
    /// lives only in these fields.
    /// </summary>
    public void TweenScale(Vector3 scale, float duration)
    {
        _startSizeScale = _tsTransform.scale;
        _scaleDuration = duration;
        _scaleSize = scale;
        _enableScale = true;
    }
    bool _enableScale = false;
    /// <summary>
    /// Set to 1 after the first OnDead, so the ghost and death sound happen once per instance even
    /// if the unit dies again.
    /// </summary>
    int deadSound = 0;
    [SerializeField]
    bool _exploreOnDead;
    TSTransform _tsTransform;
    public GameObject headShootGo;
    public GameObject bloodGo;
    public GameObject teslaAnim;
    public GameObject ghostGo;
    public bool isEfficent;
    /// <summary>
    /// Marks the unit dead and switches on the death visuals and animator flag. deactiveOnDeadGo is
    /// hidden only when animators are assigned.
    /// </summary>
    public virtual void OnDead()
    {
        _dead = true;
        if (deadSound == 0)
        {
            if (ghostGo != null)
                Instantiate(ghostGo, transform.position, Quaternion.identity);
            PlaySound(sounds[2]);
        }
        deadSound = 1;
        if (onDeadGo != null)
            onDeadGo.SetActive(true);
        if (_animators != null)
        {
            foreach (var item in _animators)
            {
                item.SetBool("dead", true);
            }
            if (deactiveOnDeadGo != null)
                deactiveOnDeadGo.SetActive(false);
        }
    }
    public Action<object> sendData;
    /// <summary>
    /// Hands this army's slot list to each bullet in the serialized array before starting the
    /// attack animation, so the slot effects travel with the shot.
    /// </summary>
    public virtual void OnAttack()
    {
        for (int i = 0; i < bullets.Length; i++)
        {
            bullets[i].SetSlots(_slots);
        }
        if (_animators != null)
        {
            foreach (var item in _animators)
            {
                item.SetBool("attack", true);
            }
        }
    }
    /// <summary>
    /// The payload string is not read here; the static OnShowOnline hook fires and the normal
    /// attack sequence runs.
    /// </summary>
    public virtual void ShowOnline(string data)
    {
        OnShowOnline?.Invoke();
        OnAttack();
    }

    /// <summary>
    /// Forwards the payload to whatever handler has been assigned to sendData.
    /// </summary>
    public virtual void SendData(object data)
    {
        sendData(data);
    }

    public void PlaySound(AudioClip clip)
    {
        audioSource.clip = clip;
        audioSource.Play();
    }




    private void ShowBlood()
    {
        if (bloodGo != null)
            bloodGo.SetActive(true);
    }
    /// <summary>
    /// These counters only count online hits: kills and head shots on the rival's units, heals and
    /// fixes of the local player's units.
    /// </summary>
    private void RpgKillVehicle(Bullet bullet)
    {
        if (ArmyType == ArmyType.VEHICLE && PlayerType == PlayerType.Opponent && MatchManager.ONLINE && Health <= 0 && bullet.ArmyName == "RPG")
            CounterManager.Instance.rpgKillCount++;
    }
    private void SniperKillHuman(Bullet bullet)
    {
        if (ArmyType == ArmyType.HUMAN && PlayerType == PlayerType.Opponent && MatchManager.ONLINE && Health <= 0 && bullet.ArmyName == "Sniper")
            CounterManager.Instance.sniperKillCount++;
    }
    private void GrenadeKill(Bullet bullet)
    {
        if (PlayerType == PlayerType.Opponent && MatchManager.ONLINE && Health <= 0 && bullet.ArmyName == "Grenade")
            CounterManager.Instance.grenadeKillCount++;
    }
    private void DoctorAlive(Bullet bullet)
    {
        if (PlayerType == PlayerType.Player && MatchManager.ONLINE && bullet.ArmyName == "Doctor")
            CounterManager.Instance.doctorAliveCount++;
    }
    private void EngineerFix(Bullet bullet)
    {
        if (PlayerType == PlayerType.Player && MatchManager.ONLINE && bullet.ArmyName == "Engineer")
            CounterManager.Instance.enginFixCount++;
    }

    private void HeadShotCount()
    {
        if (PlayerType == PlayerType.Opponent && MatchManager.ONLINE)
            CounterManager.Instance.headShotCount++;
    }
    /// <summary>
    /// Works out the damage from the bullet and its slots, applies this army's own DEFENCE_HEAL
    /// halving, and then applies the damage or heal according to the bullet type. The kill counters
    /// run last, against the updated health.
    /// </summary>
    public void CalculateHealth(Bullet bullet, bool head = false)
    {
        var dmg = bullet.Damage;
        if (bullet.Slots.Count > 0)
        {
            foreach (var item in bullet.Slots)
            {
                // An active DEFENCE_BULLET on an incoming bullet gives units outside the excluded
                // classes a DEFENCE_DAMAGE slot with the same id, amount and expiry, and plays its
                // particle.
                if (item.type == SlotType.DEFENCE_BULLET && item.expireTime > MatchManager.CHANGE_TURN_NUMBER &&
                (ArmyClass != ArmyClass.VEHICLE && ArmyClass != ArmyClass.TERRORIST && ArmyClass != ArmyClass.CHEMICAL && ArmyClass != ArmyClass.DOCTOR && ArmyClass != ArmyClass.ENGINEER))
                {
                    Slot slot = new Slot();
                    slot.id = item.id;
                    slot.amount = item.amount;
                    slot.expireTime = item.expireTime;
                    slot.type = SlotType.DEFENCE_DAMAGE;
                    AddSlot(slot);
                    var particle = Prefabs.GetParticle("defenceDamage");
                    var slotParticle = NGUITools.AddChild(gameObject, particle).GetComponent<SlotParticle>();
                    slotParticle.Set(this, this, item.expireTime);
                }
                if (item.type == SlotType.DEFENCE_DAMAGE && item.expireTime > MatchManager.CHANGE_TURN_NUMBER)
                {
                    // Starts again from bullet.Damage rather than the running dmg, so when there
                    // are several DEFENCE_DAMAGE slots the last one wins. Example: damage 30 with
                    // amount 10 gives 20; a fake-damage bullet gives 0.
                    int reduced = bullet.Damage - item.amount;
                    if(bullet.FakeDamage > 0){
                        reduced = 0; 
                    }
                    dmg = Math.Max(0, reduced);
                }
            }
        }

        if(_slots.Count > 0){
            // Heals are never halved. Otherwise integer division rounds down, so 20 becomes 10 and
            // 7 becomes 3.
            if(_slots.Any(t => t.type == SlotType.DEFENCE_HEAL) && bullet.BulletDamageType != BulletDamageType.AMPOOL){
                int reduced = dmg / 2;
                if(bullet.FakeDamage > 0){
                    reduced = 0;
                }
                dmg = Math.Max(0, reduced);
                var particle = Prefabs.GetParticle("defenceHeal");
                NGUITools.AddChild(gameObject, particle);
            }
        }

        switch (bullet.BulletDamageType)
        {
            case BulletDamageType.NORMAL:
                PlaySound(sounds[0]);
                ShowBlood();
                // Anti-aircraft bullets deal double damage only to helicopters and jets, matched
                // by object name.
                if (bullet.name == "AntiaircraftBullet")
                {
                    if (_armyClass == ArmyClass.HELICOPTER ||
                    _armyClass == ArmyClass.JET)
                    {
                        dmg = dmg * 2;
                    }
                }
                SetHealth(Health - dmg);
                if (_animators != null)
                {
                    foreach (var item in _animators)
                    {
                        item.SetBool("hit", true);
                    }
                }
                break;
            case BulletDamageType.DOUBLE_HUMAN:
                PlaySound(sounds[0]);
                ShowBlood();
                if (_animators != null)
                {
                    foreach (var item in _animators)
                    {
                        item.SetBool("hit", true);
                    }
                }

                // Only HUMAN and VEHICLE are handled; any other army type takes no damage from
                // this bullet type.
                switch (ArmyType)
                {
                    case ArmyType.HUMAN:
                        SetHealth(Health - dmg * 2);
                        break;
                    case ArmyType.VEHICLE:
                        SetHealth(Health - dmg);
                        break;
                }
                break;
            case BulletDamageType.DOUBLE_VEHICLE:
                PlaySound(sounds[0]);
                ShowBlood();
                if (_animators != null)
                {
                    foreach (var item in _animators)
                    {
                        item.SetBool("hit", true);
                    }
                }
                switch (ArmyType)
                {
                    case ArmyType.HUMAN:
                        SetHealth(Health - dmg);
                        break;
                    case ArmyType.VEHICLE:
                        SetHealth(Health - dmg * 2);
                        break;
                }
                break;
            // Double damage and the headshot counter apply only to humans hit in the head; other
            // hits take normal damage.
            case BulletDamageType.HEADSHOOT:
                PlaySound(sounds[0]);
                ShowBlood();
                if (head)
                {
                    switch (ArmyType)
                    {
                        case ArmyType.HUMAN:
                            SetHealth(Health - dmg * 2);
                            headShootGo.SetActive(true);
                            if (_animators != null)
                            {
                                foreach (var item in _animators)
                                {
                                    item.SetBool("headShot", true);
                                }
                            }

                            HeadShotCount();
                            break;
                        case ArmyType.VEHICLE:
                            SetHealth(Health - dmg);
                            break;
                    }
                }
                else
                {
                    SetHealth(Health - dmg);
                    if (_animators != null)
                    {
                        foreach (var item in _animators)
                        {
                            item.SetBool("hit", true);
                        }
                    }
                }
                break;
            // Medic bullets heal humans up to MaxHealth and clear the dead animation, and they can
            // revive a dead unit. DoctorAlive counts only an actual revival.
            case BulletDamageType.AMPOOL:
                PlaySound(sounds[1]);
                if (ArmyType == ArmyType.HUMAN)
                {
                    SetHealth(Mathf.Min(Health + dmg, MaxHealth));
                    if (_animators != null)
                    {
                        foreach (var item in _animators)
                        {
                            item.SetBool("dead", false);
                        }
                        if (deactiveOnDeadGo != null)
                            deactiveOnDeadGo.SetActive(true);
                    }
                    if (_dead)
                    {
                        _dead = false;
                        DoctorAlive(bullet);
                    }
                }
                break;
            // Engineer bullets repair only vehicles that are still alive.
            case BulletDamageType.ENGIN:
                PlaySound(sounds[1]);
                if (ArmyType == ArmyType.VEHICLE && !_dead)
                {
                    SetHealth(Mathf.Min(Health + dmg, MaxHealth));
                    EngineerFix(bullet);
                }
                break;
        }


        // These checks run after the damage is applied, so Health <= 0 means the unit ended this
        // hit at zero.
        RpgKillVehicle(bullet);
        SniperKillHuman(bullet);
        GrenadeKill(bullet);

    }
}
