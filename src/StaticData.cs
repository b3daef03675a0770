/*
 * Holds game progress as static state: gold, experience and level, tutorial flag, per-stat upgrade
 * levels with price tables, audio clips, and ally and child counts in AllyInfo. Init must run
 * first. It builds the dictionaries and AllyInfo, loads clips, then restores from PlayerPrefs or
 * writes defaults. AddGold, LoadDefault and the AllyInfo count setters each call Save, which
 * writes the persisted values back under fixed keys. AllyInfo turns PlayerLevel into how many
 * allies and children are unlocked.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class StaticData
{
    public static int GoldCurrent = 1000;

    /// <summary>
    /// Experience needed to leave the current level, with PlayerLevel at least 1. Levels 1 to 5
    /// read ExpToLevel directly, so level 3 needs 300. From level 6 on it is the last entry plus 50
    /// per level past it: level 6 needs 650 and level 7 needs 700. AddExp and StatisticBox apply
    /// the same rule.
    /// </summary>
    public static int ExpTotal
    {
        get
        {
            if (ExpToLevel.Length <= PlayerLevel)
                return ExpToLevel[ExpToLevel.Length - 1] + (PlayerLevel - ExpToLevel.Length + 1) * 50;
            else
                return ExpToLevel[PlayerLevel - 1];
        }
    }
    /// <summary>
    /// Its length sets where the +50 rule takes over, so resizing it shifts every threshold above
    /// its last entry.
    /// </summary>
    public static int[] ExpToLevel = new int[] { 100, 200, 300, 400, 500, 600 };

    public static int ExpCurrent = 0;

    public static int PlayerLevel = 1;

    public static int MissionLevel = 1;

    public static int HigestLevel = 1;

    public static bool TutorialCompleted = false;

    public static int MaxLevel
    {
        get { return 30; }
    }

    /// <summary>
    /// Stat level cap: UpgradeBox shows MAX there; the price table reaches it.
    /// </summary>
    public const int MAX_STATS_LEVEL = 10;

    /// <summary>
    /// Player level from which UpgradeBox shows the crit icon unlocked.
    /// </summary>
    public const int PLAYER_LEVEL_SPECIAL_CRIT = 5;

    /// <summary>
    /// Null until Init runs, so stat accessors, Save and Load all need Init first.
    /// </summary>
    public static Dictionary<StatType, int> StatLevels;
    /// <summary>
    /// Each array holds 11 prices indexed by stat level minus 1, covering levels 1 through 11.
    /// </summary>
    public static Dictionary<StatType, int[]> StatUpgradePrices;
    public static Dictionary<string, AudioClip> Audio;

    public static AllyInfo ally_info;

    /// <summary>
    /// Raises the level at most once per call and carries the surplus. The level rises only when
    /// ExpCurrent exceeds the threshold; reaching it exactly is not enough. Example: level 2 with
    /// 150 exp, adding 100 gives 250 &gt; 200, leaving 50 at level 3. Nothing is saved here.
    /// </summary>
    public static void AddExp(int value)
    {
        ExpCurrent += value;

        // Below level 6 the threshold comes from the table and PlayerController.Instance.Gain runs
        // on level up. The other branch uses the ExpTotal formula and makes no Gain call.
        if (ExpToLevel.Length > PlayerLevel)
        {
            if (ExpCurrent > ExpToLevel[PlayerLevel - 1])
            {
                ExpCurrent -= ExpToLevel[PlayerLevel - 1];
                PlayerLevel++;
                PlayerController.Instance.Gain();
            }
        }
        else
        {
            int needExp = ExpToLevel[ExpToLevel.Length - 1] + (PlayerLevel - ExpToLevel.Length + 1) * 50;
            if (ExpCurrent > needExp)
            {
                ExpCurrent -= needExp;
                PlayerLevel++;
            }
        }
    }

    /// <summary>
    /// Every gold change writes all persisted values through Save.
    /// </summary>
    public static void AddGold(int value)
    {
        GoldCurrent += value;
        Save();
    }

    private static bool loaded = false;
    public static void Init()
    {
        if (loaded)
            return;

        // ally_info and StatLevels must exist before Load fills them and before Save, reached
        // through LoadDefault, reads them.
        ally_info = new AllyInfo();
        StatLevels = new Dictionary<StatType, int>();
        StatLevels.Add(StatType.health, 1);
        StatLevels.Add(StatType.hunger, 1);
        StatLevels.Add(StatType.energy, 1);
        StatLevels.Add(StatType.damage, 1);
        StatLevels.Add(StatType.armor, 1);
        StatLevels.Add(StatType.regenHp, 1);
        StatUpgradePrices = new Dictionary<StatType, int[]>();
        StatUpgradePrices.Add(StatType.health, new int[] { 200, 400, 600, 800, 1000, 1200, 1400, 1600, 1800, 2000, 2200 });
        StatUpgradePrices.Add(StatType.damage, new int[] { 200, 400, 600, 800, 1000, 1200, 1400, 1600, 1800, 2000, 2200 });
        StatUpgradePrices.Add(StatType.armor, new int[] { 200, 400, 600, 800, 1000, 1200, 1400, 1600, 1800, 2000, 2200 });
        StatUpgradePrices.Add(StatType.regenHp, new int[] { 200, 400, 600, 800, 1000, 1200, 1400, 1600, 1800, 2000, 2200 });
        StatUpgradePrices.Add(StatType.hunger, new int[] { 200, 400, 600, 800, 1000, 1200, 1400, 1600, 1800, 2000, 2200 });
        StatUpgradePrices.Add(StatType.energy, new int[] { 200, 400, 600, 800, 1000, 1200, 1400, 1600, 1800, 2000, 2200 });

        InitAudio();
        // Runs after the level-1 defaults are set, so saved values overwrite them.
        Load();
        loaded = true;
    }

    /// <summary>
    /// Price to raise a stat from its current level; health at level 3 costs 600. A level above 11
    /// or a stat missing from either dictionary throws.
    /// </summary>
    public static int GetUpgradePrice(StatType type)
    {
        return StatUpgradePrices[type][StatLevels[type] - 1];
    }

    /// <summary>
    /// Health and hunger are 90+10·level (100 at level 1), energy 80+20·level, damage 13+2·level,
    /// armor equals the level, regenHp 3+2·level. Any other StatType falls back to the energy
    /// formula but still needs a StatLevels entry.
    /// </summary>
    public static int GetStatValue(StatType type)
    {
        switch (type)
        {
            case StatType.health: return (90 + StatLevels[type] * 10);
            case StatType.hunger: return (90 + StatLevels[type] * 10);
            case StatType.energy: return 80 + StatLevels[type] * 20;
            case StatType.damage: return (13 + StatLevels[type] * 2);
            case StatType.armor: return (StatLevels[type]);
            case StatType.regenHp: return (3 + StatLevels[type] * 2);
        }
        return 80 + StatLevels[type] * 20;
    }

    /// <summary>
    /// Per-level gain matching each coefficient in GetStatValue, so current value plus this equals
    /// the next level's value.
    /// </summary>
    public static int GetStatValueNext(StatType type)
    {
        switch (type)
        {
            case StatType.health: return 10;
            case StatType.hunger: return 10;
            case StatType.energy: return 20;
            case StatType.damage: return 2;
            case StatType.armor: return 1;
            case StatType.regenHp: return 2;
        }
        return 20;
    }

    /// <summary>
    /// Keys each AudioClip under the Resources path "sound" by clip name; when names repeat, the
    /// first one returned is kept.
    /// </summary>
    static void InitAudio()
    {
        Audio = new Dictionary<string, AudioClip>();
        string path = "sound";
        AudioClip[] clips = Resources.LoadAll<AudioClip>(path);
        foreach (var clip in clips)
        {
            if (!Audio.ContainsKey(clip.name))
                Audio.Add(clip.name, clip);
        }
    }

    public static void Save()
    {
        PlayerPrefs.SetInt("GoldCurrent", GoldCurrent);
        // ExpCurrent is stored under the key "GoldTotal", and Load reads it back from that same
        // key.
        PlayerPrefs.SetInt("GoldTotal", ExpCurrent);
        PlayerPrefs.SetInt("PlayerLevel", PlayerLevel);
        PlayerPrefs.SetInt("HigestLevel", HigestLevel);
        PlayerPrefs.SetInt("TutorialCompleted", TutorialCompleted ? 1 : 0);

        PlayerPrefs.SetInt("ChildCount", ally_info.ChildCount);
        PlayerPrefs.SetInt("AllyCount", ally_info.AllyCount);
        

        PlayerPrefs.SetInt("HealthLevel", StatLevels[StatType.health]);
        PlayerPrefs.SetInt("HungerLevel", StatLevels[StatType.hunger]);
        PlayerPrefs.SetInt("EnergyLevel", StatLevels[StatType.energy]);
        PlayerPrefs.SetInt("DamageLevel", StatLevels[StatType.damage]);
        PlayerPrefs.SetInt("ArmorLevel", StatLevels[StatType.armor]);
        PlayerPrefs.SetInt("RegenHpLevel", StatLevels[StatType.regenHp]);
    }

    public static void Load()
    {
        // The "GoldCurrent" key marks whether a save exists; without it the defaults are applied
        // and saved.
        if (!PlayerPrefs.HasKey("GoldCurrent"))
        {
            LoadDefault();
            return;
        }

        GoldCurrent = PlayerPrefs.GetInt("GoldCurrent");
        ExpCurrent = PlayerPrefs.GetInt("GoldTotal");
        PlayerLevel = PlayerPrefs.GetInt("PlayerLevel");
        HigestLevel = PlayerPrefs.GetInt("HigestLevel");
        TutorialCompleted = PlayerPrefs.GetInt("TutorialCompleted") == 1;

        // AllyInfo.Init bypasses the saving setters, so restoring counts does not trigger Save
        // partway through loading.
        ally_info.Init(PlayerPrefs.GetInt("AllyCount", 0), PlayerPrefs.GetInt("ChildCount", 0));

        StatLevels[StatType.health] = PlayerPrefs.GetInt("HealthLevel");
        StatLevels[StatType.hunger] = PlayerPrefs.GetInt("HungerLevel");
        StatLevels[StatType.energy] = PlayerPrefs.GetInt("EnergyLevel");
        StatLevels[StatType.damage] = PlayerPrefs.GetInt("DamageLevel");
        StatLevels[StatType.armor] = PlayerPrefs.GetInt("ArmorLevel");
        StatLevels[StatType.regenHp] = PlayerPrefs.GetInt("RegenHpLevel");
    }

    /// <summary>
    /// Starts a profile with 200 gold and every stat at level 1, then saves. ally_info keeps its
    /// counts, which are 0 right after Init.
    /// </summary>
    public static void LoadDefault()
    {
        Debug.Log("Default Load");
        GoldCurrent = 200;
        ExpCurrent = 0;
        PlayerLevel = 1;
        HigestLevel = 1;
        TutorialCompleted = false;

        StatLevels[StatType.health] = 1;
        StatLevels[StatType.hunger] = 1;
        StatLevels[StatType.energy] = 1;
        StatLevels[StatType.damage] = 1;
        StatLevels[StatType.armor] = 1;
        StatLevels[StatType.regenHp] = 1;

        Save();
    }
}

public class AllyInfo
{
    private int ally_count;
    private int child_count;

    /// <summary>
    /// Must stay ascending, since the capacity loops stop at the first threshold above the level.
    /// </summary>
    public readonly int[] levels_to_ally = new int[] { 1, 3, 6, 9 };
    public readonly int[] levels_to_child = new int[] { 10, 20, 30 };

    public void Init(int ally_count, int child_count)
    {
        this.ally_count = ally_count;
        this.child_count = child_count;
    }

    /// <summary>
    /// Setting either count saves all static data at once.
    /// </summary>
    public int AllyCount
    {
        get { return ally_count; }
        set
        {
            ally_count = value;
            StaticData.Save();
        }
    }

    public int ChildCount
    {
        get { return child_count; }
        set
        {
            child_count = value;
            StaticData.Save();
        }
    }

    /// <summary>
    /// Counts the thresholds at or below PlayerLevel, so level 20 gives 2; past the last threshold
    /// it is the number of thresholds.
    /// </summary>
    public int ChildCapacity
    {
        get
        {
            for (int i = 0; i < levels_to_child.Length; i++)
            {
                if (levels_to_child[i] > StaticData.PlayerLevel)
                    return i;
            }
            return levels_to_child.Length;
        }
    }

    /// <summary>
    /// At level 5 thresholds 1 and 3 are reached and 6 is not, so capacity is 2; from level 9 it is
    /// 4.
    /// </summary>
    public int AllyCapacity
    {
        get
        {
            for (int i = 0; i < levels_to_ally.Length; i++)
            {
                if (levels_to_ally[i] > StaticData.PlayerLevel)
                    return i;
            }
            return levels_to_ally.Length;
        }
    }

    public bool ChildAllowed
    {
        get { return child_count < ChildCapacity; }
    }

    public bool AllyAllowed
    {
        get { return ally_count < AllyCapacity; }
    }

    /// <summary>
    /// The next threshold to reach; AllyFound reads it only while one is left.
    /// </summary>
    public int NextAllyLevel
    {
        get { return levels_to_ally[AllyCapacity]; }
    }

    /// <summary>
    /// At level 15 capacity is 1, so this gives 20; from level 30 the index equals the array length
    /// and reading throws.
    /// </summary>
    public int NextChildLevel
    {
        get { return levels_to_child[ChildCapacity]; }
    }
}
