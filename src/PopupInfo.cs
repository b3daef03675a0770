/*
 * Shows a text label in full white for show_time seconds, fades its alpha to zero over flash_time,
 * then hides itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PopupInfo : MonoBehaviour
{
    public Text label;
    public float show_time;
    public float flash_time;
    public void Show(string text) {
        gameObject.SetActive(true);
        // Stops an earlier fade, so a new Show restarts the timing from full opacity.
        StopAllCoroutines();
        label.text = text;
        // The GameObject was activated just above, which a coroutine needs in order to start.
        StartCoroutine("cr_Show");
    }

    IEnumerator cr_Show()
    {
        Color color = Color.white;
        float _time = flash_time;
        label.color = color;
        yield return new WaitForSeconds(show_time);
        while (_time > 0)
        {
            _time -= Time.deltaTime;
            // Alpha is the remaining fraction of flash_time, falling from 1 to 0.
            color.a = _time / flash_time;
            label.color = color;
            yield return null;
        }
        // Deactivating ends the coroutine and keeps the popup hidden until the next Show.
        gameObject.SetActive(false);
    }
}
