/*
 * Places a trigger sphere using parallel position and radius arrays indexed by mission id. It
 * tracks whether the Player-tagged object is inside and raises OnZoneReached on entry. A radius of
 * 0 means no zone: the collider is off, correct_zone is true and the arrow is hidden.
 */
using System;
using UnityEngine;

public class TaskAuxScript : MonoBehaviour
{
	public Transform arrow;

	public event Action OnZoneReached;

	public bool correct_zone;

	public Transform[] positions;
	public float[] radiuses;
	public string[] special_names;

	int ID;

	Vector3 tmpVect3 = new Vector3();

	public void SetMission(int id)
	{
		this.ID = id;
		if (this.radiuses[id] == 0f)
		{
			base.GetComponent<SphereCollider>().enabled = false;
			this.correct_zone = true;
			this.arrow.gameObject.SetActive(false);
		}
		else
		{
			base.GetComponent<SphereCollider>().enabled = true;
			base.transform.position = this.positions[id].position;
			base.GetComponent<SphereCollider>().radius = this.radiuses[id];
			this.correct_zone = false;
			this.arrow.gameObject.SetActive(true);
		}
	}
	
	private void OnTriggerEnter(Collider col)
	{
		if (col.tag != "Player")
		{
			return;
		}
		this.correct_zone = true;
		if (this.OnZoneReached != null)
		{
			this.OnZoneReached();
		}
	}
	

	private void OnTriggerExit(Collider col)
	{
		if (col.tag != "Player")
		{
			return;
		}
		this.correct_zone = false;
	}


	private void Update()
	{
		// ID is 0 until SetMission runs, so radiuses needs an entry at 0 from the start.
		if (this.radiuses[this.ID] == 0f)
		{
			return;
		}
		this.arrow.LookAt(base.transform);
		this.tmpVect3 = this.arrow.eulerAngles;
		// Pitch is forced to 60 degrees after LookAt aims the arrow.
		this.tmpVect3.x = 60f;
		this.arrow.eulerAngles = this.tmpVect3;
	}
	
	/// <summary>
	/// Moves the zone without touching ID or the arrow, so Update keeps the previous mission's
	/// radius check.
	/// </summary>
	public void DebugActivateTask(int id)
	{
		print(string.Format("ID: {0}, Position: {1}, Radius: {2}, Special: {3}", new object[]
		{
			id,
			(this.radiuses[id] != 0f) ? this.positions[id].position.ToString() : "-",
			(this.radiuses[id] != 0f) ? this.radiuses[id].ToString() : "-",
			this.special_names[id]
		}));
		base.GetComponent<SphereCollider>().enabled = true;
		base.transform.position = this.positions[id].position;
		base.GetComponent<SphereCollider>().radius = this.radiuses[id];
		this.correct_zone = false;
	}
}
