/*
 * Runs one creature's behaviour: a four-state machine (Idle, Walk, Agressive, Panic) whose state
 * is mirrored into Animator bools, movement applied in FixedUpdate, and damage, death and attack
 * handling. Init must run first, because it sets hp and the player reference that FixedUpdate
 * reads. Until then hp is 0, so Dead is true and FixedUpdate does nothing. cr_StateTimer switches
 * at random between Idle and Walk, and cr_CheckRange checks the player distance every 0.6 s to set
 * the attack flag or calm the creature down. An animation event calls Attack, which hurts the
 * player and starts a cooldown that re-arms the AttackEnable trigger.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Linq;

public class NPCBehaviour : Food , IInterractable {

    public bool eatable_corpse = true;
    public enum States {
        Idle,
        Walk,
        Agressive,
        Panic
    }

    public event Action<NPCBehaviour> OnDestroy;
    public event Action<NPCBehaviour> OnGrap;
    public event Action<NPCBehaviour> OnAbsolve;
    public event Action<NPCBehaviour> OnDeath;
	
    [Header("General")]
    public bool Stay;
    public bool coward;
    public bool agressive;
    public int reward;
    public bool dontDestroy;
    public bool waiting;
    public int waitingRange = 10;
    public bool isGrap;
    public bool isDead;
    public bool isMaterial;
    public bool isWearable;
    public bool isDrop;
    public bool isBringToBase;
    public bool isEat;

    [Header("Idle")]
    [Range(0, 1)] public float mobility;
    public float rotation_speed;
    public float walk_speed;
    public float min_state_time;
    public float max_state_time;

    [Header("Battle")]
    public float dash_speed;
    public float attack_cd;
    public float attack_range;
    public float calm_down_distance;
    public float dead_timer;
    public int damage;
    public int max_hp;
    public float distanceAgressive;

    [Header("Links")]
    public Animator anim;
    public AnimationEventRef anim_ref;
    public HealthIndicator indicator;
    public Transform head;

    [Header("Sounds")]
    public string attack_snd;
    public string hit_snd;
    public string die_snd;

    public Rigidbody _rb;
    /// <summary>
    /// Caches the Rigidbody on first use; a Rigidbody assigned in the inspector is used as it is.
    /// </summary>
    public Rigidbody rb { get { 
       
            if (_rb==null)
            {
                _rb = GetComponent<Rigidbody>();
            }
            return _rb;
        }
    }

    CapsuleCollider collider;
    public Bounds bounds { get {
            if (collider == null)
            {
                collider = GetComponent<CapsuleCollider>();
            }
            return collider.bounds;
        }
    }

    PlayerController player;
    Transform target;

    Vector3 direction = Vector3.zero;
    public States state;
    float speed;
    Quaternion target_rotation;
    /// <summary>
    /// Squared distance, so distanceAgressive is compared as a squared value: distanceAgressive 100
    /// means within 10 units.
    /// </summary>
    float sqrMagnitudeToPlayer;

    Transform cTrans;
    public Transform trans { get {
            if (cTrans == null)
            {
                cTrans = GetComponent<Transform>();
            }
            return cTrans;
        } }
    public Vector3 position {
        get { return trans.position; }
        set { trans.position = value; }
    }
    /// <summary>
    /// Each axis setter rebuilds the whole position vector from the other two axes and writes the
    /// transform once.
    /// </summary>
    public float x { get { return position.x;  } set { position = new Vector3(value, y, z); } }
    public float y { get { return position.y; } set { position = new Vector3(x, value, z); } }
    public float z { get { return position.z; } set { position = new Vector3(x, y, value); } }

    int hp;
    public int HP { get { return hp; } set { hp = value; } }

    /// <summary>
    /// Editor context-menu helper that fills the links from children: head is the first child
    /// Transform whose name contains "Head", and indicator is the first HealthIndicator on an
    /// object whose name contains "Health". Either is null when nothing matches.
    /// </summary>
    [ContextMenu("Set Anim")]
    void SetAnim() {
        anim = GetComponentInChildren<Animator>();
        anim_ref = GetComponentInChildren<AnimationEventRef>();
        head = transform.GetComponentsInChildren<Transform>().FirstOrDefault((tr) => tr.name.Contains("Head"));
        indicator = transform.GetComponentsInChildren<HealthIndicator>().FirstOrDefault((tr) => tr.name.Contains("Health"));
    }

    /// <summary>
    /// Reports Food once enable_to_eat is set, which TakeDamage does on death when eatable_corpse
    /// is true; otherwise reports Enemy.
    /// </summary>
    public override InterractableType interractale_type { get { 
            return enable_to_eat ? InterractableType.Food : InterractableType.Enemy;
        }
    }

    /// <summary>
    /// Resets hp to max_hp and clears isDead on every call. A creature whose interactable type is
    /// already Eat stops here as plain food, with no coroutines or animator set up.
    /// </summary>
    public void Init() {
        hp = max_hp;
        isDead = false;
        player = PlayerController.Instance;
        if (obj_interractable_type == InterractableType.Eat)
        {
            isEat = true; 
            return; 
        }
        // Without anim_ref the creature keeps its hp and player but gets no attack hookup, health
        // bar or state machine.
        if (anim_ref==null)
        {
           
            return;
        }
        // Registers Attack as the animation-event callback, so hits land when the attack animation
        // fires its event.
        anim_ref.Init(new Action[] {
            Attack
        });
        indicator.Init();
        indicator.value = 1;
        if (indicator.gameObject.activeInHierarchy) { indicator.Show(); }
        

        // Clears coroutines from an earlier Init so a re-initialised creature does not run two
        // range checks or state timers.
        StopAllCoroutines();
        StartCoroutine("cr_CheckRange");

        SetState(States.Idle);
        Idle = true;
        enable_to_eat = false;
        rb.isKinematic = false;
    }

    /// <summary>
    /// Takes a random point on the unit sphere and flattens it, keeping only yaw. Movement still
    /// goes forward along the creature's facing, so the new direction only takes effect through
    /// target_rotation.
    /// </summary>
    void SetRandomDirection() {
        direction = UnityEngine.Random.onUnitSphere;
        direction.y = 0;
        target_rotation = Quaternion.LookRotation(direction);
        target_rotation = Quaternion.Euler(0, target_rotation.eulerAngles.y, 0);
    }

    /// <summary>
    /// Turns a fraction (fixedDeltaTime × rotation_speed) toward target_rotation and moves forward
    /// speed × fixedDeltaTime along local z. For example, walk_speed 2 with a 0.02 s step moves
    /// 0.04 units. In Idle, speed is 0, so the creature only turns.
    /// </summary>
    void SimpleMove() {
        transform.rotation = Quaternion.Slerp(transform.rotation, target_rotation, Time.fixedDeltaTime * rotation_speed);
        float move_on = speed * Time.fixedDeltaTime;
        trans.Translate(0, 0, move_on);
    }

    void BattleMove() {

        // Only yaw toward the target is kept, and the rotation is flattened again after the slerp
        // so the creature never pitches or rolls.
        target_rotation = Quaternion.LookRotation(target.position - transform.position);
        target_rotation = Quaternion.Euler(0, target_rotation.eulerAngles.y, 0);
        trans.rotation = Quaternion.Slerp(transform.rotation, target_rotation, Time.fixedDeltaTime * rotation_speed);
        trans.rotation = Quaternion.Euler(0, trans.eulerAngles.y, 0);
        // The creature stops advancing while the AttackRange animator bool is set, and otherwise
        // dashes at the target.
        float move_on = AttackRange? 0 : dash_speed * Time.fixedDeltaTime;
        trans.Translate(0, 0, move_on);

    }

    void FixedUpdate() {
        if (Dead)
        {
            return;
        }
        sqrMagnitudeToPlayer = (transform.position - player.head.position).sqrMagnitude;
        // Feeds a fresh random value to the animator every physics step.
        anim.SetFloat("Rnd", UnityEngine.Random.value);
        // ToBattleState returns early once the creature is in Panic or Agressive, so calling it
        // every step switches state only once.
        if (agressive && distanceAgressive > sqrMagnitudeToPlayer)
        {
            ToBattleState();

        }
        // Panic uses SimpleMove with dash speed and a random direction, so a coward flees in a
        // straight line instead of chasing.
        if (state == States.Agressive)
        {
            Stay = false;
            BattleMove();
        }
        else {
            SimpleMove();
        }
        
    }

    /// <summary>
    /// Waits a random time between min_state_time and max_state_time, then picks Walk with
    /// probability mobility; mobility 0.3 gives Walk 30% of the time. SetState restarts this timer,
    /// so the loop continues until a battle state or StopAllCoroutines ends it.
    /// </summary>
    IEnumerator cr_StateTimer() {
        yield return new WaitForSeconds(UnityEngine.Random.Range(min_state_time,max_state_time));
        SetState((UnityEngine.Random.value < mobility) ? States.Walk : States.Idle);
    }

    void SetState(States val) {
        // A dead creature is forced to show Idle with zero speed, and no state timer is started.
        if (Dead) {
            Idle = true;
            Agrro = false;
            speed = 0;
            state = States.Idle;
            return;
        }
        state = val;
        switch (val) {
            case States.Idle:
                Idle = true;
                Agrro = false;
                speed = 0;
                StartCoroutine("cr_StateTimer");
                break;
            case States.Walk:
                // The Walk setter clears the shared "Idle" bool.
                Walk = true;
                Agrro = false;
                speed = walk_speed;
                SetRandomDirection();
                StartCoroutine("cr_StateTimer");
                break;
            case States.Agressive:
                Agrro = true;
                speed = dash_speed;
                target = player.head.transform;
                StopCoroutine("cr_StateTimer");
                break;
            case States.Panic:
                Agrro = true;
                speed = dash_speed;
                SetRandomDirection();
                StopCoroutine("cr_StateTimer");
                break;
        }
    }

    public void ToBattleState() {
        if (state == States.Panic || state == States.Agressive)
        {
            return;
        }
        SetState(coward ? States.Panic : States.Agressive);
    }
    public void ToSimpleState() {
        if (state == States.Idle || state == States.Walk)
        {
            return;
        }
        SetState(States.Idle);
    }
    /// <summary>
    /// Only raises OnGrap for subscribers; the creature itself does nothing here.
    /// </summary>
    public void TakeGrap() {
        if (OnGrap != null)
        {
            OnGrap(this);
        }
    }

    public void TakeAbsolve() {
        if (OnAbsolve != null)
        {
            OnAbsolve(this);
        }
    }

    /// <summary>
    /// Ignores hits on a dead creature. Any hit makes it aggressive, and hp is clamped at 0: hp 5
    /// taking 8 gives 0, which makes it Dead. A pooled popup shows the damage near the head.
    /// </summary>
    public void TakeDamage(int damage) {
        if (Dead) {
            return; 
        }
        isDead = false;
 
        agressive = true;
        hp = Mathf.Clamp(hp - damage, 0, hp);
        InGamePopup popup = MonoPull.Instance.Pop("Popup").GetComponent<InGamePopup>();
        popup.Show(head.position, Color.red, "-" + damage.ToString(), 0);
        popup.transform.Translate(2, 2, -2, head);

        if (Dead)
        {
            isDead = true;
            // Stops the state timer, range check and attack cooldown so nothing moves the corpse
            // or re-arms attacks.
            StopAllCoroutines();
            indicator.value = 0;
            anim.Play("Death");
            indicator.Hide();
            if (eatable_corpse) { enable_to_eat = true; }
            if (die_snd != string.Empty) { Sounder.Instance.Play(die_snd); }
            if (OnDeath != null) { OnDeath(this); }
            // A kinematic body keeps the corpse in place; Init makes it non-kinematic again.
            rb.isKinematic = true;
        }
        else {
            if (hit_snd != string.Empty) { Sounder.Instance.Play(hit_snd); }
            // Casting to float avoids integer division: hp 30 of max_hp 40 gives 0.75.
            indicator.value = (float)hp / max_hp;
            ToBattleState();
        }

        
    }

    /// <summary>
    /// Invoked by the animation event set up in Init. The cooldown starts first, and AttackEnable
    /// is re-armed only after attack_cd.
    /// </summary>
    public void Attack() {


        StartCoroutine("cr_AttackCD");
        player.TakeDamege(damage, this);
        if (attack_snd != string.Empty) { Sounder.Instance.Play(attack_snd); }
    }

    public bool Dead { get { return hp <= 0; } }

    /// <summary>
    /// A true distance between heads, unlike sqrMagnitudeToPlayer, so attack_range and
    /// calm_down_distance are plain world units.
    /// </summary>
    public float DistanceToPlayer {
        get { return Vector3.Distance(head.position, PlayerController.Instance.head.position); }
    }

    /// <summary>
    /// Reuses one WaitForSeconds for every poll and acts only while the "Agrro" bool is set, which
    /// happens in Agressive and Panic. Moving beyond calm_down_distance returns the creature to
    /// Idle and clears agressive, so FixedUpdate no longer pulls it back into battle.
    /// </summary>
    IEnumerator cr_CheckRange() {
        WaitForSeconds sec = new WaitForSeconds(0.6f);

        while (true)
        {
            yield return sec;
            if (Agrro)
            {
                float dist = DistanceToPlayer;
                if (state == States.Agressive)
                {
                    AttackRange = dist < attack_range;
                    agressive = true;
                }
                if (dist > calm_down_distance)
                {
                    SetState(States.Idle);
                    agressive = false;
                }
              
            }
        }
    }

    IEnumerator cr_AttackCD() {    
        yield return new WaitForSeconds(attack_cd);
        ActivateAttackTrigger();
    }


    /// <summary>
    /// Walk and Idle share the single "Idle" animator bool, with Walk being its negation.
    /// </summary>
    public bool Walk { get { return !anim.GetBool("Idle"); } set { anim.SetBool("Idle", !value); } }
    public bool Idle { get { return anim.GetBool("Idle"); } set { anim.SetBool("Idle", value); } }
    public bool Agrro { get { return anim.GetBool("Agrro"); } set { anim.SetBool("Agrro", value); } }
    bool AttackRange { get { return anim.GetBool("AttackRange"); } set { anim.SetBool("AttackRange", value); } }

    void ActivateAttackTrigger() {
        anim.SetTrigger("AttackEnable");
    }
   
}
