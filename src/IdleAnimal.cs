using UnityEngine;

public class IdleAnimal : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{
		GetComponent<Animator>().SetBool("Stand", true);
	}

}
