/*
 * Once AddToHerd marks it as an ally, it turns toward its target each frame and walks forward
 * while a range check says it is too far. The target is the player until the player attacks an
 * enemy; then it faces that enemy for agrro_time seconds before returning to the player. A
 * coroutine rechecks range every 0.1 s, using the follow range while following and the attack
 * range while fighting, and feeds the animator's AttackRange flag. Damage lands through an
 * animation event.
 */
using System;
using System.Collections;
using UnityEngine;

public class Ally : MonoBehaviour, IInterractable
{
    public bool ally;
    public bool child_flag;

    public float move_speed;
    public float rotation_speed = 1;
    public int damage;
    /// <summary>
    /// These are squared distances, compared with SqrMagnitude: an attack range of 3 units is
    /// entered as 9.
    /// </summary>
    public float attack_range_sqr;
    public float follow_range_sqr;
    public float agrro_time;
    public float attack_cd;

    public Animator anim;
    public AnimationEventRef anim_event;

    public GameObject prefab;

    private float current_attack_cd;
    private float current_agrro_time;

    private NPCBehaviour enemy;
    public bool AttackingEnemy { get { return enemy != null; } }

    private PlayerController player;
    private Transform target;

    private bool out_of_range;

    public event Action<Ally> OnTame;

    public void AddToHerd()
    {
        ally = true;
        player = PlayerController.Instance;
        // The first enemy is kept until the aggro timer clears it; attacks on other enemies only
        // reset the timer.
        player.OnAttackEnemy += (obj) =>
        {
            if (enemy == null)
            {
                enemy = obj;
            }

            target = enemy.transform;
            anim.SetBool("Agrro", true);
            current_agrro_time = agrro_time;

        };

        if(OnTame != null)
        {
            OnTame(this);
        }

        // AE_Attack becomes slot one, so the attack clip's event must call Method1.
        anim_event.Init(new Action[] { AE_Attack });
        StartCoroutine("cr_CheckRange");
    }

    public void MakeBaby()
    {
        child_flag = true;
    }

    private void Update()
    {
        if (!ally)
        {
            return;
        }

        CheckAgrroTimer();
        CheckAttackTimer();


        Quaternion target_rotation = Quaternion.LookRotation(target.position - transform.position);
        // Only the yaw is kept, so the ally stays upright even when the target is higher or lower.
        target_rotation = Quaternion.Euler(0, target_rotation.eulerAngles.y, 0);
        transform.rotation = Quaternion.Slerp(transform.rotation, target_rotation, Time.deltaTime * rotation_speed);
        transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);

    }

    private void CheckAgrroTimer()
    {
        if(current_agrro_time > 0)
        {
            current_agrro_time -= Time.deltaTime;
        }
        else
        {
            enemy = null;
            target = player.transform;
            anim.SetBool("Agrro", false);
        }
    }

    private void CheckAttackTimer()
    {
        if(current_attack_cd > 0)
        {
            current_attack_cd -= Time.deltaTime;
        }
        else
        {
            anim.SetTrigger("AttackEnable");
        }
    }

    private void AE_Attack()
    {
        if (!AttackingEnemy) return;

        enemy.TakeDamage(damage);
        current_attack_cd = attack_cd;
    }

    IEnumerator cr_CheckRange()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);

            if (!ally)
            {
                continue;
            }

            out_of_range = Vector3.SqrMagnitude(target.position - transform.position) > (!AttackingEnemy ? follow_range_sqr : attack_range_sqr);

            anim.SetBool("AttackRange", !out_of_range);

        }

    }

    private void FixedUpdate()
    {
        if (target == null) return;

        if (out_of_range)
        {
            // Movement is along local forward, so it heads wherever Update has turned it.
            transform.Translate(0, 0, move_speed * Time.fixedDeltaTime);
        }

    }

    public MonoBehaviour GetMB()
    {
        return this;
    }

    public InterractableType interractale_type
    {
        get { return InterractableType.Ally; }
    }
}
