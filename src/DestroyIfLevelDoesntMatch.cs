/*
 * Removes its GameObject at Start unless StaticData.MissionLevel equals levelNumber.
 */
using UnityEngine;

public class DestroyIfLevelDoesntMatch : MonoBehaviour {
    public int levelNumber;
	// Use this for initialization
	void Start () {
	    if(StaticData.MissionLevel != levelNumber)
        {
            Destroy(gameObject);
        }
	}
}
