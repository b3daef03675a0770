/*
 * UI box for one quest: it shows the quest text and a progress bar, and a click on its button
 * raises OnActivate with the QuestControll set through Init.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class QuestGiverUi : MonoBehaviour
{
    public Button SetActiveQuest;
   
    public Text task;
    public Text progress;
    public Slider sliderComplete;

    public event Action<QuestControll> OnActivate;
    
    public void SetText(string text)
    {
        task.text = text;
    }

    public void SetProgress(int now, int req) 
    {
        progress.text = string.Format("{0}/{1}", now.ToString(), req.ToString());
        // Float division, so 2 of 5 gives 0.4 on the slider.
        sliderComplete.value = (float)now / req;
    }

    public void HideProgress() 
    {
        progress.text = string.Empty;
        sliderComplete.gameObject.SetActive(false);
    }
    QuestControll questControll;

    public void Init(QuestControll questControll) 
    {
        this.questControll = questControll;
    }


    void OnEnable()
    {
        // Clearing first stops repeated enables from stacking the handler, so one click raises
        // OnActivate once.
        SetActiveQuest.onClick.RemoveAllListeners();
        SetActiveQuest.onClick.AddListener(ActivateQuest);
    }

    void ActivateQuest() 
    {
        if (OnActivate != null)
            OnActivate(questControll);
    }
}
