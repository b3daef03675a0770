/*
 * After a 1.3-second wait, the death coroutine moves every object in allys to StartPos; Start and
 * Update are empty.
 */
using System.Collections;
using UnityEngine;

public class AllayManager : MonoBehaviour {


    GameObject[] allys;

    public Transform StartPos;
    public GameObject hChild = null;


    void Start()
    {

    }


    void Update()
    {

    }


    IEnumerator death()
    {

        yield return new WaitForSeconds(1.3f);

        for (int i = 0; i < allys.Length; i++)
        {
            allys[i].transform.position = StartPos.position;
        }

    }
}
