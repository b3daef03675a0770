/*
 * Earns 50 coins through a rewarded video. Each frame, the button is interactable only while an
 * incentivized ad is available. Pressing it requests a video through a native Android call;
 * ZjzGiveReward then adds the coins and updates the label. GiveReward and NoReward both drop the
 * GiveReward subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class EarnButton : MonoBehaviour
{
    public Text moneyText;
    public Button earnButton;
    
    void Start ()
    {
        MIBEVO_Show.IncentivizedIncomplited += NoReward;
    }

    void OnDestroy ()
    {
        MIBEVO_Show.IncentivizedIncomplited -= NoReward;
    }

    void NoReward()
    {
        MIBEVO_Show.IncentivizedComplited -= GiveReward;
    }

    void ChangeMoneyText(Int32 newVal)
    {
        // Shows the current StaticData balance; the argument is not read.
        moneyText.text = StaticData.GoldCurrent.ToString();
    }

    void GiveReward()
    {
        Debug.Log("GiveReward");
        StaticData.GoldCurrent += 50; 
        moneyText.text = StaticData.GoldCurrent.ToString();
        MIBEVO_Show.IncentivizedComplited -= GiveReward;
    }

    void OnEnable()
    {
        // All listeners are removed first, so repeated enables leave a single click handler.
        earnButton.onClick.RemoveAllListeners();
        earnButton.onClick.AddListener(EarnButtonHandler);
        ChangeMoneyText(StaticData.GoldCurrent);
    }

    public void EarnButtonHandler()
    {
        Debug.Log("====> EarnButton.EarnButtonHandler===" + name);
        AndroidJavaClass unityPlayer = new AndroidJavaClass("edu.Ka");
        unityPlayer.CallStatic("showKds", "video", 2, "EarnButton,ZjzGiveReward,add50");
    }

    void Update()
    {
        earnButton.interactable = MIBEVO_Show.IncentivizedAvailable;
    }
	
	public void ZjzGiveReward(String re)
	{
		Debug.Log("====> EarnButton.ZjzGiveReward===");
		StaticData.GoldCurrent += 50; 
        moneyText.text = StaticData.GoldCurrent.ToString();
	}
}
