/*
 * Drives the menu and mission scenes through a Play host's text commands ("click", "goto", "wait")
 * and checks the host's text lines, the static save data and scene objects. Mission opens every
 * level by saving StaticData.HigestLevel at MaxLevel, then clicks through the level pages. This
 * lets each test start inside a chosen mission, where Nearest and Kill find and finish creatures
 * and Progress and WinShown read the outcome. StaticData, PlayerPrefs and Time.timeScale are
 * static and shared, so every Play sits in a using block and is disposed before the next run is
 * built, even within one test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// The menu's level select, the missions, the win screen, pause and the tutorial, played through
    /// the host's commands.
    /// </summary>
    public class MissionsTests
    {
        /// <summary>
        /// Snapshots the host's current lines once so many Contains and DoesNotContain checks read
        /// the same state; repeated lines collapse, so the set cannot count duplicates.
        /// </summary>
        static HashSet<string> Lines(Play play) => play.Lines().ToHashSet();

        /// <summary>
        /// A run with every level open, on mission n, started from the menu as a player would.
        /// </summary>
        static Play Mission(int n)
        {
            var play = new Play();
            // Saving the raised level before clicking Play makes the level page show every button
            // enabled; a fresh save leaves buttons above level 1 disabled, as the page tests show.
            StaticData.HigestLevel = StaticData.MaxLevel;
            StaticData.Save();
            play.Do("click Play");
            // Each Forw click turns one page of ten levels. For n = 28, i takes 10 and 20, giving
            // two clicks onto the third page (levels 21–30). For n of 10 or less there is no
            // click.
            for (int i = 10; i < n; i += 10) play.Do("click Forw");
            // Mission 0 has no numbered button and is reached through Tutorial; the half-second
            // wait lets the game scene load before MissionLevel is checked.
            play.Do(n == 0 ? "click Tutorial" : "click " + n, "wait 0.5");
            Assert.Equal(n, StaticData.MissionLevel);
            return play;
        }

        /// <summary>
        /// The living creature of that kind nearest the player; only the spawner's when pooled. The
        /// spawner makes one when there is none.
        /// </summary>
        static NPCBehaviour Nearest(string key, bool pooled = false) => Object.FindObjectsOfType<NPCBehaviour>()
            .Where(n => n.task_key[0] == key && !n.isDead && (!pooled || n.name.StartsWith(key + " ")))
            .OrderBy(n => (n.transform.position - PlayerController.Instance.transform.position).sqrMagnitude)
            .FirstOrDefault() ?? BotController.Instance.Spawn(key);

        /// <summary>
        /// Attacks at most four times, 0.6 s apart, which outlasts the Attack button's cooldown;
        /// the assertion names the creature so a failure shows which one survived.
        /// </summary>
        static void Kill(Play play, string key)
        {
            // The target is picked before walking so the same creature is hit even if another
            // comes nearer; if none of that key lives, Nearest has the spawner make one.
            var npc = Nearest(key);
            play.Do("goto " + npc.name, "wait 0.2");
            for (int i = 0; i < 4 && !npc.isDead; i++) play.Do("click Attack", "wait 0.6");
            Assert.True(npc.isDead, npc.name);
        }

        /// <summary>
        /// The whole progress line, such as "text Mission progress: 1/3", which the tests compare
        /// as a string.
        /// </summary>
        static string Progress(Play play) => play.Line("text Mission progress");

        /// <summary>
        /// Reads the win screen's own activeSelf and needs a MainConroller on the scene, so it is
        /// only used once a mission has loaded.
        /// </summary>
        static bool WinShown => Object.FindObjectOfType<MainConroller>().win_screen.gameObject.activeSelf;

        [Fact]
        public void LevelPagesTurnForwardAndBack()
        {
            // A fresh Play starts on the menu with only level 1 open, so every button on the
            // second page, 11 to 20, is disabled.
            using var play = new Play();
            var menu = Object.FindObjectOfType<MenuController>();
            play.Do("click Forw");
            var lines = Lines(play);
            Assert.Equal("Block_2", menu.Blocks.Single(b => b.activeSelf).name);
            for (int i = 11; i <= 20; i++) Assert.Contains($"button {i} disabled", lines);
            Assert.DoesNotContain("button 10 disabled", lines);
            Assert.Contains("button Prew", lines);
            Assert.Contains("button Forw", lines);

            play.Do("click Forw");
            lines = Lines(play);
            Assert.Equal("Block_3", menu.Blocks.Single(b => b.activeSelf).name);
            Assert.Contains("button 30 disabled", lines);
            // On the last page Forw is disabled, so the extra Forw click below changes nothing and
            // one Prew lands back on Block_2.
            Assert.Contains("button Forw disabled", lines);

            play.Do("click Forw", "click Prew");
            Assert.Equal("Block_2", menu.Blocks.Single(b => b.activeSelf).name);
            Assert.Contains("button Forw", Lines(play));
        }

        [Fact]
        public void WinningTheHighestMissionOpensTheNextLevelOnce()
        {
            using var play = new Play();
            play.Do("click Play");
            var lines = Lines(play);
            Assert.Contains("button 1", lines);
            Assert.StartsWith("image 1: open", play.Line("image 1:"));
            Assert.Contains("button 2 disabled", lines);
            // Two Forw clicks reach the third page, where level 30 is shut. Two Prew clicks return
            // to the first page so button 1 can be clicked.
            play.Do("click Forw", "click Forw");
            Assert.Contains("button 30 disabled", Lines(play));
            play.Do("click Prew", "click Prew");

            // Mission 1 counts rats only, each kill by its key; the kill pays, the win itself adds no experience.
            play.Do("click 1", "wait 0.5");
            // A wolf kill first shows that creatures outside the mission's key leave the counter
            // at 0/3.
            Kill(play, "Wolf");
            Assert.Equal("text Mission progress: 0/3", Progress(play));
            Kill(play, "Rat");
            Assert.Equal("text Mission progress: 1/3", Progress(play));
            // The slider holds progress as a fraction with two decimals: 1 of 3 shows 0.33.
            Assert.Equal("slider Mission slider: 0.33", play.Line("slider Mission slider"));
            Kill(play, "Rat");
            // A single blow finishes the third rat here, which is why the next line already reads
            // 3/3 without calling Kill.
            play.Do("goto " + Nearest("Rat").name, "wait 0.2", "click Attack");
            Assert.Equal("text Mission progress: 3/3", Progress(play));
            // The win screen follows the last kill after a delay: still hidden at 1.3 s, shown by
            // 1.6 s.
            play.Do("wait 1.3");
            Assert.False(WinShown);
            play.Do("wait 0.3");
            Assert.True(WinShown);
            // Winning the highest open mission saves HigestLevel as 2. Experience is 50 at this
            // point, all of it from the kills.
            Assert.Equal(2, PlayerPrefs.GetInt("HigestLevel"));
            Assert.Equal(50, StaticData.ExpCurrent);

            // Restarting on the menu rebuilds the level buttons from the save, so level 1 now
            // reads completed and level 2 open.
            play.Start("menu");
            play.Do("click Play");
            Assert.StartsWith("image 1: completed", play.Line("image 1:"));
            Assert.StartsWith("image 2: open", play.Line("image 2:"));
            lines = Lines(play);
            Assert.Contains("button 2", lines);
            Assert.Contains("button 3 disabled", lines);

            // A second win of mission 1 opens nothing more.
            play.Do("click 1", "wait 0.5");
            // Kill finds a living rat each time, and Nearest spawns one if none is left.
            for (int i = 0; i < 3; i++) Kill(play, "Rat");
            play.Do("wait 1.6");
            Assert.True(WinShown);
            play.Start("menu");
            play.Do("click Play");
            // The level stays 2 because mission 1 is now below the highest open level.
            Assert.Equal(2, StaticData.HigestLevel);
            Assert.Contains("button 3 disabled", Lines(play));
        }

        [Fact]
        public void LevelButtonsShowTheBackdropAndLoadTheirMission()
        {
            using var play = new Play();
            play.Do("click Play", "click 1");
            // The backdrop is drawn straight after the click, before the mission loads. After 0.2
            // s the MainConroller exists and the backdrop is gone.
            Assert.NotNull(play.Line("image Loading backdrop"));
            play.Do("wait 0.2");
            Assert.NotNull(Object.FindObjectOfType<MainConroller>());
            Assert.Equal("text Mission text: Hunt 3 rats", play.Line("text Mission text"));
            Assert.Null(play.Line("image Loading backdrop"));

            play.Start("menu");
            play.Do("click Tutorial");
            Assert.NotNull(play.Line("image Loading backdrop"));
            play.Do("wait 0.2");
            Assert.Equal(0, StaticData.MissionLevel);
            Assert.StartsWith("text Mission text: Tutorial", play.Line("text Mission text"));
        }

        [Fact]
        public void QuitEndsTheHostAndClearForgetsTheSave()
        {
            using var play = new Play();
            // The 300 gold is saved, so the Clear command has a GoldCurrent key to remove.
            StaticData.AddGold(300);
            play.Do("menu Menu Clear");
            Assert.False(PlayerPrefs.HasKey("GoldCurrent"));
            // Quit is recorded on the host rather than ending the process, so the test can read
            // the flag afterwards.
            Assert.False(play.Host.Quit);
            play.Do("click Quit");
            Assert.True(play.Host.Quit);

            // After the clear the game scene starts from 200 gold, not the 300 added before it.
            play.Start("game");
            play.Do("wait 0.1");
            Assert.Equal("text Gold: 200", play.Line("text Gold"));
        }

        [Fact]
        public void EatCountsEatenCreaturesAndQuestItems()
        {
            using (var play = Mission(2))
            {
                Kill(play, "Rat");
                // On mission 2 eating the corpse counts toward the mission, giving 1 of 2.
                play.Do("click Eat", "wait 0.2");
                Assert.Equal("text Mission progress: 1/2", Progress(play));
            }
            using (var play = Mission(28))
            {
                Kill(play, "Rat");
                play.Do("click Eat", "wait 0.2");
                Assert.Equal("text Mission progress: 1/2", Progress(play));
                // On mission 28 the quest item Apple 3 gives the second count. That completes 2/2,
                // and the win shows within 1.6 s.
                play.Do("goto Apple 3", "wait 0.2", "click Eat", "wait 1.6");
                Assert.Equal("text Mission progress: 2/2", Progress(play));
                Assert.True(WinShown);
            }
        }

        [Fact]
        public void KillsCountOnceKillThemAllEveryDeathAndSaveItsCreaturesDeaths()
        {
            using (var play = Mission(1))
            {
                // On the "all" key, a creature with two keys counts once.
                PlayerController.Instance.task_controller.current_task.task_key_value.task_key = "all";
                // Retagging the live wolf and switching the live task to "all" tests that one
                // death adds 1, not one per key.
                Nearest("Wolf").task_key = new[] { "Wolf", "Pack" };
                Kill(play, "Wolf");
                Assert.Equal("text Mission progress: 1/3", Progress(play));
            }
            using (var play = Mission(6))
            {
                Kill(play, "Rat");
                Kill(play, "Wolf");
                // Mission 6 counts both rats and wolves: 2 of 5 shows, and the slider reads 0.40.
                Assert.Equal("text Mission progress: 2/5", Progress(play));
                Assert.Equal("slider Mission slider: 0.40", play.Line("slider Mission slider"));
            }
            using (var play = Mission(14))
            {
                Assert.Equal("text Mission text: Save your herd from 3 wolves", play.Line("text Mission text"));
                Kill(play, "Rat");
                // Mission 14 counts only wolves, so the rat kill leaves 0/3 and each wolf adds
                // one.
                Assert.Equal("text Mission progress: 0/3", Progress(play));
                for (int i = 1; i <= 3; i++)
                {
                    Kill(play, "Wolf");
                    Assert.Equal($"text Mission progress: {i}/3", Progress(play));
                }
                play.Do("wait 1.6");
                Assert.True(WinShown);
            }
        }

        [Fact]
        public void ZoneMissionsCompleteOnEntryAndTheArrowShowsOutside()
        {
            using (var play = Mission(3))
            {
                var arrow = PlayerController.Instance.task_controller.arrow.gameObject;
                play.Do("wait 0.2");
                // Outside the target zone the guide arrow is on. Entering Lake 1 hides it, and
                // that entry alone completes the mission.
                Assert.True(arrow.activeSelf);
                play.Do("goto Lake 1", "wait 0.2");
                Assert.False(arrow.activeSelf);
                // The win screen appears about 1.5 s after the zone is reached.
                play.Do("wait 1.5");
                Assert.True(WinShown);
            }
            using (var play = Mission(8))
            {
                // Mission 8 completes on reaching Old tree alone, with no item carried.
                play.Do("goto Old tree", "wait 1.7");
                Assert.True(WinShown);
            }
        }

        [Fact]
        public void CarryMissionsCompleteOnlyWhileCarryingTheirKindOfLoad()
        {
            using (var play = Mission(9))
            {
                var deer = Nearest("Deer", true);
                // The second Grab, at the Orchard, releases the deer, because a Grab while
                // carrying drops the load. The player then reaches the Clearing empty-handed, and
                // nothing completes in two seconds.
                play.Do("goto " + deer.name, "wait 0.2", "click Grab", "wait 0.2", "goto Orchard", "click Grab", "wait 0.2", "goto Clearing", "wait 2");
                Assert.False(WinShown);
                // Carrying the deer back into the Clearing is what completes mission 9.
                play.Do("goto " + deer.name, "wait 0.2", "click Grab", "wait 0.2", "goto Clearing", "wait 1.7");
                Assert.True(WinShown);
            }
            using (var play = Mission(10))
            {
                var deer = Nearest("Deer", true);
                // On mission 10 the deer is carried into Den 2 for two seconds and stays held.
                // Because it is the wrong kind of load, no win follows.
                play.Do("goto " + deer.name, "wait 0.2", "click Grab", "wait 0.2", "goto Den 2", "wait 2");
                Assert.Same(deer, PlayerController.Instance.Grab);
                Assert.False(WinShown);
                // The first Grab drops the deer; a pooled berry is then carried into Den 2, which
                // completes the mission.
                play.Do("click Grab", "goto " + Nearest("Berry", true).name, "wait 0.2", "click Grab", "wait 0.2", "goto Den 2", "wait 1.7");
                Assert.True(WinShown);
            }
        }

        [Fact]
        public void TimedCarryCountsAMinuteWhileCarrying()
        {
            using var play = Mission(13);
            var deer = Nearest("Deer", true);
            play.Do("goto " + deer.name, "wait 0.2", "click Grab", "wait 1");
            Assert.Same(deer, PlayerController.Instance.Grab);
            // One second of carrying shows a timer counting down from a minute.
            Assert.Equal("text Timer: 00:59", play.Line("text Timer"));
            play.Do("click Grab", "wait 0.1");
            // Releasing the deer removes the timer line.
            Assert.Null(play.Line("text Timer"));
            // Game time runs twenty times faster in longer physics steps, with the debug refill
            // keeping the player alive among the wolves.
            Time.timeScale = 20;
            Time.fixedDeltaTime = 0.4f;
            // Each Minute runs 32 waits of 0.1 s at twenty-fold speed: 3.2 × 20 = 64 s of game
            // time, just over the minute. A refill follows every wait.
            void Minute() { for (int i = 0; i < 32; i++) play.Do("wait 0.1", "click Refill"); }
            Minute();
            // That minute passed without carrying, so progress stays 0/1: the timer only runs
            // while the deer is held.
            Assert.Equal("text Mission progress: 0/1", Progress(play));

            // Grabbing the deer again starts a fresh minute, which completes the mission.
            play.Do("goto " + deer.name, "wait 0.1", "click Grab");
            Minute();
            Assert.Equal("text Mission progress: 1/1", Progress(play));
            Assert.True(WinShown);
        }

        [Fact]
        public void SleepDrinkAndTheCubCompleteTheirMissionsWithSeventyExperience()
        {
            using (var play = Mission(12))
            {
                Assert.Equal("text Mission progress: 0/1", Progress(play));
                // The 5.2 s wait outlasts the five-second sleep, and the completed mission has
                // paid its 70 experience before the win screen shows.
                play.Do("goto Den bed", "wait 0.2", "click Sleep", "wait 5.2");
                Assert.Equal(70, StaticData.ExpCurrent);
                play.Do("wait 1.5");
                Assert.True(WinShown);
            }
            using (var play = Mission(4))
            {
                play.Do("goto Lake water", "wait 0.2", "click Eat", "wait 1.6");
                Assert.True(WinShown);
                Assert.Equal(70, StaticData.ExpCurrent);
            }
            using (var play = Mission(15))
            {
                // Mission 15 starts the player at (70, 0, 70).
                Assert.Equal("player (70.00, 0.00, 70.00)", play.Line("player"));
                // Staying by Mother completes the mission somewhere between 7 and 11 s.
                play.Do("goto Mother", "wait 7");
                Assert.False(WinShown);
                play.Do("wait 4");
                Assert.True(WinShown);
                Assert.Equal(70, StaticData.ExpCurrent);
            }
        }

        [Fact]
        public void WinScreenPausesCountsTheRewardAndMovesOn()
        {
            // Console.Error is redirected so the rating message can be read; the finally block
            // restores it even when an assertion fails.
            var log = new StringWriter();
            var error = Console.Error;
            Console.SetError(log);
            try
            {
                using var play = Mission(7);
                play.Do("goto Den 2", "wait 1.7");
                Assert.True(WinShown);
                // The win screen stops time and hides the stick.
                Assert.Equal(0, Time.timeScale);
                Assert.Null(play.Line("image Stick"));
                Assert.Contains("rating dialog shown", log.ToString());
                play.Do("wait 0.5");
                // Half a second in, the reward is still counting up: the number after the prefix
                // lies between 1 and 169, and gold has not changed.
                int shown = int.Parse(play.Line("text Reward").Substring("text Reward: ".Length));
                Assert.InRange(shown, 1, 169);
                Assert.Equal("text Gold: 200", play.Line("text Gold"));
                // Once the count reaches 170, gold becomes 200 + 170 = 370 and is saved to
                // PlayerPrefs.
                play.Do("wait 0.6");
                Assert.Equal("text Reward: 170", play.Line("text Reward"));
                Assert.Equal("text Gold: 370", play.Line("text Gold"));
                Assert.Equal(370, PlayerPrefs.GetInt("GoldCurrent"));

                // Next level loads mission 8 and restores normal time.
                play.Do("click Next level", "wait 0.1");
                Assert.Equal(8, StaticData.MissionLevel);
                Assert.Equal(1, Time.timeScale);
                Assert.Equal("text Mission text: Take the old tree", play.Line("text Mission text"));
                // The Win button brings up the win screen. Restart from it reloads the same
                // mission with time running and the screen hidden.
                play.Do("click Win", "click Restart", "wait 0.1");
                Assert.Equal(8, StaticData.MissionLevel);
                Assert.Equal(1, Time.timeScale);
                Assert.False(WinShown);
                play.Do("click Win", "click Menu", "wait 0.1");
                Assert.Equal(1, Time.timeScale);
                Assert.NotNull(Object.FindObjectOfType<MenuController>());
            }
            finally { Console.SetError(error); }

            // Mission 30 is the last one, so its win screen disables and hides Next level and
            // shows no rating dialog.
            using (var last = Mission(30))
            {
                string output = Play.Capture(() => last.Do("click Win"), error: true);
                Assert.True(WinShown);
                Assert.False(Object.FindObjectOfType<MainConroller>().next.interactable);
                Assert.Null(last.Line("button Next level"));
                Assert.DoesNotContain("rating dialog shown", output);
            }
        }

        [Fact]
        public void PauseFreezesTheGameUntilPlay()
        {
            using var play = Mission(1);
            // Pause hides the stick and freezes hunger: the line is unchanged after ten seconds.
            play.Do("click Pause");
            string hunger = play.Line("image Hunger:");
            Assert.Null(play.Line("image Stick"));
            play.Do("wait 10");
            Assert.Equal(hunger, play.Line("image Hunger:"));
            // Play resumes time, so three seconds later hunger has moved and the stick is back.
            play.Do("click Play", "wait 3");
            Assert.NotNull(play.Line("image Stick"));
            Assert.NotEqual(hunger, play.Line("image Hunger:"));

            // Restart from the pause menu reloads mission 1 and resets time to normal.
            play.Do("click Pause", "click Restart", "wait 0.1");
            Assert.Equal(1, Time.timeScale);
            Assert.Equal(1, StaticData.MissionLevel);
            Assert.NotNull(play.Line("image Stick"));
            play.Do("click Pause", "click Menu", "wait 0.1");
            Assert.Equal(1, Time.timeScale);
            Assert.NotNull(Object.FindObjectOfType<MenuController>());
        }

        [Fact]
        public void TutorialIsMissionZerosItsTapCompletesItAndHelpShowsItAgain()
        {
            // Only the tutorial has a Help button; mission 1 has none.
            using (var other = Mission(1)) Assert.Null(other.Line("button Help"));
            using var play = Mission(0);
            play.Do("click Pause", "click Help");
            Assert.StartsWith("text Tutorial message: Tap map", play.Line("text Tutorial message"));
            // One tap closes the message, resumes time and shows the stick. It also completes
            // mission 0, paying 70 experience, and the win follows within 1.6 s.
            play.Do("click Tutorial tap");
            Assert.Null(play.Line("text Tutorial message"));
            Assert.Equal(1, Time.timeScale);
            Assert.NotNull(play.Line("image Stick"));
            Assert.Equal(70, StaticData.ExpCurrent);
            play.Do("wait 1.6");
            Assert.True(WinShown);

            // Help still works after the win, shows the message again and throws nothing.
            Assert.DoesNotContain("Exception", Play.Capture(() => play.Do("click Help"), error: true));
            Assert.StartsWith("text Tutorial message: Tap map", play.Line("text Tutorial message"));
        }
    }
}
