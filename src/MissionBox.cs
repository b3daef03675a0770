/*
 * Shows one mission's text and, when needed, a progress counter with a slider that SetProgress
 * reveals and HideProgress hides.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionBox : MonoBehaviour {
    public Text task, progress;
    public Slider sliderComplete;


    public void SetText(string text) {
        task.text = text;
    }


    public void SetProgress(int now, int req) {
        sliderComplete.gameObject.SetActive(true);
        progress.text = string.Format("{0}/{1}", now.ToString(), req.ToString() );
        // For example, now 3 and req 4 show "3/4" and set the slider to 0.75.
        sliderComplete.value = (float)now / req;
    }

    public void HideProgress() {
        progress.text = string.Empty;
        sliderComplete.gameObject.SetActive(false);
        Debug.Log("HIDE PROGH");
    }


}
