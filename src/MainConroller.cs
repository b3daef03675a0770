using FyberPlugin;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;


/// <summary>
/// Основной класс, зачастую лучше создавать контроллеры для различных классов 
/// и вызывать их, а не пихать все в Main
/// </summary>
public class MainConroller : MonoBehaviour {
    /// <summary>
    /// Cached on first access; FindObjectOfType is only called while the cache is null, so a
    /// destroyed instance is looked up again.
    /// </summary>
    static MainConroller cInstance;
    public static MainConroller Instance {
        get {
            if (cInstance == null) {
                cInstance = FindObjectOfType<MainConroller>();
            }
            return cInstance;
        }
    }


    /// <summary>
    /// Дефолтный контроллер сбора объектов
    /// Создаем пулл объектов, чем-то напоминающий стек
    /// или список, возвращается объект, который после использования возвращается обратно
    /// Создан для оптимизации
    /// </summary>
    [Header("Controllers")]
    public MonoPull pull;



    /// <summary>
    /// Контроллер для спавна простых юнитов, борется с состояниями юнитов
    /// ( т.е. в идеале не будет совпадений по оптимизации
    /// и UI корреспонденции)
    /// </summary>
    public BotController spawn_controller;

    /// <summary>
    /// Контроллер для спавна  murovey, борется с состояниями юнитов
    /// ( т.е. в идеале не будет совпадений по оптимизации
    /// и UI корреспонденции)
    /// </summary>
    public AntController spawnAnt;

    /// <summary>
    /// Контроллер задач, работает аналогично с spawn_controller
    /// </summary>
    public TaskController task_controller;

    /// <summary>
    /// Контроллер игрока
    /// </summary>
    public PlayerController player;

    public AllyController ally_controller;
    public AchievementController achievement_controller;



    /// <summary>
    /// Quest controller
    /// </summary>
    public TaskGiverController quest_controller;



    /// <summary>
    /// Ссылка на камеру, для перестраховки (exeption null object)
    /// </summary>
    public UnityStandardAssets.Cameras.AbstractTargetFollower targetCam;



    /// <summary>
    /// Радар (тупо стрелка на миникарте)
    /// </summary>
    [Header("GUI")]
    public Radar radar;

    /// <summary>
    /// Как "+55 exp" или "Attak up"
    /// </summary>
    public PopupInfo popup;

    /// <summary>
    /// Золото кол-во текст (ссылка)
    /// чтоб по с миру по нитке не собирать
    /// </summary>
    public Text gold;

    /// <summary>
    /// Обучение на MISSION 0
    /// </summary>
    public GameObject tutorialObj;

    /// <summary>
    /// Показать когда пришло время
    /// </summary>
    public WinScreen win_screen;
    public WinScreen win_screen_quest;
    public GameObject lose_screen;
    public GameObject dead_screen;


    public Button next;

    //Task give
    public TaskGiverWindows task_giver_windows;

    public Button sleepButton;
    public GameObject sleepImage;

