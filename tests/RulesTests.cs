/*
 * Checks the progress rules in `StaticData` and `PlayerStats` directly, with no scene loaded.
 * These cover the experience table, stat values and prices, saving across runs, stat clamping with
 * change events, and herd capacities by level.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The progress rules that need no scene.
    /// </summary>
    public class RulesTests
    {
        [Fact]
        public void ExperienceNeededFollowsTheTableThenFiftyALevel()
        {
            using var play = new Play();
            StaticData.PlayerLevel = 1;
            Assert.Equal(100, StaticData.ExpTotal);
            StaticData.PlayerLevel = 5;
            Assert.Equal(500, StaticData.ExpTotal);
            StaticData.PlayerLevel = 6;
            // Levels 1 to 5 need 100 times the level. Level 6 needs 650, and each level after adds
            // 50, so level 8 needs 750.
            Assert.Equal(650, StaticData.ExpTotal);
            StaticData.PlayerLevel = 8;
            Assert.Equal(750, StaticData.ExpTotal);
        }

        [Fact]
        public void StatValuesAndPricesFollowTheirLevels()
        {
            using var play = new Play();
            StaticData.StatLevels[StatType.health] = 3;
            StaticData.StatLevels[StatType.energy] = 2;
            StaticData.StatLevels[StatType.damage] = 1;
            // Health at level 3 and energy at level 2 both come to 120, while damage at level 1 is
            // 15. The prices are 600 at health level 3 and 200 at damage level 1.
            Assert.Equal(120, StaticData.GetStatValue(StatType.health));
            Assert.Equal(120, StaticData.GetStatValue(StatType.energy));
            Assert.Equal(15, StaticData.GetStatValue(StatType.damage));
            Assert.Equal(600, StaticData.GetUpgradePrice(StatType.health));
            Assert.Equal(200, StaticData.GetUpgradePrice(StatType.damage));
            Assert.Equal(StaticData.GetStatValue(StatType.energy) + StaticData.GetStatValueNext(StatType.energy),
                StaticData.GetStatValue(StatType.energy) + 20);
        }

        [Fact]
        public void ProgressSurvivesSaveAndANewRun()
        {
            using var play = new Play();
            Assert.Equal(200, StaticData.GoldCurrent);
            StaticData.GoldCurrent = 777;
            StaticData.ExpCurrent = 42;
            StaticData.PlayerLevel = 4;
            StaticData.HigestLevel = 9;
            StaticData.StatLevels[StatType.armor] = 3;
            StaticData.ally_info.AllyCount = 2;
            // Restarting at the menu must reload every value that was set, including the ally
            // count kept in `ally_info`.
            play.Start("menu");
            Assert.Equal(777, StaticData.GoldCurrent);
            Assert.Equal(42, StaticData.ExpCurrent);
            Assert.Equal(4, StaticData.PlayerLevel);
            Assert.Equal(9, StaticData.HigestLevel);
            Assert.Equal(3, StaticData.StatLevels[StatType.armor]);
            Assert.Equal(2, StaticData.ally_info.AllyCount);
        }

        [Fact]
        public void StatsClampAndReportEveryChange()
        {
            var stats = new PlayerStats(new Dictionary<StatType, int> { [StatType.health] = 10, [StatType.energy] = 10 });
            var seen = new List<(StatType, int)>();
            stats.OnValueChanged += (t, v) => seen.Add((t, v));
            // Setting a value raises `OnValueChanged` with the stat and its new value.
            stats[StatType.health] = 8;
            Assert.Equal(new[] { (StatType.health, 8) }, seen);
            // Adding 5 to 8 is clamped to the maximum of 10, and subtracting 20 is clamped to 0.
            stats.AddValue(StatType.health, 5);
            Assert.Equal(10, stats[StatType.health]);
            stats.AddValue(StatType.health, -20);
            Assert.Equal(0, stats[StatType.health]);
            stats.Decriment(StatType.energy);
            Assert.Equal(9, stats.GetCurrentValue(StatType.energy));
            // Lowering the maximum to 5 leaves the current 9 in place. Only the next set of 7 is
            // clamped to 5, and that clamped value is the last one reported.
            stats.SetMaxValue(StatType.energy, 5);
            Assert.Equal(9, stats.GetCurrentValue(StatType.energy));
            stats.SetCurrentValue(StatType.energy, 7);
            Assert.Equal(5, stats.GetCurrentValue(StatType.energy));
            Assert.Contains((StatType.health, 0), seen);
            Assert.Equal((StatType.energy, 5), seen[seen.Count - 1]);
        }

        [Fact]
        public void AllyAndChildCapacityCountThresholdsReached()
        {
            using var play = new Play();
            var info = StaticData.ally_info;
            (int, int, int, int) At(int level)
            {
                StaticData.PlayerLevel = level;
                // The next threshold is reported only while a capacity is below its cap of 4
                // allies or 3 children. Otherwise it is 0.
                return (info.AllyCapacity, info.ChildCapacity, info.AllyCapacity < 4 ? info.NextAllyLevel : 0, info.ChildCapacity < 3 ? info.NextChildLevel : 0);
            }
            Assert.Equal((1, 0, 3, 10), At(1));
            // Ally capacity goes from 1 to 2 at level 3 and reaches 4 by level 9. Child capacity
            // goes to 2 by level 20 and to 3 at level 30.
            Assert.Equal((2, 0, 6, 10), At(3));
            Assert.Equal((4, 0, 0, 10), At(9));
            Assert.Equal((4, 2, 0, 30), At(20));
            Assert.Equal((4, 3, 0, 0), At(30));
            info.Init(3, 0);
            StaticData.PlayerLevel = 9;
            // With 3 allies at level 9, one more is allowed. With 4 allies and 3 children, neither
            // taming nor breeding is allowed.
            Assert.True(info.AllyAllowed);
            info.Init(4, 3);
            Assert.False(info.AllyAllowed);
            Assert.False(info.ChildAllowed);
        }
    }
}
