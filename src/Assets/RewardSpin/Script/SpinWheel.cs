/*
 * Rotates the wheel's RectTransform so it lands on a randomly chosen reward, then hands the result
 * to the rest of the reward system. StartSpin picks the index from SpinWheelSetup and computes a
 * total rotation of whole turns plus that item's offset. It then runs SpinTheWheel, which eases
 * the rotation over 5 or 10 seconds along an AnimationCurve and sets the spin sound's pitch from a
 * second curve. When the coroutine ends, RewardPlayer stores the index in RewardSpinScript, shows
 * the result through the UI handler and credits the coins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VALRABEX.Plugins.RewardSpin;

namespace Assets.RewardSpin.Script
{
    public class SpinWheel : MonoBehaviour
    {
        /// <summary>
        /// True while SpinTheWheel runs; StartSpin ignores calls while it is set.
        /// </summary>
        bool spinning;
        float anglePerItem;
        int randomTime;
        int itemNumber;

        [Header ("Звук вращения")]
        public AudioSource soundWheel;
        
        [Header ("Кривая анимации")]
        public bool useRandom = false;
        public AnimationCurve animationCurveSound;
        public AnimationCurve animationCurve;
        public List<AnimationCurve> animationCurves;
        
        [Header ("Объект который вращаем")]
        RectTransform transform;

        private static SpinWheel _instance;

        public static SpinWheel instance {
            get {
                if (_instance == null) {
                    _instance = FindObjectOfType<SpinWheel>();
                }

                return _instance;
            }
        }
        void OnEnable()
        {
            // A spin cut off by disabling the wheel starts again, so it still ends in a reward.
            if (spinning) {
                // Cleared first because StartSpin does nothing while spinning is true, and
                // disabling stops the coroutine without clearing the flag.
                spinning = false;
                StartSpin();
            }
        }
        void OnDisable()
        {
            StopAllCoroutines ();
            if (soundWheel) {
                soundWheel.Stop ();
            }
        }
        
        void  Start ()
        {
            // Replaces any instance cached by the lazy lookup with this component.
            _instance = this;
            SetupWheel();
        }
        
        void SetupWheel ()
        {
            ///Логика вращения 
            spinning = false;

            // Integer division: eight rewards give 45 degrees per item, and seven give 51.
            anglePerItem = 360 / RewardSpinScript.instance.spinWheelSetup.rewardsList.Length;
        }

        public void StartSpin ()
        {
            if (!spinning) {
                transform = GetComponent<RectTransform>();
                // Random.Range with int bounds excludes the maximum, so this is 1 or 2: the spin
                // lasts 5 or 10 seconds and adds speed or twice speed full turns.
                randomTime = Random.Range (1, 3);
                Debug.Log ("randomTime: " + randomTime);
                
                itemNumber = RewardSpinScript.instance.spinWheelSetup.GetRandItem();
               
                // For example, speed 3, randomTime 2, item 2 and 45 degrees per item give 3*360*2
                // + 2*45 = 2250 degrees.
                float maxAngle = (float)RewardSpinScript.instance.spinWheelSetup.speed * 360 * randomTime + (itemNumber * anglePerItem);

                if(gameObject.activeInHierarchy)
                {
                    Debug.Log("randomTime 2: " + (5.0f * randomTime));
                }

                StartCoroutine (SpinTheWheel ((5.0f * randomTime), maxAngle));
                
            }
        }

        IEnumerator SpinTheWheel (float time, float maxAngle)
        {
			Debug.Log("!!!!!!");
            spinning = true;
            
            float timer = 0.0f;
            float startAngle = transform.eulerAngles.z;
            // Made relative to the current angle, so the final angle, startAngle plus this value,
            // equals the total computed in StartSpin whatever angle the wheel starts from.
            maxAngle = maxAngle - startAngle;

            int animationCurveNumber = Random.Range (0, animationCurves.Count);

            if(useRandom)
                Debug.Log ("Animation Curve №" + animationCurveNumber);
            
            // With useRandom set, one curve is picked at random from animationCurves; otherwise
            // the single animationCurve field is used.
            AnimationCurve animationCurve = useRandom ? animationCurves [animationCurveNumber] : this.animationCurve;

            if (soundWheel) {
        		Debug.Log("soundWheel");
                soundWheel.loop = true;
                soundWheel.Play ();
            }

            Vector3 vector = Vector3.zero;
            Debug.Log("timer 1: " + timer);
            Debug.Log("time 1: " + time);
            while (timer < time) {
                Debug.Log("timer 2: " + timer);
                Debug.Log("time 2: " + timer);
                        
                // The curve maps the elapsed fraction to a fraction of the rotation; the exact
                // target is set after the loop, so the curve's last value does not change where
                // the wheel stops.
                float angle = maxAngle * animationCurve.Evaluate(timer / time);

                vector.z = angle + startAngle;
                transform.eulerAngles = vector;

                Debug.Log("time 1: " + Time.unscaledDeltaTime);

                // Unscaled time keeps the spin running when Time.timeScale is 0, and the
                // 0.15-second cap stops one long frame from jumping the animation ahead.
                timer += Mathf.Clamp (Time.unscaledDeltaTime, 0f, 0.15f);
                Debug.Log("time 3: " + timer);
                if (soundWheel) {
                    soundWheel.pitch = animationCurveSound.Evaluate (timer / time);
                }

                yield return null;
            }

            vector.z = maxAngle + startAngle;
            transform.eulerAngles = vector;
            spinning = false;
            if (soundWheel) {
                soundWheel.Stop ();
            }

            RewardPlayer();
        }
        void RewardPlayer ()
        {
            // Stored before SpinCompleted and AddMoney, since both read rewardCount from this
            // index.
            RewardSpinScript.instance.itemNumber = itemNumber;
			Debug.Log(string.Format("Вы выйграли приз №{0}: {1}", itemNumber, RewardSpinScript.instance.rewardCount));
            RewardSpinUIHandler.Instance.SpinCompleted ();
            
            RewardSpinUIHandler.Instance.AddMoney (RewardSpinScript.instance.rewardCount);
        }
    }
}