    /// <summary>
    /// Уровень хомяка
    /// </summary>
    public int PlayerLevel;
    public int Experience = 5;
    /// <summary>
    /// Order matters: StaticData and the pool are set up before any controller that may read saved
    /// data or pop pooled objects, and task events are subscribed only after SetTask.
    /// </summary>
    void Awake() {
        // -1 removes the profiler's per-frame sample cap.
        Profiler.maxNumberOfSamplesPerFrame = -1;

        StaticData.Init();

        pull.Init();

        spawn_controller.Init();
        // Kill rewards come from both spawners through the same handler, so bots and ants pay out
        // identically.
        spawn_controller.OnDeath += RewardForKill;

        spawnAnt.Init();
        spawnAnt.OnDeath += RewardForKill;
        player.OnGrap += RewardForGrab;

        player.Init();

        ally_controller.Init();

        task_controller.Init();

        achievement_controller.Init();

        // On the last mission the next-mission button is disabled, since there is no level after
        // it.
        if(StaticData.MissionLevel == StaticData.MaxLevel) {
            next.interactable = false;
        }
        task_controller.SetTask(StaticData.MissionLevel);
        task_controller.OnComplete += () => {
            // HigestLevel only advances when the player beats their highest unlocked mission, and
            // never past MaxLevel, so replaying old missions unlocks nothing.
            if(StaticData.MissionLevel == StaticData.HigestLevel) {
                if(StaticData.MissionLevel < StaticData.MaxLevel) {                    
                    StaticData.HigestLevel++;
                }
            }
            Debug.Log("WIN");
            // The win screen appears 1.5 s after completion; Invoke runs by method name, so
            // renaming InvokeWinShow silently breaks it.
            Invoke("InvokeWinShow", 1.5f);
            // Save runs right away, before the delayed screen, so progress is kept even if the
            // scene is left during the delay.
            StaticData.Save();
        };


        quest_controller.Init();

        quest_controller.OnCompleteQuest += (QuestControll obj) => {
            WinShowQuest(obj.CurrentQuest.reward);
            StaticData.Save();
        };


        // Shows the saved gold total at scene start; every reward handler refreshes this text
        // again.
        gold.text = StaticData.GoldCurrent.ToString();

        Debug.Log(StaticData.GoldCurrent);
    }

    /// <summary>
    /// Carrying to base pays through RewardForOnDrop, which pays each NPC at most once.
    /// </summary>
    public void BringToBase(NPCBehaviour npc) {
        RewardForOnDrop(npc);
    }

    private void WinShowQuest(int Reward) {
        MIBEVO_Show.Instance.ShowNow();
        win_screen_quest.Show(Reward);
    }

    void InvokeWinShow() {
        MIBEVO_Show.Instance.ShowNow();
        win_screen.Show(task_controller.Current_task.reward);
    }

    void Start() {
        // The timed ad display is switched on only in mission 0.
        MIBEVO_Show.Instance.show_on_timer = StaticData.MissionLevel == 0;
    }

    /// <summary>
    /// except-button-click
    /// </summary>
    public void Rate() {
        AppAdvisory.VSRATE.RateUsManager.ShowRateUsMessage();
    }

    /// <summary>
    /// Kill reward: experience and gold both equal sender.reward, e.g. reward 10 gives +10 exp and
    /// +10 gold.
    /// </summary>
    private void RewardForKill(NPCBehaviour sender) {
        int last_level = StaticData.PlayerLevel;

        StaticData.AddExp(sender.reward);
        StaticData.AddGold(sender.reward); 



        // A level-up is detected by comparing the level before and after AddExp, so one reward
        // that crosses several levels still shows a single popup.
        if (StaticData.PlayerLevel > last_level) {
            popup.Show("Level UP!");

            achievement_controller.CheckUpLevel();

            if (StaticData.MissionLevel == 0) {
                MIBEVO_Show.Instance.ShowNow();
            }

            PlayerController.Instance.Gain();
        }

        Sounder.Instance.Play("event");

        gold.text = StaticData.GoldCurrent.ToString();

        // The popup comes from the pool under the key "Popup", which must exist as a child group
        // of the pool.
        InGamePopup inpop = pull.Pop("Popup").GetComponent<InGamePopup>();

        inpop.Show(player.transform.position, Color.yellow, "+" + sender.reward.ToString());

        // Moves the popup 4 up and 8 forward in the player's local space.
        inpop.transform.Translate(0, 4, 8, player.transform);
    }

    /// <summary>
    /// Grab reward pays double experience: reward 10 gives +20 exp and +10 gold; it pays nothing
    /// once isGrap is set.
    /// </summary>
    private void RewardForGrab(NPCBehaviour sender) {
        if (sender.isGrap) return;

        int last_level = StaticData.PlayerLevel;

        StaticData.AddExp( sender.reward * 2 );
        StaticData.AddGold( sender.reward );  

        if (StaticData.PlayerLevel > last_level) {
            popup.Show("Level UP!");

            achievement_controller.CheckUpLevel();

            if (StaticData.MissionLevel == 0) {
                MIBEVO_Show.Instance.ShowNow();
            }

            PlayerController.Instance.Gain();
        }

        Sounder.Instance.Play("event");

        gold.text = StaticData.GoldCurrent.ToString();

        InGamePopup inpop = pull.Pop("Popup").GetComponent<InGamePopup>();

        inpop.Show(player.transform.position, Color.yellow, "+" + sender.reward.ToString());

        inpop.transform.Translate(0, 4, 8, player.transform);
    }

