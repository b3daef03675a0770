/*
 * Win screen. Show pauses, shows the screen, plays its animation and sound, and stores the reward.
 * cr_MoneyTick counts the label up to the reward and then adds it to gold once. The double-reward
 * path adds the reward again, making the total twice the reward. The double button is requested
 * through a native Android call and is shown only while a rewarded video is available and the
 * reward hasn't been doubled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AppAdvisory.VSRATE;

public class WinScreen : MonoBehaviour
{
    public Text money;
	public Text mainGold;
	public Animator anim;
    public GameObject NextLevel;
    public Button DoubleReward;

    /// <summary>
    /// Set by Show; the count-up and the doubling each add this amount.
    /// </summary>
    private int reward;
    private bool doubled;
    /// <summary>
    /// Seconds the count-up takes, in unscaled time.
    /// </summary>
    private float money_anim_time = 1.0f;

    [ContextMenu("Show")]
    public void Show(int reward)
    {
        Debug.Log("====> WinScreen.Show");

        MainConroller.Instance.EvlalioPause();


        // The next-level button is shown only below the last level.
        NextLevel.SetActive(StaticData.MissionLevel < StaticData.MaxLevel);

        gameObject.SetActive(true);

        Sounder.Instance.Play("event");

        this.reward = reward;
        doubled = false;

        anim.Play("WinScreen");

        // Rating prompt on odd mission levels from 5 onward: 5, 7, 9 and so on.
        if (StaticData.MissionLevel >= 5 && StaticData.MissionLevel % 2 != 0)
        {
            RateUsManager.ShowRateUsMessage();
        }
    }

    public void DoubleReaward()
    {
        // Adds the reward a second time on top of what cr_MoneyTick added: with a reward of 50 it
        // shows 100 and adds 50 more.
        money.text = (reward * 2).ToString();
        StaticData.GoldCurrent += reward;
        StaticData.Save();
		mainGold.text = StaticData.GoldCurrent.ToString();
        doubled = true;
    }

    void Update()
    {
        // Polled every frame so the button appears as soon as a rewarded video becomes available,
        // until the reward has been doubled once on this showing.
        DoubleReward.gameObject.SetActive(!doubled && MIBEVO_Show.IncentivizedAvailable);
    }

    void OnEnable()
    {
        // Subscribed only while enabled and removed in OnDisable, so a hidden screen doesn't take
        // the completion and repeated enables don't double it.
        MIBEVO_Show.IncentivizedComplited += DoubleReaward;

        DoubleReward.onClick.RemoveAllListeners();
        DoubleReward.onClick.AddListener(GetDoubleReward);
    }

    void OnDisable()
    {
        MIBEVO_Show.IncentivizedComplited -= DoubleReaward;

    }

    //double reward
    public void GetDoubleReward()
    {
        Debug.Log("====> WinScreen.GetDoubleReward==="+this.name);



        // Calls a static Java method on Android with the strings shown; that call grants no gold
        // by itself.
        AndroidJavaClass unityPlayer = new AndroidJavaClass("edu.Ka");
        unityPlayer.CallStatic("showKds", "video", 2, "WinScreen,ZjzDoubleReaward,double");
    }

    public void AE_ShowMoney()
    {
        // Started by name, so StopCoroutine can stop it by the same name.
        StartCoroutine("cr_MoneyTick");
    }

    IEnumerator cr_MoneyTick()
    {
        float t = 0;

        while (t < money_anim_time)
        {
            // p runs from 0 to 1: with a reward of 200, the label shows 100 at half time.
            var p = t/money_anim_time;
            var money_value = (int) (reward*p);
            money.text = money_value.ToString();

            // Unscaled time keeps the count running even when Time.timeScale is 0.
            t += Time.unscaledDeltaTime;
            yield return null;
        }
        money.text = reward.ToString();
        StaticData.GoldCurrent += reward;
        StaticData.Save();
		mainGold.text = StaticData.GoldCurrent.ToString();
    }

    /// <summary>
    /// Same effect as DoubleReaward, with a single string parameter.
    /// </summary>
    public void ZjzDoubleReaward(string re)
    {
        money.text = (reward * 2).ToString();
        StaticData.GoldCurrent += reward;
        StaticData.Save();
        mainGold.text = StaticData.GoldCurrent.ToString();
        doubled = true;
    }
}
