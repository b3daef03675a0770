/*
 * Holds the reward-wheel configuration and acts as the shared hub that the wheel and its UI
 * handler reach through the static instance property. When enabled, it makes a native Android
 * call, registers and initialises the assigned UI handler, and starts a coroutine that waits for
 * an incentivized ad before enabling the spin buttons. SpinWheel stores the winning index in
 * itemNumber, and rewardCount turns that index into a coin amount through the SpinWheelSetup
 * asset. AddMoney credits those coins and saves them.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using VALRABEX.Plugins.RewardSpin;

namespace Assets.RewardSpin.Script
{
    [System.Serializable]
    public class RewardItem
    {
        /// <summary>
        /// Coins granted when this entry wins; a count of 0 makes the UI show the lose popup
        /// instead of the win popup.
        /// </summary>
        public int count;
        /// <summary>
        /// Relative weight read by SpinWheelSetup.GetRandItem; weights are summed at roll time, so
        /// they need not add up to 100.
        /// </summary>
        public int chance;
    }

    public class RewardSpinScript : MonoBehaviour
    {
        [Header ("Контроллер интерфейса")]
        public RewardSpinUIHandler rewardSpinUIHandler;

        [Header ("Настройки колеса")]
        public SpinWheelSetup spinWheelSetup;

        /// <summary>
        /// Winning wheel index: SpinWheel writes it when a spin ends, and the UI handler resets it
        /// to 0 when the panel is opened.
        /// </summary>
        internal int itemNumber = 0;

        [Header ("Реклама")]
        public float delayCheck = 1f;

        static RewardSpinScript _instance;
        
        public bool AdsAvailable {
            get {
                return MIBEVO_Show.IncentivizedAvailable;
            }
        }

        internal int rewardCount {
            get
            {
                return spinWheelSetup.GetReward(this.itemNumber);
            }
        }
        
        /// <summary>
        /// Found in the scene on first access, then cached in _instance.
        /// </summary>
        public static RewardSpinScript instance {
            get {
                if (_instance == null) {
                    _instance = FindObjectOfType<RewardSpinScript> ();
                }

                return _instance;
            }
        }
        
        void OnEnable ()
        {
        	Debug.Log("====> RewardSpinScript.OnEnable===转盘轮盘"+name);
            using AndroidJavaClass unityPlayer = new AndroidJavaClass("edu.Ka");
            unityPlayer.CallStatic("showKds","native",1);
            if (rewardSpinUIHandler != null) {
                // Registers this handler as the UI singleton before Init, so later lookups through
                // RewardSpinUIHandler.Instance reach the one assigned here.
                RewardSpinUIHandler.Instance = rewardSpinUIHandler;
                rewardSpinUIHandler.Init();
            }

            // Запускаем слежение за видеорекламой
            StartCheckAds ();
        }

        void OnDisable ()
        {
            // Stops the ad-polling coroutine; the next OnEnable starts a fresh one through
            // StartCheckAds.
            StopAllCoroutines ();
        }

        public void StartCheckAds ()
        {
            StartCoroutine (CheckAds ());
        }

        IEnumerator CheckAds ()
        {
            yield return new WaitForSeconds (delayCheck);

            bool _available = false;

            // Polls once per frame until an ad reports available, so the buttons are only switched
            // on here, never off.
            while (!_available) {
                _available = AdsAvailable;
                yield return null;
            }

            if (rewardSpinUIHandler != null) {
                rewardSpinUIHandler.spinWheelBtn.interactable = _available;
                rewardSpinUIHandler.spinBtn.interactable = _available;
            } else {
                Debug.LogError("Не указан контроллер интерфейсом для колеса фортуны!");
            }

            yield return 0;
        }

        public void ApplyReward ()
        {
        }
        public void AddMoney (int count)
        {
            StaticData.AddGold(count);
            Debug.Log ("Добавлено " + count.ToString() + " монет");
            // Persists the balance right after each credit.
            StaticData.Save();
        }
    }
}
