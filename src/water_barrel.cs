/*
 * Water barrel that, once used, hides itself, stops colliding and drops its tag for time seconds,
 * then comes back tagged as water.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class water_barrel : MonoBehaviour {

    public bool global_water = false;
    public int time = 30;
    public bool enable = true;

    public void Use()
    {
        enable = false;
        StartCoroutine("wait");
    }
    IEnumerator wait()
    {
        MeshRenderer rend = this.GetComponent<MeshRenderer>();
        Collider col = this.GetComponent<Collider>();
        rend.enabled = false;
        col.enabled = false;
        // While untagged it no longer matches the water tag.
        this.tag = "Untagged";
        // WaitForSeconds uses scaled time, so the wait doesn't advance while Time.timeScale is 0.
        yield return new WaitForSeconds(time);
        rend.enabled = true;
        col.enabled = true;
        this.tag = "water";
    }
}
