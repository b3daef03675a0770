/*
 * Locks a button for a cooldown set by Init and shows the time left through an image's fill
 * amount.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CD_Button : MonoBehaviour
{
    public Button button;
    public Image fill;
    float time;

    /// <summary>
    /// Must be called before StartCD; with 0, the timer loop never runs and the button is
    /// re-enabled at once.
    /// </summary>
    public void Init(float cd)
    {
        time = cd;
    }

    public void StartCD()
    {
        button.interactable = false;
        fill.enabled = true;
        fill.fillAmount = 1;
        StartCoroutine("cr_Timer");
    }

    IEnumerator cr_Timer()
    {
        float sec = time;
        while(sec > 0)
        {
            sec -= Time.deltaTime;
            // Fill runs from 1 down to 0; e.g. a 3 s cooldown with 1.5 s left gives 0.5.
            fill.fillAmount = sec / time;
            yield return null;
        }
        button.interactable = true;
        fill.enabled = false;
    }
}
