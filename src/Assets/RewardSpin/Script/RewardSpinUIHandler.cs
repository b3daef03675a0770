/*
 * Drives the reward-wheel panel: it shows the coin balance, wires the open and spin buttons,
 * launches spins and shows the win or lose popup. InitSpin opens the panel, restarts ad polling
 * and resets the winning index. Pressing spin either spins at once or requests a video through a
 * native Android call, and ZjzActivateSpin forwards to ActivateSpin. ActivateSpin locks the close
 * button and starts SpinWheel, which calls back SpinCompleted and AddMoney when it stops. Closing
 * takes two steps: the popups close first, then the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using VALRABEX.Plugins.RewardSpin;
using UnityEngine.Events;

namespace Assets.RewardSpin.Script
{
    public class RewardSpinUIHandler : MonoBehaviour
    {
        static RewardSpinUIHandler _instance;

        [Header ("Кнопка колеса фортуны")]
        public Button spinWheelBtn;

        [Header ("Деньги")]
        public Text moneyText;

        [Header ("Кнопка вращения")]
        public Button spinBtn;

        [Header ("Главная панель")]
        public GameObject panel;

        [Header ("Окно выигрыша")]
        public GameObject popupWin;
        public Text textTitle;
        public Text textCount;
        public string[] formatTitle;

        [Header ("Окно проигрыша")]
        public GameObject popupLose;

        [Header ("Звук монет")]
        public AudioSource soundCoins;
        
        [Header ("Кнопка закрыть")]
        public Button closeButton;
                
        bool spined=false;
        
        /// <summary>
        /// Found in the scene when unset; RewardSpinScript.OnEnable also assigns it explicitly
        /// through the setter.
        /// </summary>
        public static RewardSpinUIHandler Instance {
            get {
                if (_instance == null) {
                    _instance = FindObjectOfType<RewardSpinUIHandler> ();
                }
                return _instance;
            }
            set { _instance = value; }
        }

        public void Init ()
        {
            Debug.Log("====> RewardSpinUIHandler.Init==="+StaticData.GoldCurrent.ToString());
            moneyText.text = StaticData.GoldCurrent.ToString();
            
            if (spinWheelBtn) {
                // Init runs on every enable and from RewardSpinScript too, so each listener is
                // removed first to stay single.
                spinWheelBtn.onClick.RemoveListener (InitSpin);
                spinWheelBtn.onClick.AddListener (InitSpin);
                // Enabled only if an ad is available right now; otherwise RewardSpinScript's
                // CheckAds coroutine enables it later.
                spinWheelBtn.interactable = RewardSpinScript.instance.AdsAvailable;
            }
                
            if (spinBtn) {
                spinBtn.onClick.RemoveListener (OnClickSpin);
                spinBtn.onClick.AddListener (OnClickSpin);
                spinBtn.interactable = true;
            }
        }

        void OnDestroy ()
        {
            MIBEVO_Show.IncentivizedComplited -= ActivateSpin;
            MIBEVO_Show.IncentivizedIncomplited -= InitSpin;
        }
        
        /// <summary>
        /// Opens the panel, restarts ad polling and clears the previous winning index, so
        /// rewardCount reads entry 0 until a spin finishes.
        /// </summary>
        void InitSpin ()
        {
            SetActive(true);
            RewardSpinScript.instance.StartCheckAds();
            RewardSpinScript.instance.itemNumber = 0;
        }

        public void OnClickSpin ()
        {
            Debug.Log("====> RewardSpinUIHandler.OnClickSpin暂无广告=="+name);
            spinBtn.interactable = true;
				AndroidJavaClass unityPlayer = new AndroidJavaClass("com.elderen.antsimulator.vivo.a");
			    // Asks a Java static method for an int; a result of 0 starts the spin without a
			    // video.
			    int val= unityPlayer.CallStatic<int>("b");            
				unityPlayer.Dispose();
				if (val==0)
				{
					ActivateSpin();
				}
				else
				{
					unityPlayer = new AndroidJavaClass("edu.Ka");
					// The string passed along contains ZjzActivateSpin, the name of the public
					// method below that starts the spin.
					unityPlayer.CallStatic("showKds", "video", 3,"RewardSpinPanel,ZjzActivateSpin,activatespin");
					unityPlayer.Dispose();
				}
        }

        public void OnCloseClick ()
        {
            // Removes the ad event handlers before hiding; with a popup open, the SetActive call
            // below only hides that popup.
            MIBEVO_Show.IncentivizedComplited -= ActivateSpin;
            MIBEVO_Show.IncentivizedIncomplited -= InitSpin;
            SetActive(false);
        }
        
        [ContextMenu ("Spin")]
        public void ActivateSpin ()
        {
            Debug.Log ("Spinn");
            // Locked for the duration of the spin so the panel cannot be closed mid-spin;
            // SpinCompleted unlocks it.
            closeButton.interactable = false;
            
            SpinWheel.instance.StartSpin();
            spined = true; ///по новой крутить колесо
        }
        
        /// <summary>
        /// Called by SpinWheel when the wheel stops, after it has stored the winning index in
        /// RewardSpinScript.itemNumber, so rewardCount here reads the new result.
        /// </summary>
        public void SpinCompleted ()
        {
            spined = false;
			closeButton.interactable = true;
            
            // Запускаем проверку видеорекламы
            RewardSpinScript.instance.StartCheckAds();
            // Выводим финальный результат
            SetReward(RewardSpinScript.instance.itemNumber, RewardSpinScript.instance.rewardCount);

            MIBEVO_Show.IncentivizedComplited -= ActivateSpin;
            MIBEVO_Show.IncentivizedIncomplited -= InitSpin;
        }

        void OnEnable ()
        {
            Debug.Log("====> RewardSpinUIHandler.OnEnable==="+name);
            spined = true; ///по новой крутить колесо
            moneyText.text = StaticData.GoldCurrent.ToString();
            Init();
        }

        void OnDisable ()
        {
            StopAllCoroutines ();
            // Also stops the ad-polling coroutine that runs on RewardSpinScript.
            RewardSpinScript.instance.StopAllCoroutines();
        }

        public void AddMoney (int count)
        {
            RewardSpinScript.instance.AddMoney(count);
            // Refreshes the label after StaticData has been credited and saved.
            moneyText.text = StaticData.GoldCurrent.ToString();
        }
        
        public void SetReward (int idItem, int count)
        {
            // A zero-coin entry counts as a loss and shows only the lose popup.
            if (count == 0) {
                popupWin.SetActive(false);
                popupLose.SetActive(true);
            } else {
                int format = 0;

                // Index 0 uses formatTitle[0], and indexes 1 to Length-1 use formatTitle[1]; for
                // example, with eight rewards, winning entry 3 worth 200 coins formats
                // formatTitle[1] with 200. This needs formatTitle to hold at least two entries.
                if (idItem > 0 && idItem < RewardSpinScript.instance.spinWheelSetup.rewardsList.Length)
                    format = 1;

                textTitle.text = string.Format (formatTitle [format], count);
                textCount.text = count.ToString();
                
                popupWin.SetActive(true);
                popupLose.SetActive(false);
                
                soundCoins.Play();
            }
        }

        // Управление активностью панели
        public void SetActive (bool active)
        {
            if (active) {
                panel.SetActive(active);
            } else {
                // With a popup open, this call only hides the popups and leaves the panel visible;
                // a second call then hides the panel.
                if (popupWin.activeSelf || popupLose.activeSelf) {
                    popupWin.SetActive(false);
                    popupLose.SetActive(false);
                } else {
                    panel.SetActive(active);
                }
            }
        }
        
	/// <summary>
	/// The string argument is not read; this only forwards to ActivateSpin.
	/// </summary>
	public void ZjzActivateSpin(string re)
	{
		Debug.Log("====> RewardSpinUIHandler.ZjzActivateSpin");
		ActivateSpin();
	}
    }
}
