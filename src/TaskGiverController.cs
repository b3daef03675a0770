/*
 * Creates and tracks active quests. SetQuest clones a template from QuestsList into a new quest
 * object and UI box, wires their events and makes it current. Handlers subscribed in Init count
 * bot deaths and eats toward matching quests, and DeleteCompletedQuest removes finished ones.
 * Update points an arrow at the current quest's target. CurrentQuest, the isCurrentQuest flags and
 * MainConroller's isAccept flag are the state these paths share.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class TaskGiverController : MonoBehaviour
{
    
    [Header("Quests")]
    public List<Quest> QuestsList;

    [Header("ActualQuests")]
    public List<QuestControll> ActiveQuestsList;
    public Quest CurrentQuest;

    [Header("GameObjects")]
    public GameObject QuestsGui;

    public Transform arrow;

    [Header("Prefabs")]
    public GameObject PrfQuest;
    public GameObject PrfQuestGui;
    public GameObject QuestGiver;

    Vector3 tmpVect3;
    BotController botController;

    public event Action<QuestControll> OnCompleteQuest;

    /// <summary>
    /// Each call adds another pair of handlers, so calling it twice would count every death and
    /// every eat twice.
    /// </summary>
    public void Init()
    {
        BotController.Instance.OnDeath += (obj) =>
        {
            foreach (var quest in ActiveQuestsList)
            {
                if (quest.CurrentQuest.action_req == TaskAction.Kill
                    || quest.CurrentQuest.action_req == TaskAction.Save
                    || quest.CurrentQuest.action_req == TaskAction.KillThemAll)
                {
                    // A quest counts once for each entry in the dead bot's task_key that equals
                    // its key.
                    foreach (var key in obj.task_key)
                    {
                        // The value > 0 check keeps the count from going below zero.
                        if (key == quest.CurrentQuest.quest_key_value.quest_key && quest.CurrentQuest.quest_key_value.value > 0)
                        {
                            //Убивай здесь
                            if (quest.CurrentQuest.ZoneReq && quest.Correct_zone || !quest.CurrentQuest.ZoneReq)
                            {
                                // && binds tighter than ||, so this counts when no zone is
                                // required, or when one is and the player is inside it.
                                quest.CurrentQuest.quest_key_value.value--;
                                // Clears the bot's dontDestroy flag once its death has counted
                                // toward a quest.
                                obj.dontDestroy = false;
                                quest.Progress();
                            }
                        }
                    }
                }
            }
            // Cleared after every death, so TaskGiver can open the offer window again.
            MainConroller.Instance.task_giver_windows.isAccept = false;
            DeleteCompletedQuest();
        };

        BotController.Instance.OnEated += (obj) =>
        {
            foreach (var quest in ActiveQuestsList)
            {
                if (quest.CurrentQuest.action_req == TaskAction.Eat)
                {
                    var key = quest.CurrentQuest.quest_key_value;
                    if (key != null && key.value > 0)
                    {
                        if (quest.CurrentQuest.ZoneReq && quest.Correct_zone || !quest.CurrentQuest.ZoneReq)
                        {
                            key.value--;
                            if (key.value > 0)
                            {
                                // While eats remain, the target point moves to another bot
                                // carrying the key, so the arrow follows a new target.
                                quest.CurrentQuest.point = BotController.Instance.FindWithKey(key.quest_key).transform;
                            }
                            quest.Progress();
                        }
                        else if(!quest.Correct_zone)
                        {
                            // Outside the zone an eat without its key skips only this quest.
                            if(!obj.task_key.Contains(key.quest_key))
                                continue;
                            key.value--;
                            if (key.value > 0)
                            {
                                quest.CurrentQuest.point = BotController.Instance.FindWithKey(key.quest_key).transform;
                            }
                            quest.Progress();
                        }
                    }
                }
            }
            MainConroller.Instance.task_giver_windows.isAccept = false;

            DeleteCompletedQuest();
        };
        
        botController = MainConroller.Instance.spawn_controller;
    }

    /// <summary>
    /// Indices are gathered in ascending order and removed in descending order, so each RemoveAt
    /// leaves the indices still to be removed valid. With completed quests at 1 and 3, index 3 goes
    /// first, then 1.
    /// </summary>
    void DeleteCompletedQuest()
    {
        List<int> val = new List<int>();
        for (int i = 0; i < ActiveQuestsList.Count; i++)
        {
            if (ActiveQuestsList[i].isComleted)
            {
                val.Add(i);
            }
        }
        for (int i = val.Count - 1; i >= 0; i--)
        {
            // Destroy takes effect later in the frame; the list entry itself is removed right
            // away.
            Destroy(ActiveQuestsList[val[i]].CurrentQuest.QuestGiverUi.gameObject);
            Destroy(ActiveQuestsList[val[i]].gameObject);
            ActiveQuestsList.RemoveAt(val[i]);
        }
    }

    void Update()
    {
        // The arrow is driven only on mission level 0.
        if (StaticData.MissionLevel != 0)
            return;

        if (ActiveQuestsList.Count == 0)
        {
            arrow.gameObject.SetActive(false);
            return;
        }

        // CurrentQuest is the active quest's own data, so its zone and point changes reach the
        // arrow.
        if (!CurrentQuest.ZoneReq)
        {
            arrow.gameObject.SetActive(false);
            return;
        }

        arrow.LookAt(CurrentQuest.point.transform);
        tmpVect3 = arrow.eulerAngles;
        // LookAt aims the arrow's forward axis at the point; adding 60 to the x angle then tilts
        // it by 60 degrees.
        tmpVect3.x += 60;
        arrow.eulerAngles = tmpVect3;
        // Shown only until the player enters the zone.
        arrow.gameObject.SetActive(CurrentQuest.ZoneReq && !CurrentQuest.correct_zone);
    }
    /// <summary>
    /// Unity's integer Random.Range excludes its maximum, so the result runs from 0 to Count - 1.
    /// </summary>
    [ContextMenu("SET")]
    public int RandomQuest()
    {
        return UnityEngine.Random.Range(0, QuestsList.Count);
    }

    /// <summary>
    /// The controller gets its own Quest copy, so kills and eats change that copy and the template
    /// in QuestsList stays intact. The UI box receives its controller before the controller's Init
    /// writes into the box.
    /// </summary>
    public void SetQuest(int ID)
    {
        GameObject GetQuest = Instantiate(PrfQuest);
        GetQuest.transform.SetParent(gameObject.transform);
        var GetController = GetQuest.GetComponent<QuestControll>();
        GetController.CurrentQuest = new Quest(QuestsList[ID]);

        var GetGui = Instantiate(PrfQuestGui);
        GetGui.transform.SetParent(QuestsGui.transform);
        GetGui.transform.localScale = Vector3.one;
        GetGui.transform.localPosition = Vector3.zero;
        var GetQuestBox = GetGui.GetComponent<QuestGiverUi>();
        GetQuestBox.OnActivate += ActivateQuest;
        GetQuestBox.Init(GetController);
        GetController.Init(GetQuestBox);

        ActiveQuestsList.Add(GetController);

        // Subscribed after Init, so the Progress call inside Init cannot complete the quest.
        GetController.OnComplete += questControll_OnComplete;

        // ActivateQuest below replaces this copy with the controller's own Quest, which is the one
        // whose count and point change.
        CurrentQuest = new Quest(QuestsList[ID]);

        ActivateQuest(GetController);

        MainConroller.Instance.popup.Show(GetController.CurrentQuest.description);

        // The giver stays hidden until a quest completes.
        QuestGiver.SetActive(false);
    }

    /// <summary>
    /// Clears isCurrentQuest on every active quest, then marks only obj and points CurrentQuest at
    /// its data.
    /// </summary>
    void ActivateQuest(QuestControll obj)
    {
        foreach (var quest in ActiveQuestsList)
        {
            quest.isCurrentQuest = false;
        }
        obj.isCurrentQuest = true;
        CurrentQuest = obj.CurrentQuest;
        MainConroller.Instance.popup.Show(CurrentQuest.description);
    }

    /// <summary>
    /// QuestGiver is shown again on any completion. The rest runs only when OnCompleteQuest has a
    /// subscriber; it then resets CurrentQuest to an empty quest whose ZoneReq is false, which
    /// hides the arrow.
    /// </summary>
    void questControll_OnComplete(QuestControll obj)
    {
        QuestGiver.SetActive(true);
        if (OnCompleteQuest != null)
        {
            OnCompleteQuest(obj);
            CurrentQuest = new Quest();
            Debug.Log(obj);
            MainConroller.Instance.task_giver_windows.isAccept = false;
            DeleteCompletedQuest();
        }
    }

}
