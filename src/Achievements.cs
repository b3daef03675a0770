/*
 * Tracks achievements whose progress is kept in PlayerPrefs under each entry's name plus a suffix:
 * value (remaining), valueMAX (target), bool (reward collected) and boolActive (earned). Init
 * either seeds those keys from inspector values on first run or reads them back. It then fills
 * each entry's AchievementAttribute row and subscribes the Check handlers to bot, player and quest
 * events. Counting handlers lower the remaining number and redraw progress as MAX minus remaining
 * over MAX. At zero or below they mark the entry earned, save it, enable its reward button and
 * show the popup; AchievementAttribute.CollectReward pays out and writes the collected flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum AchievementType
{
    /// <summary>
    /// Unity serializes enum fields as their integer values, so inserting or reordering members
    /// here changes the type of entries already set up in the inspector.
    /// </summary>
    Kill = 0, PassQuest, Find, UpLevel, Dead, Grap, Eat, TimeGrap
}

public class AchievementController : MonoBehaviour
{
    [SerializeField]
    public AchievementTask[] achievement;

    public GameObject achievementsPanel;

    public PopupInfo newAchievementsPanel;

	[ContextMenu("Clear")]
    public void Clear()
    {
        // Only the marker key is removed; per-entry keys stay, but the next Init takes the
        // first-run branch and overwrites them from the inspector values.
        PlayerPrefs.DeleteKey("Achivka");
    }

    [System.Serializable]
    public class AchievementTask
    {
        public string name;
        public string AchievementText;
        public AchievementType achievementType;
        /// <summary>
        /// value means different things by type: a count of matching events for Kill, Grap, Eat and
        /// Dead, the target level for UpLevel, the mission level for PassQuest, and minutes for
        /// TimeGrap; task_key is matched against a bot's first key or "all".
        /// </summary>
        public TaskKeyValuePair task_keys_values;
        public AchievementAttribute achievementAttribute;
        /// <summary>
        /// Only Find entries use this; the trigger object reported by AchievementQuestFind must be
        /// this transform's GameObject.
        /// </summary>
        public Transform point;
        public int reward;
        public bool isActive;
        public bool isGetReward;
    }

    public void Init()
    {
        // The marker key is written by the first-run branch, so its presence means saved state
        // exists to restore.
        if (PlayerPrefs.HasKey("Achivka"))
        {
            Debug.Log(PlayerPrefs.HasKey("Achivka"));
            foreach (var item in achievement)
            {
                item.task_keys_values.value = PlayerPrefs.GetInt(item.name + "value");
                item.isGetReward = PlayerPrefs.GetInt(item.name + "bool") == 1;
                Debug.Log(PlayerPrefs.GetInt(item.name + "bool") + item.name);
                item.isActive = PlayerPrefs.GetInt(item.name + "boolActive") == 1;
                item.achievementAttribute.CountMoney = item.reward;

                item.achievementAttribute.NameAchievement.text = item.name;
                item.achievementAttribute.TextAchievement.text = item.AchievementText;
                // Progress shows how many are done: with valueMAX 10 and 3 remaining it reads
                // 7/10.
                item.achievementAttribute.Progress.text = (PlayerPrefs.GetInt(item.name + "valueMAX") - item.task_keys_values.value).ToString() +
                                                           "/" + PlayerPrefs.GetInt(item.name + "valueMAX");

                // Three row states: earned and unpaid enables the button, earned and paid hides
                // it, and unearned shows it disabled.
                if (item.isActive)
                {
                    if (!item.isGetReward)
                        item.achievementAttribute.Active();
                    else
                        item.achievementAttribute.GetReward();
                }
                else item.achievementAttribute.NoActive();


                // These types finish in one step, so a count would mean nothing and the progress
                // text is hidden.
                if (item.achievementType == AchievementType.Find ||
                    item.achievementType == AchievementType.PassQuest || item.achievementType == AchievementType.TimeGrap)
                {
                    item.achievementAttribute.Progress.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            foreach (var item in achievement)
            {
				Debug.Log(PlayerPrefs.HasKey("Achivka"));
                PlayerPrefs.SetInt(item.name + "value", item.task_keys_values.value);
                // valueMAX is written only here, from the inspector value, so it is the fixed
                // target that every later progress line divides by.
                PlayerPrefs.SetInt(item.name + "valueMAX", item.task_keys_values.value);
                PlayerPrefs.SetInt(item.name + "bool", item.isGetReward ? 1 : 0);
                PlayerPrefs.SetInt(item.name + "boolActive", item.isActive ? 1 : 0);
                // Setting the marker makes every later Init take the restore branch above.
                PlayerPrefs.SetInt("Achivka", 1);
                PlayerPrefs.Save();
                item.achievementAttribute.CountMoney = item.reward;

                item.achievementAttribute.NameAchievement.text = item.name;
                item.achievementAttribute.TextAchievement.text = item.AchievementText;
                item.achievementAttribute.Progress.text = "0/" + item.task_keys_values.value;
                // Init shows the progress text and button, and NoActive then leaves the button
                // visible but not clickable.
                item.achievementAttribute.Init();
                item.achievementAttribute.NoActive();


                if (item.achievementType == AchievementType.UpLevel)
                {
                    // Levels already reached count at once: with target 10 and player level 3 the
                    // row reads 3/10 and 7 remains saved.
                    item.achievementAttribute.Progress.text = StaticData.PlayerLevel + "/" + 
                                                              PlayerPrefs.GetInt(item.name + "valueMAX");
                    item.task_keys_values.value -= StaticData.PlayerLevel;
                    PlayerPrefs.SetInt(item.name + "value", item.task_keys_values.value);
                }

                if (item.achievementType == AchievementType.Find ||
                    item.achievementType == AchievementType.PassQuest ||item.achievementType == AchievementType.TimeGrap)
                {
                    item.achievementAttribute.Progress.gameObject.SetActive(false);
                }
            }
        }

        // Each Init call adds these handlers again, so calling it twice would count every event
        // twice; the three singletons must already exist.
        BotController.Instance.OnDeath += CheckKill;
        BotController.Instance.OnEated += CheckEat;
        PlayerController.Instance.OnGrap += CheckGrap;
        PlayerController.Instance.OnTimeGrap += CheckTimeGrap;
        // Dropping any bot stops every coroutine on this component, cancelling all pending
        // TimeGrap timers, not only one for that bot.
        PlayerController.Instance.OnDrop += bot => StopAllCoroutines();
        MainConroller.Instance.task_controller.OnComplete += CheckCountQuest;
    }


    public void ViewAchievement(string nameAchika)
    {
        newAchievementsPanel.Show(nameAchika);
    }

    [System.Serializable]
    public class TaskKeyValuePair
    {
        public string task_key;
        public int value;
    }


    void CheckKill(NPCBehaviour bot)
    {
        if (bot == null)
            return;

        foreach (var item in achievement)
        {
            if (item.achievementType == AchievementType.Kill && !item.isActive)
            {
                // Only the bot's first key is compared; an entry keyed "all" counts every bot.
                if (item.task_keys_values.task_key == bot.task_key[0] || item.task_keys_values.task_key == "all")
                {
                    item.task_keys_values.value -= 1;

                    int MAX = PlayerPrefs.GetInt(item.name + "valueMAX");
                    item.achievementAttribute.Progress.text = (MAX - item.task_keys_values.value).ToString() + "/" + MAX.ToString();

                    // Because the test is <= 0, an entry whose inspector value is 0 or less is
                    // earned on its first matching event.
                    if (item.task_keys_values.value <= 0)
                    {
                        item.isActive = true;
                        PlayerPrefs.SetInt(item.name + "boolActive", item.isActive ? 1 : 0);
                        PlayerPrefs.Save();
                        item.achievementAttribute.Active();
                        ViewAchievement(item.name);
                    }

                    // The remaining count is saved on every event, earned or not, so a restart
                    // resumes from here.
                    PlayerPrefs.SetInt(item.name + "value", item.task_keys_values.value);
                    PlayerPrefs.Save();
                }
            }
        }
    }

    /// <summary>
    /// Same counting as CheckKill, for Grap entries and the player's OnGrap event.
    /// </summary>
    void CheckGrap(NPCBehaviour bot)
    {
        if (bot == null)
            return;

        foreach (var item in achievement)
        {
            if (item.achievementType == AchievementType.Grap && !item.isActive)
            {
                if (item.task_keys_values.task_key == bot.task_key[0] || item.task_keys_values.task_key == "all")
                {
                    item.task_keys_values.value -= 1;

                    int MAX = PlayerPrefs.GetInt(item.name + "valueMAX");
                    item.achievementAttribute.Progress.text = (MAX - item.task_keys_values.value).ToString() + "/" + MAX.ToString();

                    if (item.task_keys_values.value <= 0)
                    {
                        item.isActive = true;
                        PlayerPrefs.SetInt(item.name + "boolActive", item.isActive ? 1 : 0);
                        PlayerPrefs.Save();
                        item.achievementAttribute.Active();
                        ViewAchievement(item.name);
                    }

                    PlayerPrefs.SetInt(item.name + "value", item.task_keys_values.value);
                    PlayerPrefs.Save();
                }
            }
        }
    }

    IEnumerator CheckCountTime(int time, AchievementTask task)
    {
        // The saved target is in minutes: valueMAX 3 waits 180 seconds.
        yield return new WaitForSeconds(time * 60);

        // When the wait ends, only the achievement that started it is completed.
        foreach (var item in achievement)
        {
            // Several grabs can start several timers for one entry; the first to finish earns it
            // and the rest see isActive and do nothing.
            if (item == task && !item.isActive)
            {
                item.isActive = true;
                PlayerPrefs.SetInt(item.name + "boolActive", item.isActive ? 1 : 0);
                PlayerPrefs.Save();
                item.achievementAttribute.Active();
                ViewAchievement(item.name);
            }
        }
    }

    void CheckTimeGrap(NPCBehaviour bot)
    {
        if (bot == null)
            return;

        foreach (var item in achievement)
        {
            if (item.achievementType == AchievementType.TimeGrap && !item.isActive)
            {
                if (item.task_keys_values.task_key == bot.task_key[0] || item.task_keys_values.task_key == "all")
                {
                    // A new timer starts on each matching grab, since nothing records that one is
                    // already running.
                    StartCoroutine(CheckCountTime(PlayerPrefs.GetInt(item.name + "valueMAX"), item));
                }
            }
        }
    }

    /// <summary>
    /// Same counting as CheckKill, for Eat entries and the bot controller's OnEated event.
    /// </summary>
    void CheckEat(NPCBehaviour bot)
    {
        if (bot == null)
            return;

        foreach (var item in achievement)
        {
            if (item.achievementType == AchievementType.Eat && !item.isActive)
            {
                if (item.task_keys_values.task_key == bot.task_key[0] || item.task_keys_values.task_key == "all")
                {
                    item.task_keys_values.value -= 1;

                    int MAX = PlayerPrefs.GetInt(item.name + "valueMAX");
                    item.achievementAttribute.Progress.text = (MAX - item.task_keys_values.value).ToString() + "/" + MAX.ToString();

                    if (item.task_keys_values.value <= 0)
                    {
                        item.isActive = true;
                        PlayerPrefs.SetInt(item.name + "boolActive", item.isActive ? 1 : 0);
                        PlayerPrefs.Save();
                        item.achievementAttribute.Active();
                        ViewAchievement(item.name);
                    }

                    PlayerPrefs.SetInt(item.name + "value", item.task_keys_values.value);
                    PlayerPrefs.Save();
                }
            }
        }
    }

    void CheckCountQuest()
    {
        foreach (var item in achievement)
        {
            // Earned when a quest completes while StaticData.MissionLevel equals the entry's
            // value; completing other missions leaves it unearned.
            if (item.achievementType == AchievementType.PassQuest && !item.isActive && item.task_keys_values.value == StaticData.MissionLevel)
            {
                item.isActive = true;
                PlayerPrefs.SetInt(item.name + "boolActive", item.isActive ? 1 : 0);
                PlayerPrefs.Save();
                item.achievementAttribute.Active();
                ViewAchievement(item.name);
            }
        }
    }

    /// <summary>
    /// Called from outside; Dead entries have no key filter, so each call counts toward every
    /// unearned Dead entry.
    /// </summary>
    public void CheckCountDead()
    {
        foreach (var item in achievement)
        {
            if(item.achievementType == AchievementType.Dead && !item.isActive)
            {
                item.task_keys_values.value -= 1;

                int MAX = PlayerPrefs.GetInt(item.name + "valueMAX");
                item.achievementAttribute.Progress.text = (MAX - item.task_keys_values.value).ToString() + "/" + MAX.ToString();

                if (item.task_keys_values.value <= 0)
                {
                    item.isActive = true;
                    PlayerPrefs.SetInt(item.name + "boolActive", item.isActive ? 1 : 0);
                    PlayerPrefs.Save();
                    item.achievementAttribute.Active();
                    ViewAchievement(item.name);
                }

                PlayerPrefs.SetInt(item.name + "value", item.task_keys_values.value);
                PlayerPrefs.Save();
            }
        }
    }

    public void CheckUpLevel()
    {
        foreach (var item in achievement)
        {
            if(item.achievementType == AchievementType.UpLevel && !item.isActive)
            {
                int MAX = PlayerPrefs.GetInt(item.name + "valueMAX");
                // Remaining is recomputed from the level rather than decremented, so repeated
                // calls give the same result: target 10 at level 10 leaves 0 and earns it.
                item.task_keys_values.value = MAX - StaticData.PlayerLevel;
                item.achievementAttribute.Progress.text = StaticData.PlayerLevel.ToString() + "/" + MAX.ToString();

                if (item.task_keys_values.value <= 0)
                {
                    item.isActive = true;
                    PlayerPrefs.SetInt(item.name + "boolActive", item.isActive ? 1 : 0);
                    PlayerPrefs.Save();
                    item.achievementAttribute.Active();
                    ViewAchievement(item.name);
                }

                PlayerPrefs.SetInt(item.name + "value", item.task_keys_values.value);
                PlayerPrefs.Save();
            }
        }
    }

    public void CheckFindObject(GameObject obj)
    {
        foreach (var item in achievement)
        {
            // The object is compared by reference, and every unearned Find entry whose point is
            // that object is earned together.
            if(item.achievementType == AchievementType.Find && !item.isActive && item.point.gameObject == obj)
            {
                item.isActive = true;
                PlayerPrefs.SetInt(item.name + "boolActive", item.isActive ? 1 : 0);
                PlayerPrefs.Save();
                item.achievementAttribute.Active();
                ViewAchievement(item.name);
            }
        }
    }


}

/// <summary>
/// One achievement's row in the achievements panel. Its own button collects the reward once; the
/// collected flag is kept where AchievementController.Init reads it back (name + "bool").
/// </summary>
public class AchievementAttribute : MonoBehaviour
{
    /// <summary>
    /// Set by AchievementController.Init from the entry's reward and paid out by CollectReward.
    /// </summary>
    public int CountMoney;
    public Text NameAchievement;
    public Text TextAchievement;
    public Text Progress;
    public Button RewardButton;

    /// <summary>
    /// First run: the row shows its progress and its button.
    /// </summary>
    public void Init()
    {
        Progress.gameObject.SetActive(true);
        RewardButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Not yet earned: nothing to collect.
    /// </summary>
    public void NoActive()
    {
        RewardButton.gameObject.SetActive(true);
        RewardButton.interactable = false;
    }

    /// <summary>
    /// Earned: the reward waits on the button.
    /// </summary>
    public void Active()
    {
        RewardButton.gameObject.SetActive(true);
        RewardButton.interactable = true;
    }

    /// <summary>
    /// Collected: the button is gone.
    /// </summary>
    public void GetReward()
    {
        RewardButton.interactable = false;
        RewardButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// The row's button, wired in the scene.
    /// </summary>
    public void CollectReward()
    {
        // Nothing here checks earned state; the button, disabled by NoActive and hidden by
        // GetReward, is what limits payment to earned rows.
        StaticData.AddGold(CountMoney);
        PlayerPrefs.SetInt(NameAchievement.text + "bool", 1);
        PlayerPrefs.Save();
        GetReward();
    }
}
