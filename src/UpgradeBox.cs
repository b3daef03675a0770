/*
 * Upgrade panel. Init maps each stat type to its UpgradeItem, and Show fills the gold labels, each
 * item's bar, price and next value, and the crit icon from StaticData. IncreaseStat spends gold on
 * one level, applies it to the player, saves, and refreshes this panel and the statistics box.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeBox : MonoBehaviour
{

    public UpgradeItem health;
    public UpgradeItem hunger;
    public UpgradeItem energy;
    public UpgradeItem damage;
    public UpgradeItem armor;
	public UpgradeItem regenHp;

	[Space(5)]
    public Text gold;
	[Space(5)]
	public Text mainGold;
	public Image crit;
	[Space(5)]
	public Sprite crit_locked;
	public Sprite crit_unlocked;

    /// <summary>
    /// Built in Init; Show walks this map, so a stat missing from it gets no row.
    /// </summary>
    Dictionary<StatType, UpgradeItem> items;

    public StatisticBox statisticBox;

    void Awake()
    {
        Init();
    }

    public void Init()
    {
        items = new Dictionary<StatType, UpgradeItem>();
        items.Add(StatType.health, health);
        items.Add(StatType.hunger, hunger);
        items.Add(StatType.energy, energy);
        items.Add(StatType.damage, damage);
        items.Add(StatType.armor, armor);
		items.Add(StatType.regenHp, regenHp);
        Show();
    }

    public void Show()
    {
        gold.text = StaticData.GoldCurrent.ToString();
		mainGold.text = StaticData.GoldCurrent.ToString();
        foreach (KeyValuePair<StatType, UpgradeItem> pair in items)
        {
            // The cast before dividing avoids integer division: level 3 of 10 gives 0.3, not 0.
            float percentage = (float) StaticData.StatLevels[pair.Key] / StaticData.MAX_STATS_LEVEL;
            pair.Value.SetValue(percentage, StaticData.GetUpgradePrice(pair.Key),
                StaticData.GetStatValueNext(pair.Key));
        }

        // Locked sprite below the crit unlock level, unlocked sprite at or above it.
        crit.sprite = StaticData.PlayerLevel < StaticData.PLAYER_LEVEL_SPECIAL_CRIT ? crit_locked : crit_unlocked;
    }

    /// <summary>
    /// Takes an int so a UI button event can pass it; the value is cast to StatType. With too
    /// little gold, nothing changes.
    /// </summary>
    public void IncreaseStat(int s_type)
    {
        var type = (StatType) s_type;
        if (StaticData.GoldCurrent < StaticData.GetUpgradePrice(type))
        {
            return;
        }

        // The price is read before the level rises, so the cost is the current level's price.
        StaticData.GoldCurrent -= StaticData.GetUpgradePrice(type);
        StaticData.StatLevels[type]++;
        PlayerController.Instance.StatIncreased(type);
        StaticData.Save();
        Show();
        statisticBox.Show();
    }
}
