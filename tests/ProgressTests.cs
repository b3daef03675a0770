/*
 * Drives the game scene through scripted player steps to check allies, quests, achievements,
 * upgrades and statistics. Each test opens a `Play` session and feeds it text commands such as
 * goto, wait and click. It then reads the screen back as lines like "text Name: value" and
 * compares them with what the rules should produce. The helpers `Creature`, `Strike` and `Offer`
 * find or spawn a target, land one attack, or re-roll the quest offer. Several tests restart the
 * scene with `Start` to prove that progress kept in `StaticData` and `PlayerPrefs` survives a new
 * run.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Allies, quests, achievements, upgrades and statistics on the game scene.
    /// </summary>
    public class ProgressTests
    {
        /// <summary>
        /// A living creature of the kind, spawned when there is none.
        /// </summary>
        static NPCBehaviour Creature(string kind) => Object.FindObjectsOfType<NPCBehaviour>()
            .FirstOrDefault(n => n.name.StartsWith(kind + " ") && !n.isDead) ?? BotController.Instance.Spawn(kind);

        /// <summary>
        /// Sets the player down at a living creature of the kind and strikes once.
        /// </summary>
        static NPCBehaviour Strike(Play play, string kind)
        {
            // Only a living creature whose name starts with the kind and a space counts, so "Rat"
            // matches "Rat 1" but not a name such as "Ratling 1". When none is alive, a fresh one
            // is spawned, so the caller always gets a target.
            var npc = Creature(kind);
            // The short wait before clicking lets the attack control appear at the target. The
            // wait after it lets the blow land before the caller reads any counters.
            play.Do("goto " + npc.name, "wait 0.1", "click Attack", "wait 0.6");
            return npc;
        }

        /// <summary>
        /// Opens the quest giver's offer, cancelling it until it offers the quest named.
        /// </summary>
        static void Offer(Play play, string description)
        {
            // The offer is rolled again by cancelling, leaving for Main and coming back. The loop
            // has no limit, so it keeps going until the wanted description shows up.
            play.Do("goto Quest giver", "wait 0.2");
            // `Line` may return null when no offer is shown, and `Contains` would then throw, so
            // the offer panel must be open at each check.
            while (!play.Line("text Offer").Contains(description))
                play.Do("click Cancel", "goto Main", "wait 0.2", "goto Quest giver", "wait 0.2");
        }

        // ---- allies ----

        [Fact]
        public void TamedAllyFollowsFightsThePlayersTargetAndComesBack()
        {
            using var play = new Play("game");
            play.Do("wait 0.5", "goto Ally 1", "wait 0.3");
            // Before taming, the prompt at an untamed ally reads "ally".
            Assert.StartsWith("image Ally: ally,", play.Line("image Ally:"));
            play.Do("click Ally", "wait 0.1");
            var ally = Play.Find<Ally>("Ally 1");
            Assert.True(ally.ally);
            Assert.Equal(1, StaticData.ally_info.AllyCount);
            // Tamed allies are saved as a comma-separated list of indexes, and "0" here is Ally 1.
            // A later test writes "0,1,2,3" for all four.
            Assert.Equal("0", PlayerPrefs.GetString("TamedAllies"));

            var player = PlayerController.Instance.transform;
            // The player is moved 8 units away. After 1.5 s the ally must be within 5, which shows
            // it walks after the player and does not stand still.
            player.position = ally.transform.position + new Vector3(8, 0, 0);
            play.Do("wait 1.5");
            Assert.True((ally.transform.position - player.position).magnitude < 5);
            Assert.False(ally.AttackingEnemy);

            var wolf = Creature("Wolf");
            wolf.transform.position = ally.transform.position + new Vector3(0, 0, 2);
            play.Do("goto " + wolf.name, "wait 0.1", "click Attack");
            // The ally joins in as soon as the player attacks. The 5 s wait then gives the pair
            // time to finish the wolf.
            Assert.True(ally.AttackingEnemy);
            Assert.Equal(15, wolf.HP);
            play.Do("wait 5");
            Assert.True(wolf.isDead);

            // After a restart only Ally 1 is restored as tamed, read back from the saved index
            // list.
            play.Start("game");
            Assert.True(Play.Find<Ally>("Ally 1").ally);
            Assert.False(Play.Find<Ally>("Ally 2").ally);
        }

        [Fact]
        public void AllyOffersFollowThePlayersLevelAndChildrenComeBack()
        {
            using var play = new Play("game");
            play.Do("wait 0.5", "goto Ally 1", "wait 0.2", "click Ally", "wait 0.2");
            // At level 1, taming works but breeding needs level 10, so the info line says so.
            Assert.Equal("text Info text: You must be at lest level 10 to breed", play.Line("text Info text"));
            play.Do("goto Ally 3", "wait 5");
            // After 5 s near Ally 3 the message is cleared, and after a further 10.5 s it is shown
            // again with the next ally threshold.
            Assert.Null(play.Line("text Info text"));
            play.Do("wait 10.5");
            Assert.Equal("text Info text: You must be at lest level 3 to get a new ally", play.Line("text Info text"));

            StaticData.PlayerLevel = 10;
            play.Do("goto Ally 2", "wait 0.5", "goto Ally 1", "wait 0.2");
            // At level 10 the prompt at a tamed ally switches from "ally" to "baby", which means
            // breeding.
            Assert.StartsWith("image Ally: baby,", play.Line("image Ally:"));
            play.Do("click Ally", "wait 0.1");
            var child = Play.Find<Ally>("Child");
            Assert.True(child.ally && child.child_flag);
            // A child is drawn at half scale. Its count is saved under "ChildCount" and restored
            // on the next run.
            Assert.Equal(0.5f, child.transform.localScale.x);
            Assert.Equal(1, PlayerPrefs.GetInt("ChildCount"));

            play.Start("game");
            Assert.NotNull(Play.Find<Ally>("Child"));
            Assert.Equal(1, StaticData.ally_info.ChildCount);
        }

        [Fact]
        public void FullHerdNextToAnAllyShowsNoOfferAndThrowsNothing()
        {
            using var play = new Play("game");
            // `Capture` collects the log while the block runs, and with `error: true` it includes
            // errors, so an exception thrown while the offer is drawn fails the test even if the
            // screen looks right.
            string log = Play.Capture(() =>
            {
                StaticData.PlayerLevel = 9;
                // Four allies at level 9 fill the herd, since capacity is 4 from level 9. No offer
                // and no "You must" message may appear.
                StaticData.ally_info.AllyCount = 4;
                play.Do("wait 0.5", "goto Ally 1", "wait 1");
                Assert.Null(play.Line("image Ally:"));
                Assert.DoesNotContain("You must", play.Screen());

                StaticData.PlayerLevel = 30;
                // Three children at level 30 fill the child capacity too. Ally 4 is already tamed
                // through the saved list, so neither taming nor breeding is left to offer.
                StaticData.ally_info.ChildCount = 3;
                PlayerPrefs.SetString("TamedAllies", "0,1,2,3");
                play.Start("game");
                play.Do("wait 0.5", "goto Ally 4", "wait 1");
                Assert.True(Play.Find<Ally>("Ally 4").ally);
                Assert.DoesNotContain("You must", play.Screen());
            }, error: true);
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void MissionsStartWithTheirAllies()
        {
            using var play = new Play("game");
            // Each pair is a mission level and the number of allies that start tamed in it: 1→0,
            // 5→2, 16→5 and 30→6.
            foreach (var (mission, allies) in new[] { (1, 0), (5, 2), (16, 5), (30, 6) })
            {
                StaticData.MissionLevel = mission;
                // The scene is loaded directly, so the mission level set just before is the one
                // the new scene reads.
                SceneManager.LoadScene("game");
                play.Do("wait 0.2");
                Assert.Equal(allies, Object.FindObjectsOfType<Ally>().Count(a => a.ally));
            }
            Assert.Equal("text Info text: You must be at lest level 10 to breed", play.Line("text Info text"));
            StaticData.MissionLevel = 11;
            SceneManager.LoadScene("game");
            play.Do("wait 0.2");
            // From mission 11 the info line gives the herd hunt instead of the breeding notice.
            Assert.Equal("text Info text: Hunt a deer with your herd", play.Line("text Info text"));
        }

        // ---- quests ----

        [Fact]
        public void QuestIsOfferedAcceptedCountedAndRewarded()
        {
            using var play = new Play("game");
            play.Do("wait 0.5", "goto Quest giver", "wait 0.2");
            // The offer freezes the game with `timeScale` 0 and shows an interstitial. Cancelling
            // and accepting both restore 1.
            Assert.Equal(0, Time.timeScale);
            Assert.Equal("text FakeMessageText: Interstitial", play.Line("text FakeMessageText"));
            play.Do("click Cancel");
            Assert.Null(play.Line("text Offer"));
            Assert.Equal(1, Time.timeScale);

            play.Do("goto Main", "wait 0.2");
            Offer(play, "Hunt 2 rats");
            play.Do("click Accept", "wait 0.1");
            Assert.Equal(1, Time.timeScale);
            Assert.Equal("text Quest text: Hunt 2 rats for the old owl", play.Line("text Quest text"));
            Assert.Equal("text Quest progress: 0/2", play.Line("text Quest progress"));
            Assert.Equal("text Info text: Hunt 2 rats for the old owl", play.Line("text Info text"));
            // While a quest runs, the quest giver is hidden. It comes back once the reward is
            // paid.
            Assert.False(Play.Find<TaskGiver>("Quest giver").gameObject.activeSelf);

            Strike(play, "Rat");
            Assert.Equal("text Quest progress: 1/2", play.Line("text Quest progress"));
            Strike(play, "Rat");
            play.Do("wait 2");
            Assert.Equal("text Reward: 80", play.Line("text Reward"));
            // The gold total is read from the saved preference, which shows the reward has already
            // been written out.
            Assert.Equal(300, PlayerPrefs.GetInt("GoldCurrent"));
            Assert.Null(play.Line("text Quest text"));
            Assert.True(Play.Find<TaskGiver>("Quest giver").gameObject.activeSelf);
        }

        [Fact]
        public void QuestReachedPaysOnceAndLeavesTheList()
        {
            using var play = new Play("game");
            play.Do("wait 0.5");
            Offer(play, "Visit the hill");
            play.Do("click Accept", "wait 0.1");
            // A reach quest has no counter, so the progress line is left empty after the label.
            Assert.Equal("text Quest progress: ", play.Line("text Quest progress"));
            play.Do("goto Hill", "wait 2");
            Assert.Equal("text Reward: 70", play.Line("text Reward"));
            Assert.Null(play.Line("text Quest text"));
            play.Do("click Continue", "goto Main", "wait 0.5", "goto Hill", "wait 2");
            // Gold goes from the starting 200 plus the reward of 70 to 270. The second visit to
            // the hill adds nothing, because the quest has left the list.
            Assert.Equal(270, StaticData.GoldCurrent);
        }

        [Fact]
        public void QuestRowsCountEatsStartAgainFromTheGoalAndTakeTheTap()
        {
            using var play = new Play("game");
            play.Do("wait 0.5");
            var quests = MainConroller.Instance.quest_controller;
            // The eat quest is set twice. Each time its progress must restart at 0/1 and pay 60
            // again, so finishing it does not leave a stale count.
            for (int i = 0; i < 2; i++)
            {
                quests.SetQuest(1);
                Assert.Equal("text Quest progress: 0/1", play.Line("text Quest progress"));
                Strike(play, "Rat");
                play.Do("click Eat", "wait 2");
                Assert.Equal("text Reward: 60", play.Line("text Reward"));
                Assert.Null(play.Line("text Quest text"));
                play.Do("click Continue", "wait 0.1");
            }

            quests.SetQuest(0);
            quests.SetQuest(2);
            // After setting quests 0 and 2, the later one, at row 1, is current. Tapping the quest
            // button moves "current" to row 0, and the info line follows it.
            Assert.True(quests.ActiveQuestsList[1].isCurrentQuest);
            play.Do("click Quest button");
            Assert.True(quests.ActiveQuestsList[0].isCurrentQuest);
            Assert.False(quests.ActiveQuestsList[1].isCurrentQuest);
            Assert.Equal("Hunt 2 rats for the old owl", quests.CurrentQuest.description);
            Assert.Equal("text Info text: Hunt 2 rats for the old owl", play.Line("text Info text"));
        }

        [Fact]
        public void ZoneQuestCountsKillsInItsZoneAndItsArrowShowsOutside()
        {
            // This session starts at the menu and enters the tutorial, not the game scene, so
            // "Hill 5" must exist there.
            using var play = new Play();
            play.Do("click Tutorial", "wait 0.5");
            var quests = MainConroller.Instance.quest_controller;
            var hill = GameObject.Find("Hill 5").transform;
            quests.QuestsList.Add(new Quest("Hunt 2 rats on the hill", TaskAction.Kill, new Quest.QuestKeyValuePair("Rat", 2), hill, 8));
            quests.SetQuest(4);
            // A kill away from the hill counts nothing and the arrow shows; on the hill it counts
            // and the arrow hides.
            Strike(play, "Rat");
            Assert.True(quests.arrow.gameObject.activeSelf);
            Creature("Rat").transform.position = hill.position;
            Strike(play, "Rat");
            Assert.Equal("text Quest progress: 1/2", play.Line("text Quest progress"));
            Assert.False(quests.arrow.gameObject.activeSelf);
        }

        // ---- achievements ----

        [Fact]
        public void AchievementsCountCompleteAndPayOnceAcrossRuns()
        {
            using var play = new Play("game");
            play.Do("wait 0.5");
            Assert.Equal("text Hunter name: Hunter", play.Line("text Hunter name"));
            Assert.Equal("text Hunter text: Defeat 3 creatures", play.Line("text Hunter text"));
            Assert.Equal("text Hunter progress: 0/3", play.Line("text Hunter progress"));
            // Grown up starts at 1/3 because the player begins at level 1. Questor has no progress
            // line at all.
            Assert.Equal("text Grown up progress: 1/3", play.Line("text Grown up progress"));
            Assert.Null(play.Line("text Questor progress"));
            Assert.Equal("button Collect Hunter disabled", play.Line("button Collect Hunter"));

            for (int i = 0; i < 3; i++) Strike(play, "Rat");
            Assert.Equal("text Hunter progress: 3/3", play.Line("text Hunter progress"));
            // Three strikes complete Hunter. Its collect button turns from disabled to enabled,
            // and the achievement banner names it.
            Assert.Equal("button Collect Hunter", play.Line("button Collect Hunter"));
            Assert.Equal("button Collect Questor", play.Line("button Collect Questor"));
            Assert.Equal("text Achievement text: Hunter", play.Line("text Achievement text"));

            int gold = StaticData.GoldCurrent;
            // Clicking collect twice pays the 100 gold only once, and the button then disappears.
            play.Do("click Collect Hunter", "click Collect Hunter");
            Assert.Equal(gold + 100, StaticData.GoldCurrent);
            Assert.Null(play.Line("button Collect Hunter"));

            play.Start("game");
            play.Do("wait 0.1");
            // After a restart, Hunter stays complete and collected with no button. Questor is
            // still waiting to be collected, and Grown up is still disabled at 1/3.
            Assert.Equal("text Hunter progress: 3/3", play.Line("text Hunter progress"));
            Assert.Null(play.Line("button Collect Hunter"));
            Assert.Equal("button Collect Questor", play.Line("button Collect Questor"));
            Assert.Equal("text Grown up progress: 1/3", play.Line("text Grown up progress"));
            Assert.Equal("button Collect Grown up disabled", play.Line("button Collect Grown up"));
        }

        [Fact]
        public void EachKindOfEventCountsOnItsRow()
        {
            using var play = new Play("game");
            play.Do("wait 0.5", "goto Waterfall", "wait 0.1");
            // Reaching the waterfall alone completes Explorer.
            Assert.Equal("button Collect Explorer", play.Line("button Collect Explorer"));

            Strike(play, "Rat");
            play.Do("click Eat", "wait 0.1");
            Assert.Equal("text Glutton progress: 1/2", play.Line("text Glutton progress"));

            // A level past the goal, reached without the achievement seeing it, still completes.
            StaticData.PlayerLevel = 3;
            StaticData.ExpCurrent = 300;
            Strike(play, "Rat");
            // The strike's experience takes the player from level 3 to 4. Grown up then reads 4/3,
            // counted from the current level rather than from level-up events it saw.
            Assert.Equal(4, StaticData.PlayerLevel);
            Assert.Equal("text Grown up progress: 4/3", play.Line("text Grown up progress"));
            Assert.Equal("button Collect Grown up", play.Line("button Collect Grown up"));

            // Each timed row waits its own minutes of carrying: a two-minute row beside Strongback's
            // minute stays open when the carry ends after one.
            var rows = MainConroller.Instance.achievement_controller;
            var longer = new AchievementController.AchievementTask { name = "Long haul", achievementType = AchievementType.TimeGrap,
                task_keys_values = new AchievementController.TaskKeyValuePair { task_key = "all" }, achievementAttribute = rows.achievement[7].achievementAttribute };
            // The goal is stored under the row name followed by "valueMAX". Setting 2 makes this
            // row need two minutes.
            PlayerPrefs.SetInt("Long haulvalueMAX", 2);
            rows.achievement = rows.achievement.Append(longer).ToArray();
            // Grabbing the deer and carrying it for 61 s passes Strongback's one-minute goal, so
            // its collect button appears.
            play.Do("goto " + Creature("Deer").name, "wait 0.2", "click Grab", "wait 61");
            Assert.Equal("button Collect Strongback", play.Line("button Collect Strongback"));
            Assert.False(longer.isActive);
            // The second Grab click ends the carry. The extra 60 s then add nothing to the
            // two-minute row.
            play.Do("click Grab", "wait 60");
            Assert.False(longer.isActive);

            // The damage of 1000 exceeds the player's health. Survivor completes, and its state is
            // saved under the row name followed by "boolActive".
            PlayerController.Instance.TakeDamege(1000);
            Assert.Equal("text Survivor progress: 1/1", play.Line("text Survivor progress"));
            Assert.Equal("button Collect Survivor", play.Line("button Collect Survivor"));
            Assert.Equal(1, PlayerPrefs.GetInt("SurvivorboolActive"));
        }

        // ---- upgrades, statistics ----

        [Fact]
        public void UpgradeSpendsItsPriceRaisesRefillsAndRedraws()
        {
            using var play = new Play("game");
            play.Do("wait 0.5", "click Upgrade health");
            // The health upgrade at level 1 costs all 200 starting gold, leaving 0. It raises the
            // level to 2, and the gold labels redraw at once.
            Assert.Equal(0, StaticData.GoldCurrent);
            Assert.Equal(2, PlayerPrefs.GetInt("HealthLevel"));
            Assert.Equal("text Gold: 0", play.Line("text Gold"));
            Assert.Equal("text Upgrade gold: 0", play.Line("text Upgrade gold"));
            // At level 2 the price doubles to 400 and the next step still adds 10. Max health and
            // current health are both 110, so the upgrade refills as well as raises.
            Assert.Equal("text health price: 400", play.Line("text health price"));
            Assert.Equal("text health bonus: +10", play.Line("text health bonus"));
            // The level slider reads 0.20 at level 2 and 1.00 at level 10.
            Assert.Equal("slider health level: 0.20", play.Line("slider health level"));
            Assert.Equal("text Stat health: 110", play.Line("text Stat health"));
            Assert.Equal(110, PlayerController.Instance.Stats.GetMaxValue(StatType.health));
            Assert.Equal(110, PlayerController.Instance.Stats[StatType.health]);

            play.Do("click Upgrade hunger");
            // Hunger goes up to level 1 from the same starting gold. Its next price is 200, while
            // its shown value stays 100.
            Assert.Equal(1, StaticData.StatLevels[StatType.hunger]);
            Assert.Equal("text hunger price: 200", play.Line("text hunger price"));
            Assert.Equal("text Stat hunger: 100", play.Line("text Stat hunger"));
        }

        [Fact]
        public void UpgradeShowsMaxAtTheCapAndCritByPlayerLevel()
        {
            using var play = new Play("game");
            play.Do("wait 0.5");
            Assert.StartsWith("image Crit: crit locked,", play.Line("image Crit"));
            StaticData.GoldCurrent = 5000;
            StaticData.StatLevels[StatType.armor] = 9;
            StaticData.PlayerLevel = 4;
            // Armor goes from 9 to 10, the cap. The bonus then reads MAX, the slider is full and
            // the upgrade button is removed.
            play.Do("click Upgrade armor");
            Assert.Equal("text armor bonus: MAX", play.Line("text armor bonus"));
            Assert.Equal("slider armor level: 1.00", play.Line("slider armor level"));
            Assert.Null(play.Line("button Upgrade armor"));
            // Crit stays locked at player level 4. At level 5 it unlocks, and the change shows
            // once any upgrade redraws the panel.
            Assert.StartsWith("image Crit: crit locked,", play.Line("image Crit"));
            StaticData.PlayerLevel = 5;
            play.Do("click Upgrade damage");
            Assert.StartsWith("image Crit: crit unlocked,", play.Line("image Crit"));
        }

        [Fact]
        public void StatisticsShowLevelStatsHerdAndExperience()
        {
            using var play = new Play("game");
            play.Do("wait 0.1");
            Assert.Equal("text Stat level: 1", play.Line("text Stat level"));
            Assert.Equal("text Stat attack: 15", play.Line("text Stat attack"));
            Assert.Equal("text No herd: Tame an ally to start your herd", play.Line("text No herd"));
            Assert.Equal("text No cubs: Your herd has no cubs yet", play.Line("text No cubs"));
            Assert.Null(play.Line("image Herd 1"));
            // The experience line shows level and experience against the total needed, 0/100 at
            // level 1.
            Assert.Equal("text Experience: 等级: 1 经验: 0/100", play.Line("text Experience"));

            StaticData.ally_info.AllyCount = 2;
            StaticData.ally_info.ChildCount = 1;
            StaticData.ExpCurrent = 30;
            StaticData.PlayerLevel = 2;
            // The values are saved before the restart, so the new run loads them and does not keep
            // the defaults.
            StaticData.Save();
            play.Start("game");
            play.Do("wait 0.1");
            Assert.Equal("text Stat level: 2", play.Line("text Stat level"));
            // Two allies draw herd images 1 and 2 but not 3, and one child draws only breed image
            // 1. The "no herd" and "no cubs" notices go away.
            Assert.NotNull(play.Line("image Herd 2"));
            Assert.Null(play.Line("image Herd 3"));
            Assert.NotNull(play.Line("image Breed 1"));
            Assert.Null(play.Line("image Breed 2"));
            Assert.Null(play.Line("text No herd"));
            Assert.Null(play.Line("text No cubs"));
            Assert.Equal("text Experience: 等级: 2 经验: 30/200", play.Line("text Experience"));
            // The slider is 30/200, which is 0.15.
            Assert.Equal("slider Experience slider: 0.15", play.Line("slider Experience slider"));
        }
    }
}
