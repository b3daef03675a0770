/*
 * Runs the current mission. SetTask copies a template from tasks, resets the progress box and, for
 * zone tasks, moves this object's trigger sphere to the task point. Handlers attached in Init
 * count bot deaths, eaten bots and timed grabs against the task's key and remaining value.
 * Progress shows done out of total_req and raises OnComplete when nothing remains, while trigger
 * entry completes reach, bring, take and grab tasks. correct_zone, set by the trigger callbacks,
 * gates counting for zone tasks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TaskController : MonoBehaviour
{
	public Task current_task;
	
	public List<Task> tasks;
	
	public MissionBox task_box;
	
	public Transform arrow;

	public MissionPoints MP;

	public TextAsset TaskText;
	public SetObjActiveOnLevel SOAOL;

	public Text timerText;

	public bool isTimer = false;

	public float timer;

	private BotController BC;

	private Vector3 tmpVect3;

	private int total_req;
	
	public bool correct_zone;

	public InputField lvlFiled;

	public event Action OnComplete;
	

	public void CompleteMission()
	{
		// OnComplete is invoked without a null check, so it needs a subscriber before 70
		// experience is added.
		OnComplete();  // Tо что вызываеться, после компита миссии.
		StaticData.AddExp(70);
	}

	/// <summary>
	/// Must run before SetTask, which uses the BC reference assigned at the end here.
	/// </summary>
	public void Init()
	{
		BotController.Instance.OnDeath += delegate(NPCBehaviour obj)
		{
			if (current_task.action_req == TaskAction.Kill || current_task.action_req == TaskAction.Save)
			{
				for (int i = 0; i < obj.task_key.Length; i++)
				{
					// The "all" key counts any kill; a bot carrying several matching keys is
					// counted once.
					if (obj.task_key[i] == this.current_task.task_key_value.task_key || this.current_task.task_key_value.task_key == "all")
					{
						// A bot counts only while some remain and, for zone tasks, only while the
						// player is in the zone; a counted bot is released for destruction.
						if (this.current_task.task_key_value.value > 0)
						{
							if (this.current_task.ZoneReq && this.correct_zone || !this.current_task.ZoneReq)
							{
								this.current_task.task_key_value.value--;
								obj.dontDestroy = false;
								this.Progress();
								break;
							}
						}
					}
				}
			}
			// KillThemAll counts every death regardless of key or zone.
			if ((current_task.action_req == TaskAction.KillThemAll) && (current_task.task_key_value.value > 0))
			{
				current_task.task_key_value.value--;
				Progress(); 

			}
		};

		BotController.Instance.OnEated += delegate(NPCBehaviour obj)
		{
			if (this.current_task.action_req == TaskAction.Eat)
			{
				Task.TaskKeyValuePair taskKeyValuePair;
				try
				{
					taskKeyValuePair = this.current_task.task_key_value;
				}
				catch (InvalidOperationException)
				{
					taskKeyValuePair = null;
				}
				if (taskKeyValuePair != null && taskKeyValuePair.value > 0)
				{
					// Inside the zone, or with no zone, any eaten bot counts, and the point moves
					// to another bot with the key so the zone follows a new target.
					if (this.current_task.ZoneReq && this.correct_zone || !this.current_task.ZoneReq)
					{
						taskKeyValuePair.value--;
						if (taskKeyValuePair.value > 0)
						{
							this.current_task.point = BotController.Instance.FindWithKey(taskKeyValuePair.task_key).transform;
						}
						this.Progress();
					}
					else if (!this.correct_zone)
					{
						if (!obj.task_key.Contains(taskKeyValuePair.task_key))
						{
							return;
						}
						taskKeyValuePair.value--;
						if (taskKeyValuePair.value > 0)
						{
							this.current_task.point = BotController.Instance.FindWithKey(taskKeyValuePair.task_key).transform;
						}
						this.Progress();
					}
				}
				else if (taskKeyValuePair != null && taskKeyValuePair.task_key == string.Empty && taskKeyValuePair.value > 0)
				{
					taskKeyValuePair.value--;
					this.Progress();
				}
			}
		};

		PlayerController.Instance.OnTimeGrap += delegate(NPCBehaviour obj)
		{
			if (obj == null)
			{ return; }
			if (this.current_task.action_req == TaskAction.TimeGrap)
			{
				Debug.Log("Зашеллллл");
				isTimer = true;
				timerText.gameObject.SetActive(true);
				// Started by name so StopCr can stop it by name. The value is in minutes, so 3
				// sets a 180-second display timer.
				StartCoroutine("CheckCountTime", current_task.task_key_value.value);
				timer = current_task.task_key_value.value * 60;
			}
		};

		this.BC = MainConroller.Instance.spawn_controller;
	}

	/// <summary>
	/// Every 60 seconds lowers the remaining value and reports progress; after time ticks it
	/// reaches 0 and Progress completes the task.
	/// </summary>
	IEnumerator CheckCountTime(int time)
	{
		while (time != 0)
		{
			yield return new WaitForSeconds(60);
			current_task.task_key_value.value--;
			Progress();
			time--;
		}
	}

	public void StopCr()
	{
		isTimer = false;
		timerText.gameObject.SetActive(false);
		StopCoroutine("CheckCountTime");
		Debug.Log("Stooop");
	}

	/// <summary>
	/// Only the minutes and seconds parts are shown, so 3725 seconds displays as 02:05.
	/// </summary>
	string FormatTime(double seconds)
	{
		TimeSpan t = TimeSpan.FromSeconds(seconds);

		return string.Format("{0:D2}:{1:D2}",t.Minutes,t.Seconds);
	}

	public void Sleep()
	{
		if (current_task.action_req == TaskAction.Sleep)
		{
			CompleteMission();
		}
	}

	public void ItemEated(Food obj)
	{
		if (current_task.action_req == TaskAction.Eat)
		{
			Task.TaskKeyValuePair taskKeyValuePair = current_task.task_key_value;
			if (taskKeyValuePair != null && taskKeyValuePair.value > 0)
			{
				if (current_task.ZoneReq && correct_zone || !current_task.ZoneReq)
				{
					taskKeyValuePair.value--;
					Progress();
				}
			}
		}
	}

	public void SetTask(int ID)
	{
		// Stopped first so only one follow loop runs after a task change.
		StopCoroutine("cr_FollowDestination");
		current_task = new Task(tasks[ID]);

		// Captured before any counting, since Progress computes done as total_req minus the
		// remaining value.
		total_req = current_task.TotalReq;

		task_box.SetText(current_task.description);

		// Reach, Bring and the first task hide the count. Others show 0 of total, and one with
		// TotalReq 0 completes at once through Progress.
		if (current_task.action_req == TaskAction.Reach || ID == 0 || current_task.action_req == TaskAction.Bring)  
		{
			task_box.HideProgress();
		}
		else
		{
			Progress();
		}
		
		if (current_task.point == null)
		{
			// Without a point, a bot with the task key is spawned and kept from destruction until
			// counted.
			NPCBehaviour npcb = BC.Spawn(current_task.task_key_value.task_key);
			npcb.dontDestroy = true;
		}

		if (current_task.ZoneReq)
		{
			base.GetComponent<SphereCollider>().radius = current_task.radius;
			base.transform.position = current_task.point.position;
			StartCoroutine("cr_FollowDestination");
			arrow.gameObject.SetActive(true);
		}

		MainConroller.Instance.popup.Show(current_task.description);
	}

	public Task Current_task
	{
		get
		{
			return this.current_task;
		}
	}

	/// <summary>
	/// Once a second re-centers the sphere on point while any count remains, since eating can move
	/// point to another bot.
	/// </summary>
	IEnumerator cr_FollowDestination()
	{
		for (;;)
		{

			if (current_task != null && current_task.TotalReq != 0)
			{
				transform.position = current_task.point.position;
			}

			if (null != arrow)
			{
				arrow.gameObject.SetActive(current_task.ZoneReq && !correct_zone);
			}

			yield return new WaitForSeconds(1);
		}
	}

	private void Update()
	{
		if (isTimer && timer >= 0)
		{
			timer -= Time.deltaTime;
			timerText.text = FormatTime(timer);
		}

		if (!current_task.ZoneReq)
		{
			this.arrow.gameObject.SetActive(false);
			return;
		}
		this.arrow.LookAt(base.transform);
		this.tmpVect3 = this.arrow.eulerAngles;
		// Adds a 90-degree pitch to the LookAt result so the arrow model tilts toward the zone.
		this.tmpVect3.x += 90f;
		this.arrow.eulerAngles = this.tmpVect3;
		this.arrow.gameObject.SetActive(current_task.ZoneReq && !this.correct_zone);
	}

	private void OnTriggerEnter(Collider trigger)
	{
		if (trigger.tag == "Player")
		{
			Debug.Log("ENTER PLAYER");
			correct_zone = true;

			// Reach and Bring complete on entry; Take also needs this zone to sit at takePoint.
			if (current_task.action_req == TaskAction.Reach || current_task.action_req == TaskAction.Bring)
			{
				if (OnComplete != null)
				{
					OnComplete();
				}
			}
			else if (current_task.action_req == TaskAction.Take && TaskPointMathes)
			{
				if (OnComplete != null)
				{
					OnComplete();
				}
			}

			// While grabbing, Grap completes when the held object is not edible and GrapEat when
			// it is.
			if (MainConroller.Instance.player.grabing)			{

				Debug.Log("Ваууууу");
			    correct_zone = true;

                if (current_task.action_req == TaskAction.Grap && !MainConroller.Instance.player.Grab.isEat)
                {
                    if (OnComplete != null)
                    {
                        OnComplete();
                    }
                }

                if (current_task.action_req == TaskAction.GrapEat && MainConroller.Instance.player.Grab.isEat)
                {
                    if (OnComplete != null)
                    {
                        OnComplete();
                    }
                }
			}
		}
        


	}

    private bool TaskPointMathes 
	{
		get
		{
			// Each axis is compared with Mathf.Approximately, so this holds only when the zone
			// center and takePoint coincide.
			return Mathf.Approximately(current_task.takePoint.position.x, transform.position.x)
                && Mathf.Approximately(current_task.takePoint.position.y, transform.position.y)
                && Mathf.Approximately(current_task.takePoint.position.z, transform.position.z) == true;		
		}
	
	}

	private void OnTriggerExit(Collider trigger)
	{
		if (trigger.tag != "Player")
		{
			return;
		}
		correct_zone = false;
		Debug.Log(Current_task.action_req);
	}

	public void Progress()
	{
		// With total 5 and 2 remaining, this shows 3/5; OnComplete fires on each call where
		// remaining is 0 and a listener exists.
		int remaining = this.current_task.TotalReq;
		this.task_box.SetProgress(this.total_req - remaining, this.total_req);
		if (remaining == 0 && this.OnComplete != null)
		{
			this.OnComplete();
		}
	}

	void OnDrawGizmos()
	{
		if (current_task != null)
		{
			Gizmos.color = new Color(255, 0, 0, 0.1F);
			Gizmos.DrawSphere(transform.position, current_task.radius);
		}
	}

	public void TelepotFromMissionTarget()
	{
		if (Current_task.point == null)
			return;
		// Places the player along world +z from the point by twice the radius plus capsule height,
		// then faces the point; radius 3 and height 2 give 8 units.
		Vector3 pos = Vector3.zero;
		pos.z = 2*Current_task.radius + PlayerController.Instance.GetComponent<CapsuleCollider>().height;
		PlayerController.Instance.transform.position = Current_task.point.position + pos;
		PlayerController.Instance.transform.LookAt(Current_task.point);
	}
}