    private void RewardForOnDrop(NPCBehaviour sender) {
        // isBringToBase is set before paying, so a second drop of the same NPC gives nothing.
        if (sender.isBringToBase) return;

        sender.isBringToBase = true;
        int last_level = StaticData.PlayerLevel;

        StaticData.AddExp(sender.reward * 2);
        StaticData.AddGold(sender.reward);

        if (StaticData.PlayerLevel > last_level) {
            popup.Show("Level UP!");
            achievement_controller.CheckUpLevel();

            if (StaticData.MissionLevel == 0) {
                MIBEVO_Show.Instance.ShowNow();
            }

            PlayerController.Instance.Gain();
        }

        Sounder.Instance.Play("event");

        gold.text = StaticData.GoldCurrent.ToString();


        InGamePopup inpop = pull.Pop("Popup").GetComponent<InGamePopup>();

        inpop.Show(player.transform.position, Color.yellow, "+" + sender.reward.ToString());

        inpop.transform.Translate(0, 4, 8, player.transform);
    }

    public void Pause() {
        Debug.Log("====> MainConroller.Pause");


        // Ad hook on the Android side; AndroidJavaClass only works on an Android device.
        using AndroidJavaClass jc = new AndroidJavaClass("edu.Ka");
        jc.CallStatic("showKds", "native", 4);


        FindObjectOfType<MobileControlRig>().ShowStick(false);
        player.playerAirMotionAudioSource.mute = true;
        // Setting timeScale to 0 freezes physics and scaled time; Play restores it to 1.
        Time.timeScale = 0;

    }

    public void Play(bool showStick = true) {
        if(showStick == true) {
            FindObjectOfType<MobileControlRig>().ShowStick(true);
        }
        Time.timeScale = 1;
        player.playerAirMotionAudioSource.mute = false;
    }

    public void Restart() {
        pull.PrintHash();
        // Play(false) resets timeScale before the load, so the next scene does not start frozen.
        Play(false);
        Loading.LoadLevel("game");
    }

    public void Menu() {
        Debug.Log("====> MainConroller.Menu");
        Play(false);
        Loading.LoadLevel("menu");

        using AndroidJavaClass jc = new AndroidJavaClass("edu.Ka");
        jc.CallStatic("showKds", "native", 6);
    }

    public void NextLevel() {
        Debug.Log("====> MainConroller.NextLevel");

        using AndroidJavaClass jc = new AndroidJavaClass("edu.Ka");
        jc.CallStatic("showKds", "native", 6);

        Play(false);
        // MissionLevel is increased and saved before loading, so the new scene's Awake reads the
        // next mission.
        StaticData.MissionLevel++;
        StaticData.Save();
        Loading.LoadLevel("game");
    }

    [ContextMenu("LoadHigest")]
    public void LoadLast() {
        StaticData.MissionLevel = StaticData.HigestLevel;
        Loading.LoadLevel("game");
    }

    [ContextMenu("DeletAll")]
    public void DeletAll() => PlayerPrefs.DeleteAll();

    [ContextMenu("Set Player Level")]
    public void SetPlayerLevel()
    {
        StaticData.PlayerLevel = PlayerLevel;
        StaticData.Save();
    }
    [ContextMenu("Add Expirience")]
    void AddExpirience() {
        StaticData.AddExp(Experience);
    }

    /// <summary>
    /// Same pause as Pause but without the ad call.
    /// </summary>
    public void EvlalioPause() {
        Debug.Log("====> MainConroller.EvlalioPause");
        FindObjectOfType<MobileControlRig>().ShowStick(false);
        player.playerAirMotionAudioSource.mute = true;
        Time.timeScale = 0;

    }
}
