/*
 * Makes a creature turn toward and walk after a target: first the player, then the collider of any
 * trigger tagged Mother that it enters. Every second a coroutine picks the move speed from the
 * squared distance, and FixedUpdate turns the creature and moves it forward at that speed each
 * physics step. After it reaches the Mother trigger, a second coroutine waits until the creature
 * is close enough and then schedules mission completion three seconds later.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;



public class FollwingAnimals : MonoBehaviour
{   


	/// <summary>
	/// This is compared with a squared distance, so it holds the squared stopping radius: 25 means
	/// the creature halts within 5 units.
	/// </summary>
	public float Sqr_Range;
	public float move_speed;
    

    public bool out_of_range_ = false;
	/// <summary>
	/// Setting this also drives the Walk animator flag, so write the property rather than the
	/// backing field when the animation must follow.
	/// </summary>
	public bool out_of_range
	{
		get
		{
			return out_of_range_;
		}

		set
		{
			out_of_range_ = value;

			anim.SetBool("Walk", out_of_range_);
		}
	}
	public float distance;
	public float rotation_speed = 2f;

	Transform myTransform;
	public Transform MyTransform
	{
		get
		{
			if (myTransform == null)
			{
				myTransform = GetComponent<Transform>();
			}

			return myTransform;
		}
	}
	
	public Animator anim;

	public Transform target;

	Quaternion target_rotation;

    public bool TofindMother = false;


    // Use this for initialization
    void Start()
	{
		target = MainConroller.Instance.player.transform;
		StartCoroutine(cr_CheckRange());
		move_speed = MainConroller.Instance.player.base_speed;
		MainConroller.Instance.radar.AddToRadar(MyTransform);
	}

	IEnumerator cr_CheckRange()
	{
		WaitForSeconds wait = new WaitForSeconds(1f);

		while (true)
		{
			yield return wait;

			if (!TofindMother)
			{
                distance = Vector3.SqrMagnitude(target.position - myTransform.position);

                anim.SetBool("Idle", !(distance > Sqr_Range));

				if (distance > Sqr_Range)
				{
					move_speed = MainConroller.Instance.player.base_speed;
				}

				else
				{
					move_speed = 0f;
				}
			}
		}

	}
	void FixedUpdate()
	{
		target_rotation = Quaternion.LookRotation(target.position - MyTransform.position);

		// Keeps only the yaw, so the creature never tilts up or down toward a target above or
		// below it.
		target_rotation = Quaternion.Euler(0f, target_rotation.eulerAngles.y, 0f);

		MyTransform.rotation = Quaternion.Slerp(MyTransform.rotation, target_rotation, Time.fixedDeltaTime * rotation_speed);

		MyTransform.rotation = Quaternion.Euler(0f, MyTransform.eulerAngles.y, 0f);

		MyTransform.Translate(0f, 0f, move_speed * Time.fixedDeltaTime);


	}

	void OnTriggerEnter(Collider coll)
    {
		if (coll.gameObject.CompareTag("Mother"))
		{
			TofindMother = true;
			target = coll.transform;
			StopCoroutine(cr_CheckRange());
			StartCoroutine(cr_Check());
			

        }
    }

	void OnCollisionStay(Collision coll)
	{
		if (coll.gameObject.CompareTag("Player"))
		{
		}
	}

	IEnumerator  cr_Check()
	{

		Debug.Log("Check");
		anim.SetBool("Walk", true);

		// Waits each frame until the squared distance drops to (move_speed / rotation_speed)
		// squared plus 1. With speed 4 and rotation 2 that is 5, about 2.24 units.
		while (Vector3.SqrMagnitude(target.position - transform.position) > move_speed / rotation_speed * (move_speed / rotation_speed) + 1f)
        {
			Debug.Log("Checking");
			yield return null;
		}

		Invoke("inv_Complete", 3f);
	}

	void inv_Complete()
	{
		Debug.Log("inv_Complete");
		MainConroller.Instance.task_controller.CompleteMission();


	}
}
