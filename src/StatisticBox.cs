/*
 * Fills a stats panel from static data and the player's live stats: numeric texts, herd and breed
 * icons for allies and children, and a level and experience readout with a slider. Show runs on
 * Start and can be called again to refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatisticBox : MonoBehaviour
{
    public Text level;
    public Text health;
    public Text hunger;
    public Text energy;
    public Text attack;
    public Text armor;
    public Text regenHp;

    public GameObject[] herd;
    public GameObject[] breed;
    public RectTransform herd_parent;
    public Text message_herd;
    public Text message_breed;
    public float herd_width_base = 100;

    public Text InfoLevlText;

    public Slider ExpSlider;

    void Start()
    {
        Show();
    }

    public void Show()
    {
        level.text = StaticData.PlayerLevel.ToString();
        health.text = PlayerController.Instance.Stats[StatType.health].ToString();
        hunger.text = PlayerController.Instance.Stats[StatType.hunger].ToString();
        attack.text = PlayerController.Instance.Stats[StatType.damage].ToString();
        armor.text = PlayerController.Instance.Stats[StatType.armor].ToString();
        regenHp.text = PlayerController.Instance.Stats[StatType.regenHp].ToString();
        energy.text = PlayerController.Instance.Stats[StatType.energy].ToString();

        // Each placeholder message shows only while its count is zero.
        message_herd.gameObject.SetActive(StaticData.ally_info.AllyCount == 0);
        message_breed.gameObject.SetActive(StaticData.ally_info.ChildCount == 0);

        // With the default base of 100, 3 allies give a row width of 300.
        herd_parent.sizeDelta = new Vector2(herd_width_base * StaticData.ally_info.AllyCount, herd_parent.sizeDelta.y);

        // Entries up to each count are switched on and none are switched off, so herd and breed
        // need at least as many items as the counts.
        for (int i = 0; i < StaticData.ally_info.AllyCount; i++)
        {
            herd[i].SetActive(true);
        }

        for (int i = 0; i < StaticData.ally_info.ChildCount; i++)
        {
            breed[i].SetActive(true);
        }

        // Repeats the ExpTotal rule inline for the denominator, so level 7 shows exp out of 700.
        InfoLevlText.text = string.Format("等级: {0} 经验: {1}/{2}", StaticData.PlayerLevel.ToString(), StaticData.ExpCurrent.ToString(), StaticData.ExpToLevel.Length <= StaticData.PlayerLevel ? (StaticData.ExpToLevel[StaticData.ExpToLevel.Length - 1] + (StaticData.PlayerLevel - StaticData.ExpToLevel.Length + 1) * 50).ToString() : StaticData.ExpToLevel[StaticData.PlayerLevel - 1].ToString());
        // The float cast avoids integer division: 250 exp at level 5 gives 250/500 = 0.5.
        ExpSlider.value = StaticData.ExpCurrent / (float)(StaticData.ExpToLevel.Length <= StaticData.PlayerLevel ? StaticData.ExpToLevel[StaticData.ExpToLevel.Length - 1] + (StaticData.PlayerLevel - StaticData.ExpToLevel.Length + 1) * 50 : StaticData.ExpToLevel[StaticData.PlayerLevel - 1]);
    }
}
