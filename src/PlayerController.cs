/*
 * Drives a joystick-controlled player: each frame Update turns the cross-platform axes into a
 * forward or backward speed, decays an inertia value, then moves and turns the transform and feeds
 * the animator and step sound. Init has to run before the interaction and stat methods are used,
 * because it builds the list of nearby interactables, the stat-to-indicator map and the
 * PlayerStats object, hooks the searcher callbacks and starts the stat coroutines. Objects
 * entering or leaving the searcher's range are kept in linked_ojects, which Attack, Grap, Eat,
 * AddAlly and OnTriggerStay query to pick a target and which decides when the eat and ally buttons
 * show. Stat changes reach the UI through PlayerStats.OnValueChanged and UpdateIndicator, and
 * health at or below zero in TakeDamege calls Death, which pauses play until Revival.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public class PlayerController : MonoBehaviour
{
    #region singleton
    static PlayerController instance;
    /// <summary>
    /// Found with FindObjectOfType on first access and cached; if no instance exists it returns
    /// null and searches again on the next access.
    /// </summary>
    public static PlayerController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<PlayerController>();
            }
            return instance;
        }
    }
#endregion

/// <summary>
/// Raised both when Attack hits an enemy and when TakeDamege receives a non-null sender, so
/// listeners get either the player's target or its attacker.
/// </summary>
public event Action<NPCBehaviour> OnAttackEnemy;
    public event Action<NPCBehaviour> OnGrap;
    /// <summary>
    /// Grap raises OnTimeGrap before OnGrap, and both fire before Grab.isGrap becomes true.
    /// </summary>
    public event Action<NPCBehaviour> OnTimeGrap;
    public event Action<NPCBehaviour> OnDrop;

    [Header("Stats")]
    public float hunger_consume_time = 2f;
    public float energy_consume_time = 2f;
    public int out_of_food_damage = 1;
    public int damage = 5;
    public int regenHp = 5;
    /// <summary>
    /// Seconds the ally and breed level popups stay suppressed after one is shown.
    /// </summary>
    public float ally_info_popup_delay = 15f;
    /// <summary>
    /// Scales forward speed only; backward speed uses back_speed without it.
    /// </summary>
    private float speed_multipler = 1f;
    private bool ally_info_popup_enable = true;

    public TaskController task_controller;

    Transform _trans;
    public Transform trans { get { if (_trans == null) { _trans = GetComponent<Transform>(); } return _trans; } }
    Rigidbody _rb;
    public Rigidbody rb { get { if (_rb == null) { _rb = GetComponent<Rigidbody>(); } return _rb; } }

    [Header ("Motion")]
    public float base_speed;
    public float back_speed;
    public float rotation_speed;
    public float jump_speed;
    public float maxVelocityChange = 10.0F;

    public Transform head;
    private Transform startParent;

    /// <summary>
    /// Amount per second by which CalculateMotionInertia moves the inertia value toward zero.
    /// </summary>
    public float inertiaCoefficient;
    public float inertiaRotationCoefficient;

    public HeightSlider playerHeight;
    private bool jumping;

    [Header("Camera")]
    public Transform cameraTargetInBase;
    public Transform cameraTarget;

    public int armor;
    public float percentArmor;

    [Header("Aux Objects")]
    public Transform jump_target;
    public InterractableSercher inter_serch;
    public Camera camera;
    public Animator anim;
    public DamagePopup damage_popup;
    public Transform GrapTarget;
    /// <summary>
    /// Interactables currently in range, in the order they entered and without duplicates; FindLast
    /// on it therefore returns the most recent arrival, and Exempt empties it.
    /// </summary>
    private List<IInterractable> linked_ojects;


    [Header("UI")]
    private Dictionary<StatType, Indicator> indicators;
    public Image btn_eat_image;
    public Image btn_ally_image;
    public Indicator hp_indicator;
    public Indicator hunger_indicator;
    public Indicator energy_indicator;
    public Text UiLevelText;

    private PlayerStats stats;
    private float motionSpeed;
    /// <summary>
    /// Only y is used: it takes the latest non-zero joystick speed and then decays toward zero each
    /// frame.
    /// </summary>
    private Vector2 inertia;
    /// <summary>
    /// Recomputed every Update and left at 0 when the vertical axis is 0.
    /// </summary>
    private float motion_speed;
    public Button attack;
    public CD_Button attack_button;
    public CD_Button jump_button;
    public Sprite drink_spr;
    public Sprite eat_spr;
    public Sprite ally_spr;
    public Sprite baby_spr;

    [Header("Abilites")]
    public float attack_cd;
    public float jump_cd;



    [Header("Sounds")]
    public AudioSource step_snd;
    public AudioSource playerMotionAudioSource;
    public AudioSource playerAirMotionAudioSource;
    public AudioClip attack_snd, eat_snd, drink_snd, jump_snd;
    /// <summary>
    /// True while Grab is carried; it makes Grap act as a toggle between picking up and Exempt.
    /// </summary>
    public bool grabing;
    public NPCBehaviour Grab;
    public Vector2 joystic_value;
    private bool isGrounded;

    public void Init()
    {
        linked_ojects = new List<IInterractable>();

        indicators = new Dictionary<StatType, Indicator>();
        indicators.Add(StatType.health, hp_indicator);
        indicators.Add(StatType.hunger, hunger_indicator);
        indicators.Add(StatType.energy, energy_indicator);

        // Stats are passed in the order health, hunger, energy, damage, armor, regenHp.
        stats = new PlayerStats(StaticData.GetStatValue(StatType.health),
                                StaticData.GetStatValue(StatType.hunger),
                                StaticData.GetStatValue(StatType.energy),
                                StaticData.GetStatValue(StatType.damage),
                                StaticData.GetStatValue(StatType.armor),
                                StaticData.GetStatValue(StatType.regenHp));
        stats.OnValueChanged += UpdateIndicator;
        inter_serch.Init(Interractable_Enter, Interractable_Exit);
        // These coroutines loop forever and run for as long as the component's coroutines keep
        // running.
        StartCoroutine("cr_HungerConsume");
        StartCoroutine("cr_EnergyConsume");
        StartCoroutine("cr_RegenHPConsume");
        attack_button.Init(attack_cd);
        jump_button.Init(jump_cd);

        // A creature dying with an eatable corpse can show the eat button, but EatableFound
        // ignores it unless the corpse is already in linked_ojects.
        MainConroller.Instance.spawn_controller.OnDeath += x =>
        {
            if (x.eatable_corpse) EatableFound(x);
        };
        Gain();
    }
    public void Gain()
    {
        // Scale changes only on mission level 0 with a player level from 1 to 21; otherwise the
        // current scale is left alone.
        if (StaticData.MissionLevel == 0 && StaticData.PlayerLevel > 0 && StaticData.PlayerLevel <= 21)
        {
            // If PlayerLevel is an integer the division truncates: levels 1 to 6 give 0.5, 7 to 13
            // give 0.75, 14 to 20 give 1.0 and 21 gives 1.25.
            Vector3 ourScale = Vector3.one * (0.5f + 0.25f * (StaticData.PlayerLevel / 7));
            trans.localScale = ourScale;
        }

        UiLevelText.text = StaticData.PlayerLevel.ToString();

    }

    private void EatableFound(IInterractable sender)
    {
        if (!linked_ojects.Contains(sender)) return;
        if (!(sender is Food) || !(sender as Food).enable_to_eat) return;
        FoodType type = (sender as Food).TypeOfFood;
        btn_eat_image.sprite = (type == FoodType.FoodEndless || type == FoodType.FoodSingle) ? eat_spr : drink_spr;

        // The sprite is still updated while something is carried; only showing the button is held
        // back.
        if (Grab != null && Grab.isGrap) return;
        btn_eat_image.gameObject.SetActive(true);
    }

    public Vector3 position { get { return trans.position; } }
    public PlayerStats Stats { get { return stats; } }

    private void OnTriggerStay(Collider col)
    {
        // Finds the first linked object whose MonoBehaviour has an Ally component and casts the
        // interactable itself to Ally; it runs on every physics step that any trigger is touched,
        // so the ally button can reappear after being hidden.
        Ally ally = (Ally)linked_ojects.FirstOrDefault(x => x.GetMB().GetComponent<Ally>() != null);
        if (ally) AllyFound(ally);
    }

    public void Jump()
    {
        anim.SetTrigger("Jump");
        Sounder.Instance.Play(jump_snd.name);
        // Velocity is set directly toward jump_target, so a farther target gives a faster launch.
        rb.velocity = (jump_target.position - trans.position) * jump_speed;
    }

    public void Attack()
    {
        // Each attack costs 5 energy; below that the button is disabled and nothing plays.
        if (stats.GetCurrentValue(StatType.energy) < 5)
        {
            attack_button.button.interactable = false;
            return;
        }
        else attack_button.button.interactable = true;
        stats.AddValue(StatType.energy, -5);

        // Targets the most recently entered enemy; the cast of a null result stays null.
        NPCBehaviour target = (NPCBehaviour)linked_ojects.FindLast(x => x.interractale_type == InterractableType.Enemy);
        anim.SetTrigger("Attack");
        Sounder.Instance.Play(attack_snd.name);
        // Animation and sound play even when no enemy is in range.
        if (target == null) return;

        // Damage comes from StaticData, not from the damage field or the local stats.
        int damage = StaticData.GetStatValue(StatType.damage);

        Debug.Log(damage);
        target.TakeDamage(damage);
        if (OnAttackEnemy != null) OnAttackEnemy(target);
    }

    public void Grap()
    {
        if (!grabing)
        {
            // Takes the most recently entered NPC that is an enemy or food; it must be wearable,
            // and a living enemy that is not material is refused.
            Grab = (NPCBehaviour)linked_ojects.FindLast(x => x is NPCBehaviour && (x.interractale_type == InterractableType.Enemy || x.interractale_type == InterractableType.Food));
            if (Grab == null) return;
            if (!Grab.isWearable) return;
            if (Grab.interractale_type == InterractableType.Enemy && !Grab.isDead && !Grab.isMaterial) return;
            // Expects the grabbed object to carry a Rigidbody, a BoxCollider and a
            // CapsuleCollider; physics and colliders are switched off so that the object follows
            // GrapTarget as a child without colliding with the player.
            Grab.gameObject.GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.None;
            Grab.gameObject.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.Discrete;
            grabing = true;
            Grab.TakeGrap();
            Grab.gameObject.GetComponent<BoxCollider>().enabled = false;
            Grab.gameObject.GetComponent<CapsuleCollider>().enabled = false;
            Grab.gameObject.GetComponent<Rigidbody>().useGravity = false;
            Grab.gameObject.GetComponent<Rigidbody>().isKinematic = true;
            // Attacking is blocked while carrying and re-enabled by Exempt.
            attack_button.button.interactable = false;
            attack_button.fill.enabled = true;
            Grab.enabled = false;
            Grab.gameObject.transform.position = GrapTarget.gameObject.transform.position;
            Grab.gameObject.transform.parent = GrapTarget.gameObject.transform;
            StartCoroutine(cr_OnTime(Grab));
            Debug.Log("Взял: " + Grab.name);
            btn_eat_image.gameObject.SetActive(false);
            if (OnTimeGrap != null) OnTimeGrap(Grab);
            if (OnGrap != null) OnGrap(Grab);
            Grab.isGrap = true;
        }
        else Exempt();
    }
    public IEnumerator cr_OnTime(NPCBehaviour enemy)
    {
        yield return new WaitForSeconds(0.5f);
    }
    /// <summary>
    /// Drops the carried object at the player's position and restores gravity, colliders and its
    /// behaviour; interpolation and continuous collision are restored only for non-material
    /// enemies.
    /// </summary>
    public void Exempt()
    {
        if (Grab == null) return;
        Grab.gameObject.GetComponent<BoxCollider>().enabled = true;
        Grab.gameObject.GetComponent<CapsuleCollider>().enabled = true;
        if (Grab.interractale_type == InterractableType.Enemy && !Grab.isMaterial)
        {
            Grab.anim.enabled = true;
            Grab.indicator.gameObject.SetActive(true);
            Grab.gameObject.GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.Interpolate;
            Grab.gameObject.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.Continuous;
        }
        Grab.gameObject.GetComponent<Rigidbody>().useGravity = true;
        Grab.gameObject.GetComponent<Rigidbody>().isKinematic = false;
        Grab.enabled = true;
        Grab.gameObject.transform.position = gameObject.transform.position;
        Grab.gameObject.transform.parent = null;
        Grab.enabled = true;
        Grab.TakeAbsolve();
        Grab.gameObject.transform.parent = null;
        attack_button.button.interactable = true;
        attack_button.fill.enabled = false;
        if (OnDrop != null) OnDrop(Grab);
        Grab.isGrap = false;
        grabing = false;

        // Clearing linked_ojects means eat, ally and attack targets become available again only as
        // the searcher reports objects entering.
        MainConroller.Instance.task_controller.StopCr();
        linked_ojects.Clear();
    }

    public void Sleep()
    {
        // Shows the sleep overlay and hides the joystick for 5 seconds, then advances the task
        // controller's sleep and adds the full maximum energy before restoring the UI.
        StartCoroutine("cr_sleepTime");
    }
    IEnumerator cr_sleepTime()
    {
        MainConroller.Instance.sleepImage.gameObject.SetActive(true);
        FindObjectOfType<MobileControlRig>().ShowStick(false);
        yield return new WaitForSeconds(5f);
        MainConroller.Instance.task_controller.Sleep();
        stats.AddValue(StatType.energy, stats.GetMaxValue(StatType.energy));
        MainConroller.Instance.sleepImage.gameObject.SetActive(false);
        MainConroller.Instance.sleepButton.gameObject.SetActive(false);
        FindObjectOfType<MobileControlRig>().ShowStick(true);
    }

    public void Eat()
    {
        // Expects at least one food in range and always eats the earliest one linked; every stat
        // pair of that food is applied before the type-specific effects.
        IInterractable[] food = linked_ojects.Where(x => x.interractale_type == InterractableType.Food).ToArray();

        Food next = (Food)food[0];
        foreach (StatValuePair pair in next.values) stats.AddValue(pair.type, pair.value);
        switch (next.TypeOfFood)
        {
            case FoodType.WaterSingle:
                Sounder.Instance.Play(drink_snd.name);
                // On mission level 4, drinking water completes the mission.
                if (StaticData.MissionLevel == 4) MainConroller.Instance.task_controller.CompleteMission();
                break;
            case FoodType.WaterEndless:
                Sounder.Instance.Play(drink_snd.name);
                stats.AddValue(StatType.energy, 100);
                if (StaticData.MissionLevel == 4) MainConroller.Instance.task_controller.CompleteMission();
                next.Eated();
                break;
            case FoodType.FoodSingle:
                if (linked_ojects.Count == 1) btn_eat_image.gameObject.SetActive(false);
                next.Eated();
                // Only single-use food leaves linked_ojects after eating; endless food stays and
                // can be eaten again.
                linked_ojects.Remove(next);
                Sounder.Instance.Play(eat_snd.name);
                break;
            case FoodType.FoodEndless:
                Sounder.Instance.Play(eat_snd.name);
                break;
        }
        anim.SetTrigger("Event");
        // food was counted before removal, so with two foods linked, eating a single one keeps the
        // button visible for the other; endless water always keeps it visible.
        btn_eat_image.gameObject.SetActive(food.Length > 1);
        if (next.TypeOfFood == FoodType.WaterEndless) btn_eat_image.gameObject.SetActive(true);
    }
    /// <summary>
    /// A non-ally offers recruiting and an ally without a child offers breeding, each shown as a
    /// button when allowed or otherwise as a level popup; an ally that already has a child is
    /// ignored.
    /// </summary>
    private void AllyFound(Ally ally)
    {
        if (ally.ally && ally.child_flag) return;
        if (!ally.ally)
        {
            if (StaticData.ally_info.AllyAllowed)
            {
                btn_ally_image.sprite = ally_spr;
                btn_ally_image.gameObject.SetActive(true);
            }
            else if (ally_info_popup_enable && StaticData.ally_info.AllyCapacity < StaticData.ally_info.levels_to_ally.Length)
            {
                MainConroller.Instance.popup.Show(string.Format("You must be at lest level {0} to get a new ally", StaticData.ally_info.NextAllyLevel));
                StartCoroutine("cr_AllyPopupInfoTimer");
            }
        }
        else
        {
            if (StaticData.ally_info.ChildAllowed)
            {
                btn_ally_image.sprite = baby_spr;
                btn_ally_image.gameObject.SetActive(true);
            }
            else if (ally_info_popup_enable && StaticData.ally_info.ChildCapacity < StaticData.ally_info.levels_to_child.Length)
            {
                // On mission level 11 the breed popup is never shown.
                if (StaticData.MissionLevel == 11) return;
                MainConroller.Instance.popup.Show(string.Format("You must be at lest level {0} to breed", StaticData.ally_info.NextChildLevel));
                StartCoroutine("cr_AllyPopupInfoTimer");
            }
        }
    }

    public void AddAlly()
    {
        // Expects an ally in range, because First throws when there is none.
        Ally ally = (Ally)linked_ojects.First(x => x.interractale_type == InterractableType.Ally);
        if (!ally.ally)
        {
            ally.AddToHerd();
            StaticData.ally_info.AllyCount++;
        }
        else
        {
            MakeBaby(ally);
            StaticData.ally_info.ChildCount++;
        }
        btn_ally_image.gameObject.SetActive(false);
    }

    public Ally MakeBaby(Ally ally)
    {
            // Setting child_flag on the parent makes AllyFound ignore it afterwards, so each ally
            // breeds once.
            ally.child_flag = true;
            GameObject clone = Instantiate(ally.prefab);
            // The child appears 5 world units along the x axis from the player, shares the
            // parent's transform parent, is half the prefab's scale and joins the herd at once.
            clone.transform.position = position + Vector3.right * 5;
            clone.transform.SetParent(ally.transform.parent);
            clone.transform.localScale = clone.transform.localScale * 0.5f;
            clone.name = "Child";
            Ally c = clone.GetComponent<Ally>();
            c.AddToHerd();
            c.child_flag = true;
            return c;
    }

    private void FixedUpdate()
    { }
    private void AirMotion(float motionSpeed)
    {
        if (motionSpeed == 0) motionSpeed = inertia.y;

        float upSpeed = playerHeight.Value * base_speed * Time.fixedDeltaTime * 20;
    }
    private void GroundMotion(float motionSpeed)
    {
        anim.SetBool("IsGrounded", true);

        playerAirMotionAudioSource.mute = true;
        playerMotionAudioSource.mute = motionSpeed == 0;
        anim.SetFloat("Speed", Mathf.Abs(motionSpeed / base_speed));
        playerMotionAudioSource.pitch = Mathf.Clamp(motionSpeed / base_speed, 0.65f, 1f);
        // Height comes from the slider, so a slider value of 0 keeps the player level while it
        // moves.
        trans.Translate(0f, playerHeight.Value * base_speed * Time.fixedDeltaTime * 20, motionSpeed);
    }

    /// <summary>
    /// Moves the value toward zero by fixedDeltaTime times the coefficient per call and snaps it to
    /// 0 once its rounded size is 0.1 or less; for example 2 with a coefficient of 10 and a step of
    /// 0.02 becomes 1.8. It is called from Update, so the step per frame does not depend on frame
    /// time.
    /// </summary>
    private float CalculateMotionInertia(float inertiaMotion, float coefficient)
    {
        if (Math.Abs(Math.Round(inertiaMotion, 2)) > 0.1)
        {
            if (inertiaMotion > 0)
            {
                inertiaMotion -= Time.fixedDeltaTime * coefficient;
            }
            else
            {
                inertiaMotion += Time.fixedDeltaTime * coefficient;
            }
        }
        else
        {
            inertiaMotion = 0;
        }
        return inertiaMotion;
    }

    private void Motion()
    {

        step_snd.mute = motion_speed == 0;
        // At full forward speed the step pitch is 1.5 and the animation speed is 1.2; while
        // standing still steps are muted and the animation speed is clamped up to 0.3.
        step_snd.pitch = Mathf.Clamp((motion_speed / base_speed) * 1.5f, 0.1f, 2f);

        trans.Translate(0f, 0f, motion_speed * Time.deltaTime);
        anim.SetBool("Moving", joystic_value.x != 0 || joystic_value.y != 0);
        anim.SetFloat("Speed", Mathf.Clamp((motion_speed / base_speed) * 1.2f, 0.3f, 2f));
        // During the Attack1 state the animation speed is forced to 1, whatever the movement.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1"))
        {
            anim.SetFloat("Speed", 1);
        }
        SetSpeedOfAnimation();
    }

    private void SetSpeedOfAnimation()
    {
    }

    private void Rotation()
    {
        float direction = joystic_value.x;
        // Input inside a 0.5 dead zone does nothing; beyond it 0.3 is taken off, so a full push of
        // 1 turns at 0.7 times rotation_speed degrees per second and 0.6 turns at 0.3 times.
        if ((direction != 0) && (Mathf.Abs(direction) > 0.5))
        {
            if (direction > 0) direction -= 0.3f;
            else direction += 0.3f;
            trans.Rotate(0f, rotation_speed * direction * Time.deltaTime, 0f);
        }
    }

    private void Update()
    {
        joystic_value.Set(CrossPlatformInputManager.GetAxis("Horizontal"), CrossPlatformInputManager.GetAxis("Vertical"));
        float motion_value = joystic_value.y;
        motion_speed = 0;
        // Forward speed scales base_speed by the multiplier, for example an axis of 0.5 with
        // base_speed 4 gives 2; backward uses back_speed instead. Movement uses motion_speed, not
        // the decayed inertia.
        if (motion_value > 0)
        {
            motion_speed = motion_value * base_speed * speed_multipler;
            inertia.y = motion_speed;
        }
        if (motion_value < 0)
        {
            motion_speed = motion_value * back_speed;
            inertia.y = motion_speed;
        }
        inertia.y = CalculateMotionInertia(inertia.y, inertiaCoefficient);
        Motion();
        Rotation();
    }

    public bool IsGrounded { get { return isGrounded; } set { isGrounded = value; } }

    void OnCollisionEnter(Collision collision)
    {
        if (!jumping) return;
        jumping = false;
    }

    private void Interractable_Enter(IInterractable interractable)
    {
        // Duplicates are ignored, but the button checks still run for an object that is already
        // linked.
        if (!linked_ojects.Contains(interractable))
            linked_ojects.Add(interractable);
        if (interractable.interractale_type == InterractableType.Food)
        {
            EatableFound(interractable);
        }
        if (interractable.interractale_type == InterractableType.Ally)
        {
            AllyFound((Ally)interractable);
        }
    }

    private void Interractable_Exit(IInterractable interractable)
    {
        if (linked_ojects.Contains(interractable))
            linked_ojects.Remove(interractable);
        if (interractable.interractale_type == InterractableType.Food)
        {
            // A button is hidden only when no object of its type remains in range.
            if (linked_ojects.FindAll(x => x.interractale_type == InterractableType.Food).Count == 0)
                btn_eat_image.gameObject.SetActive(false);
        }
        if (interractable.interractale_type == InterractableType.Ally)
        {
            if (linked_ojects.FindAll(x => x.interractale_type == InterractableType.Ally).Count == 0)
                btn_ally_image.gameObject.SetActive(false);
        }
    }

    IEnumerator cr_AllyPopupInfoTimer()
    {
        ally_info_popup_enable = false;
        yield return new WaitForSeconds(ally_info_popup_delay);
        ally_info_popup_enable = true;
    }
    private void UpdateIndicator(StatType type, int val)
    {
        if (type == StatType.armor || type == StatType.damage || type == StatType.regenHp) return;
        // Indicators take the fraction of the maximum, for example 30 of 100 health gives 0.3.
        indicators[type].Value = (float)val / stats.GetMaxValue(type);
    }
    IEnumerator cr_RegenHPConsume()
    {
        WaitForSeconds w8 = new WaitForSeconds(1f);
        while (true)
        {
            yield return w8;
            // While hunger is at least 50, each second heals one hundredth of the StaticData
            // health using integer division: a maximum of 150 heals 1, and below 100 nothing is
            // healed.
            if (stats.GetCurrentValue(StatType.hunger) >= 50)
            {
                stats.AddValue(StatType.health, StaticData.GetStatValue(StatType.health) / 100);
            }
        }
    }
    IEnumerator cr_HungerConsume()
    {
        WaitForSeconds w8 = new WaitForSeconds(hunger_consume_time);
        while (true)
        {
            yield return w8;
            // Once hunger is at 0, each tick costs out_of_food_damage health through AddValue,
            // which skips the armor reduction in TakeDamege.
            if (stats.GetCurrentValue(StatType.hunger) == 0)
            {
                stats.AddValue(StatType.health, -out_of_food_damage);
                indicators[StatType.hunger].Panic = true;
            }
            else
            {
                stats.Decriment(StatType.hunger);
                indicators[StatType.hunger].Panic = false;
            }

        }
    }
    IEnumerator cr_EnergyConsume()
    {
        WaitForSeconds w8 = new WaitForSeconds(energy_consume_time);
        while (true)
        {
            yield return w8;
            // Energy recovers 5 per interval only while above 15; at 15 or below it refills only
            // through sleep or water.
            if (stats.GetCurrentValue(StatType.energy) > 15)
            {
                stats.AddValue(StatType.energy, 5);
            }
        }
    }
    public void StatIncreased(StatType s_type)
    {
        // Sets the new maximum first, then fills the current value to it.
        stats.SetMaxValue(s_type, StaticData.GetStatValue(s_type));
        stats[s_type] = StaticData.GetStatValue(s_type);
    }

    public void TakeDamege(int dmg, NPCBehaviour sender = null)
    {
        int armor = StaticData.StatLevels[StatType.armor];

        // Armor gives a rounded percentage of 6a/(1+0.06a); armor 5 gives 0.3/1.3, about 23
        // percent, so a hit of 20 becomes 20 minus 4.6, rounded to 15.
        float percentArmor = Mathf.Round((0.06f * armor / (1f + 0.06f * armor)) * 100);

        int damage = System.Convert.ToInt16(Mathf.Round((dmg - (dmg / 100f) * percentArmor)));

        stats[StatType.health] -= damage;
        if (stats[StatType.health] <= 0) Death();
        if (sender != null && OnAttackEnemy != null) OnAttackEnemy(sender);
        damage_popup.Show();
    }

    public void Revival()
    {
        // Health refills to its maximum before the dead screen is hidden and play resumes.
        stats[StatType.health] = Stats.GetMaxValue(StatType.health);
        playerMotionAudioSource.mute = false;
        step_snd.mute = false;
        MainConroller.Instance.dead_screen.SetActive(false);
        MainConroller.Instance.Play(true);
    }

    public void Death()
    {
        // Motion sounds are muted and the game is paused until Revival restores them.
        playerMotionAudioSource.mute = true;
        step_snd.mute = true;
        MainConroller.Instance.dead_screen.SetActive(true);
        MainConroller.Instance.achievement_controller.CheckCountDead();
        MainConroller.Instance.Pause();
        MIBEVO_Show.Instance.ShowNow();
    }
}
