/*
 * Drives one active quest at run time. Init records the starting count, binds the quest to its UI
 * box and, for a zone quest, moves this object's sphere trigger onto the target point. Progress
 * compares the starting count with the remaining count and raises OnComplete when none remain. The
 * trigger callbacks track whether the player is inside the zone and finish Reach and Bring quests
 * on entry.
 */
using System;
using UnityEngine;

public class QuestControll : MonoBehaviour
{
    public Quest CurrentQuest;
    public event Action<QuestControll> OnComplete;
    public bool Correct_zone;
    public bool isCurrentQuest;
    public bool isComleted;
    public GameObject prfQuestGui;

    /// <summary>
    /// Starting count saved in Init; Progress measures against it, so 5 at start with 3 remaining
    /// shows 2/5.
    /// </summary>
    int total_req;

    public void Init(QuestGiverUi box)
    {
        CurrentQuest.QuestGiverUi = box;
        isCurrentQuest = true;
        total_req = CurrentQuest.TotalReq;

        // Reach and Bring quests have no count, so their bar is hidden.
        if (CurrentQuest.action_req == TaskAction.Reach || CurrentQuest.action_req == TaskAction.Bring)
        {
            CurrentQuest.QuestGiverUi.HideProgress();
        }
        else
        {
            Progress();
        }
        CurrentQuest.QuestGiverUi.task.text = CurrentQuest.description;
        if (CurrentQuest.ZoneReq)
        {
            // The sphere trigger takes the quest radius and sits on the target point, so
            // OnTriggerEnter fires when the player reaches the zone.
            GetComponent<SphereCollider>().radius = CurrentQuest.radius;
            transform.position = CurrentQuest.point.position;
        }
    }

    public void Progress()
    {
        int remaining = CurrentQuest.TotalReq;
        CurrentQuest.QuestGiverUi.SetProgress(total_req - remaining, total_req);
        if (remaining == 0 && OnComplete != null)
        {
            OnComplete(this);
            isComleted = true;
        }
    }

    void OnTriggerEnter(Collider trigger)
    {
        if (trigger.tag != "Player")
            return;
        // Sets the flag on both this controller and its Quest; the kill and eat handlers read the
        // controller's flag, and the arrow reads the Quest's.
        Correct_zone = CurrentQuest.correct_zone = true;
        if (CurrentQuest.action_req != TaskAction.Reach && CurrentQuest.action_req != TaskAction.Bring)
            return;
        if (OnComplete != null)
        {
            isComleted = true;
            OnComplete(this);
        }

    }

    void OnTriggerExit(Collider trigger)
    {
        if (trigger.tag == "Player")
            Correct_zone = CurrentQuest.correct_zone = false;
    }
}
