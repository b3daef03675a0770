/*
 * Tests the player and the creatures on the game scene, first through host commands (joystick
 * axes, button clicks, goto) and then by calling the rules directly, such as TakeDamege and
 * StaticData.AddExp. Away parks the player in the mission zone, where nothing spawns nearby. Spawn
 * then takes a creature from BotController's spawner and places it at an offset, so each test
 * decides what is in reach. Until steps short frames for conditions whose timing varies, while
 * Shows and Lists search the host's lines exactly or by prefix.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The player and the creatures on the game scene: each job through the host's commands, then the
    /// rules they rest on.
    /// </summary>
    public class PlayerTests
    {
        static PlayerController Player => PlayerController.Instance;
        static int Stat(StatType type) => Player.Stats[type];

        /// <summary>
        /// The player set down in the mission zone, far below the meadow, where nothing spawns near.
        /// </summary>
        static Play Away()
        {
            var play = new Play("game");
            play.Do("goto Mission zone", "wait 0.5");
            return play;
        }

        /// <summary>
        /// A creature of the kind from the spawner, set down at the offset from the player.
        /// </summary>
        static NPCBehaviour Spawn(Play play, string kind, float x = 0, float z = 1.5f)
        {
            var npc = BotController.Instance.Spawn(kind);
            // The default offset of 1.5 straight ahead puts the creature in reach for Attack, Eat
            // and Grab. The 0.1 s wait lets the scene update before the test acts.
            npc.transform.position = Player.transform.position + new Vector3(x, 0, z);
            play.Do("wait 0.1");
            return npc;
        }

        /// <summary>
        /// Single frames until the condition holds, five seconds at most.
        /// </summary>
        static void Until(Play play, Func<bool> done)
        {
            // 150 frames of 0.034 s make about 5.1 s. The final assertion fails the test if the
            // condition never held.
            for (int i = 0; i < 150 && !done(); i++) play.Do("wait 0.034");
            Assert.True(done());
        }

        static bool Shows(Play play, string line) => play.Lines().Contains(line);
        static bool Lists(Play play, string start) => play.Lines().Any(l => l.StartsWith(start));

        /// <summary>
        /// Unity's Color text for green, red and its yellow, as the radar blips print them.
        /// </summary>
        const string Green = "RGBA(0.000, 1.000, 0.000, 1.000)", Red = "RGBA(1.000, 0.000, 0.000, 1.000)", Yellow = "RGBA(1.000, 0.922, 0.016, 1.000)";

        [Fact]
        public void JoystickMovesForwardTurnsAndBacks()
        {
            using var play = Away();
            var start = Player.transform.position;
            // Full forward for one second moves the player 8 units along z.
            play.Do("axis 0 1", "wait 1", "axis 0 0");
            Assert.Equal(8f, Player.transform.position.z - start.z, 1);
            // Full right for one second turns the player to about 63 degrees.
            play.Do("axis 1 0", "wait 1", "axis 0 0");
            Assert.Equal(63f, Player.transform.eulerAngles.y, 0);
            var turned = Player.transform.position;
            // Backing for one second covers about 4 units, half the forward speed. It runs
            // opposite the turned heading, so both x and z decrease.
            play.Do("axis 0 -1", "wait 1", "axis 0 0");
            Assert.Equal(4f, Vector3.Distance(turned, Player.transform.position), 1);
            Assert.True(Player.transform.position.z < turned.z && Player.transform.position.x < turned.x);
        }

        [Fact]
        public void AttackCostsEnergyHurtsAndAKillPaysWithALevelUp()
        {
            using var play = Away();
            // Starting at 80 means the kill's 30 experience passes the 100 needed at level 1,
            // leaving 80 + 30 − 100 = 10.
            StaticData.ExpCurrent = 80;
            var deer = Spawn(play, "Deer");
            play.Do("click Attack");
            // One attack costs 5 energy and deals 15. The deer drops to 30 with its bar at 2/3, so
            // it started at 45, and being hit makes it aggressive.
            Assert.Equal(95, Stat(StatType.energy));
            Assert.Equal(30, deer.HP);
            Assert.Equal(2f / 3f, deer.indicator.value, 2);
            Assert.True(deer.agressive);
            Assert.True(Lists(play, "text Popup") && play.Screen().Contains(": -15"));
            // Two more blows kill it. The kill pays 30 gold on top of the starting 200.
            play.Do("wait 0.6", "click Attack", "wait 0.6", "click Attack");
            Assert.True(deer.isDead);
            Assert.True(deer.anim.GetCurrentAnimatorStateInfo(0).IsName("Death"));
            Assert.Equal("text Gold: 230", play.Line("text Gold"));
            Assert.Contains(": +30", play.Screen());
            Assert.Equal("text Level: 2", play.Line("text Level"));
            Assert.Equal("text Info text: Level UP!", play.Line("text Info text"));
            Assert.Equal(10, StaticData.ExpCurrent);
        }

        [Fact]
        public void AWolfStrikesAgainUntilTheDeadScreenAndReviveRestores()
        {
            using var play = Away();
            Spawn(play, "Wolf");
            // The wolf's first bite takes 9 health.
            Until(play, () => Stat(StatType.health) < 100);
            Assert.Equal(91, Stat(StatType.health));
            Assert.NotNull(play.Line("image Damage flash"));
            // Health regenerates a point a second in between.
            Until(play, () => Stat(StatType.health) < 90);
            // A second bite, with a point or so regenerated in between, leaves 82 or 83.
            Assert.InRange(Stat(StatType.health), 82, 83);
            // At 9 health the next bite lands exactly on 0, which brings up the death screen.
            Player.Stats[StatType.health] = 9;
            Until(play, () => Stat(StatType.health) == 0);
            Assert.NotNull(play.Line("button Revive"));
            // The death screen stops time; Revive restores full health and normal time.
            Assert.Equal(0f, Time.timeScale);
            play.Do("click Revive");
            Assert.Equal(100, Stat(StatType.health));
            Assert.Equal(1f, Time.timeScale);
            Assert.Null(play.Line("button Revive"));
        }

        [Fact]
        public void HungerFallsStarvingHurtsAndEnergyRecoversAboveFifteen()
        {
            using var play = Away();
            // Twenty seconds cost 10 hunger, one point every two seconds.
            play.Do("wait 20");
            Assert.Equal(90, Stat(StatType.hunger));
            Assert.StartsWith("image Hunger: gauge, fill 0.90", play.Line("image Hunger:"));
            // Starving at 0 hunger costs health, 3 points in six seconds. Meanwhile energy climbs
            // from 50 to 65.
            Player.Stats.SetCurrentValue(StatType.hunger, 0);
            Player.Stats.SetCurrentValue(StatType.energy, 50);
            play.Do("wait 6");
            Assert.Equal(97, Stat(StatType.health));
            Assert.True(Player.hunger_indicator.Panic);
            Assert.True(Player.hunger_indicator.anim.GetBool("LOW"));
            Assert.Equal(65, Stat(StatType.energy));
            // With hunger at 60 the panic ends, and energy set to 15 does not rise over the next
            // 2.1 s.
            Player.Stats.SetCurrentValue(StatType.energy, 15);
            Player.Stats.SetCurrentValue(StatType.hunger, 60);
            play.Do("wait 2.1");
            Assert.Equal(15, Stat(StatType.energy));
            Assert.False(Player.hunger_indicator.Panic);
            Assert.InRange(Stat(StatType.health), 98, 100);
        }

        [Fact]
        public void JumpTriggersItsSoundAndLeapsTowardTheTarget()
        {
            using var play = Away();
            play.Do("click Jump");
            Assert.True(Player.anim.GetBool("Jump"));
            Assert.True(Sounder.Instance.IsPlaying("jump"));
            // A jump sets velocity 6 up and 6 forward and disables its button.
            Assert.Equal(new Vector3(0, 6, 6), Player.rb.velocity);
            Assert.Equal("button Jump disabled", play.Line("button Jump"));
        }

        [Fact]
        public void FoodInRangeOffersEatAndSingleFoodIsEatenUpToTheMaxima()
        {
            using var play = Away();
            // Below the maxima, so the gains from eating are visible.
            Player.Stats.SetCurrentValue(StatType.hunger, 50);
            Player.Stats.SetCurrentValue(StatType.health, 90);
            var berry = Spawn(play, "Berry");
            Assert.StartsWith("image Eat: eat,", play.Line("image Eat:"));
            play.Do("click Eat");
            // The berry adds 10 hunger and 5 health, and energy stays capped at 100.
            Assert.Equal((60, 100, 95), (Stat(StatType.hunger), Stat(StatType.energy), Stat(StatType.health)));
            Assert.Contains(": 生命值 +10 \\n 食物 +10", play.Screen());
            Assert.False(berry.gameObject.activeSelf);
            Assert.True(BotController.Instance.FindWithKey("Berry").gameObject.activeSelf);
            Assert.Null(play.Line("button Eat"));

            // Water offers drink instead of eat, refills energy from 0 to 100, and stays available
            // after use.
            play.Do("goto Lake water", "wait 0.1");
            Assert.StartsWith("image Eat: drink,", play.Line("image Eat:"));
            Player.Stats.SetCurrentValue(StatType.energy, 0);
            play.Do("click Eat");
            Assert.Equal(100, Stat(StatType.energy));
            Assert.NotNull(play.Line("button Eat"));
            play.Do("goto Mission zone", "wait 0.1");
            Assert.Null(play.Line("button Eat"));
        }

        [Fact]
        public void GrabCarriesACorpseIntoTheBaseAndDropsItAtThePlayer()
        {
            using var play = Away();
            var rat = Spawn(play, "Rat");
            play.Do("click Attack", "wait 0.1");
            // Killing the rat pays 10 gold, and its corpse can be eaten.
            Assert.Equal("text Gold: 210", play.Line("text Gold"));
            Assert.NotNull(play.Line("button Eat"));
            // Picking up the corpse parents it to GrapTarget, hides Eat, and pays another 10 gold
            // and experience.
            play.Do("click Grab");
            Assert.True(rat.isGrap);
            Assert.Equal(Player.GrapTarget, rat.transform.parent);
            Assert.Null(play.Line("button Eat"));
            Assert.Equal("text Gold: 220", play.Line("text Gold"));
            Assert.Equal(30, StaticData.ExpCurrent);
            // Entering Base with the load pays 10 gold and 20 experience.
            play.Do("goto Base", "wait 0.1");
            Assert.Equal("text Gold: 230", play.Line("text Gold"));
            Assert.Equal(50, StaticData.ExpCurrent);
            // Grab again drops the corpse unparented at the player's position.
            play.Do("click Grab");
            Assert.False(rat.isGrap);
            Assert.Null(rat.transform.parent);
            Assert.Equal(Player.transform.position, rat.transform.position);
        }

        [Fact]
        public void SleepZoneOffersSleepThatHidesTheStickFiveSecondsThenFillsEnergy()
        {
            using var play = new Play("game");
            play.Do("goto Den bed", "wait 0.1");
            Assert.NotNull(play.Line("button Sleep"));
            Player.Stats.SetCurrentValue(StatType.energy, 10);
            play.Do("click Sleep", "wait 0.1");
            Assert.NotNull(play.Line("image Sleeping"));
            Assert.Null(play.Line("image Stick"));
            // After 4.9 s energy is still 10; by 5.1 s it is full, and the Sleep button, sleeping
            // image and hidden stick all reset.
            play.Do("wait 4.8");
            Assert.Equal(10, Stat(StatType.energy));
            play.Do("wait 0.2");
            Assert.Equal(100, Stat(StatType.energy));
            Assert.Null(play.Line("button Sleep"));
            Assert.Null(play.Line("image Sleeping"));
            Assert.NotNull(play.Line("image Stick"));
        }

        [Fact]
        public void RadarColoursCreaturesInRangeByThreatAndTurnsWithThePlayer()
        {
            using var play = Away();
            // Friendly rat at 10 units, wolf at about 28, deer ahead: all within radar range.
            var rat = Spawn(play, "Rat", 10, 0);
            var wolf = Spawn(play, "Wolf", -20, 20);
            var deer = Spawn(play, "Deer");
            Assert.True(Shows(play, $"image Friend {rat.name}: blip, fill 1.00, {Green}"));
            Assert.True(Shows(play, $"image Enemy {wolf.name}: blip, fill 1.00, {Red}"));
            Assert.True(Shows(play, $"image Neutral {deer.name}: blip, fill 1.00, {Yellow}"));
            // Attacking the deer turns its blip from neutral yellow to enemy red.
            play.Do("click Attack", "wait 0.1");
            Assert.True(Shows(play, $"image Enemy {deer.name}: blip, fill 1.00, {Red}"));
            // At 80 units the rat is out of radar range and its blip line disappears.
            rat.transform.position = Player.transform.position + new Vector3(80, 0, 0);
            play.Do("wait 0.1");
            Assert.False(Shows(play, $"image Friend {rat.name}: blip, fill 1.00, {Green}"));
            play.Do("axis 1 0", "wait 1", "axis 0 0");
            // The radar's z rotation follows the player's yaw.
            Assert.Equal(Player.transform.eulerAngles.y, MainConroller.Instance.radar.transform.eulerAngles.z, 1);
            // More creatures than blips: the rest go undrawn.
            Assert.DoesNotContain("Exception", Play.Capture(() => play.Do(Enumerable.Repeat("key T", 40).Prepend("goto Camp").Append("wait 0.1").ToArray()), error: true));
        }

        [Fact]
        public void PopupsFadeBackToThePoolAndCooldownsReleaseTheirButtons()
        {
            using var play = Away();
            Assert.Equal("text Info text: Hunt 3 rats", play.Line("text Info text"));
            Spawn(play, "Rat");
            play.Do("click Attack");
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<InGamePopup>().Length);
            Assert.Equal("button Attack disabled", play.Line("button Attack"));
            Assert.NotNull(play.Line("image Attack cooldown"));
            play.Do("wait 0.6");
            Assert.Equal("button Attack", play.Line("button Attack"));
            Assert.Null(play.Line("image Attack cooldown"));
            play.Do("wait 0.6");
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<InGamePopup>());
            play.Do("wait 3");
            Assert.Null(play.Line("text Info text"));
        }

        [Fact]
        public void EverySoundTheSceneNamesIsAClip()
        {
            using var play = new Play("game");
            // Every sound name on the scene's creatures is gathered. Empty names are skipped,
            // since some creatures have none for a slot.
            var names = Engine.AllObjects().SelectMany(go => go.GetComponents<NPCBehaviour>())
                .SelectMany(n => new[] { n.attack_snd, n.hit_snd, n.die_snd }).Where(n => n != string.Empty).ToList();
            // The player's clips are checked by name, as are two sounds used elsewhere; the
            // assertion message names any missing clip.
            names.AddRange(new[] { Player.attack_snd.name, Player.eat_snd.name, Player.drink_snd.name, Player.jump_snd.name, "event", "BtnDown" });
            Assert.All(names, n => Assert.True(StaticData.Audio.ContainsKey(n), n));
        }

        // ---- The rules the jobs rest on ----

        [Fact]
        public void ArmourCutsEachBlowByItsRoundedPercent()
        {
            using var play = Away();
            // Armour 1 turns a 10 blow into 9, and armour 5 turns a 20 blow into 15.
            foreach (var (armour, blow, left) in new[] { (0, 10, 90), (1, 10, 91), (5, 20, 85) })
            {
                StaticData.StatLevels[StatType.armor] = armour;
                // Health is reset each case so the blows do not add up.
                Player.Stats[StatType.health] = 100;
                Player.TakeDamege(blow);
                Assert.Equal(left, Stat(StatType.health));
            }
        }

        [Fact]
        public void ExperienceLevelsUpOnlyPastTheNeedOneLevelACall()
        {
            using var play = Away();
            // Exactly 100 does not level up: only passing the need does. One more point gives
            // level 2 with 1 left.
            StaticData.AddExp(100);
            Assert.Equal((1, 100), (StaticData.PlayerLevel, StaticData.ExpCurrent));
            StaticData.AddExp(1);
            Assert.Equal((2, 1), (StaticData.PlayerLevel, StaticData.ExpCurrent));
            Assert.Equal("text Level: 2", play.Line("text Level"));
            // A single 1000 raises only one level: 1 + 1000 − 200 = 801 remains at level 3.
            StaticData.AddExp(1000);
            Assert.Equal((3, 801), (StaticData.PlayerLevel, StaticData.ExpCurrent));
            StaticData.PlayerLevel = 6;
            StaticData.ExpCurrent = 0;
            // At level 6 the need is 650, so 651 leaves 1 at level 7.
            StaticData.AddExp(651);
            Assert.Equal((7, 1), (StaticData.PlayerLevel, StaticData.ExpCurrent));
        }

        [Fact]
        public void AttackUnderFiveEnergyOnlyDisablesTheButton()
        {
            using var play = Away();
            var wolf = Spawn(play, "Wolf");
            Player.Stats.SetCurrentValue(StatType.energy, 5);
            // With 5 energy one attack is still allowed; it empties energy and leaves the wolf at
            // 15.
            play.Do("click Attack", "wait 0.6");
            Assert.Equal((0, 15), (Stat(StatType.energy), wolf.HP));
            // Clearing the trigger shows whether the next click sets it again; at 0 energy it does
            // not, and nothing else changes.
            Player.anim.ResetTrigger("Attack");
            play.Do("click Attack");
            Assert.Equal((0, 15), (Stat(StatType.energy), wolf.HP));
            Assert.False(Player.anim.GetBool("Attack"));
            Assert.Equal("button Attack disabled", play.Line("button Attack"));
        }

        [Fact]
        public void GrabTakesOnlyCorpsesAndMaterialCreatures()
        {
            using var play = Away();
            // A Grab with nothing to grab throws nothing.
            Assert.DoesNotContain("Exception", Play.Capture(() => play.Do("goto Lake water", "wait 0.1", "click Grab"), error: true));
            var rat = Spawn(play, "Rat");
            // A living rat cannot be grabbed.
            play.Do("click Grab");
            Assert.False(rat.isGrap);
            rat.transform.position += new Vector3(50, 0, 0);
            var deer = Spawn(play, "Deer");
            // A living deer can be grabbed. Carrying disables Attack and pays 30 gold and 60
            // experience.
            play.Do("click Grab");
            Assert.True(deer.isGrap);
            Assert.False(deer.isDead);
            Assert.Equal("button Attack disabled", play.Line("button Attack"));
            Assert.Equal((230, 60), (StaticData.GoldCurrent, StaticData.ExpCurrent));

            // Killed, eaten and spawned again, the rat is alive, no corpse to carry.
            deer.transform.position += new Vector3(50, 0, 0);
            rat.transform.position = Player.transform.position;
            // The rat is grabbed, then killed, which drops it, then eaten. The spawner hands the
            // same object back alive.
            play.Do("click Grab", "wait 0.1", "click Attack", "wait 0.1", "click Eat", "wait 0.1");
            Assert.Same(rat, Spawn(play, "Rat"));
            play.Do("click Grab");
            Assert.False(rat.isGrap);
        }

        [Fact]
        public void GrabPaysEachPickUpButTheBaseOnlyOncePerCreature()
        {
            using var play = Away();
            var rat = Spawn(play, "Rat");
            // Kill, pick-up and Base each pay 10, which makes 230.
            play.Do("click Attack", "wait 0.1", "click Grab", "goto Base", "wait 0.1", "click Grab", "wait 0.1");
            Assert.Equal(230, StaticData.GoldCurrent);
            // A second pick-up pays 10 gold and 10 experience, but re-entering Base adds nothing.
            play.Do("click Grab", "goto Mission zone", "wait 0.1", "goto Base", "wait 0.1");
            Assert.True(rat.isGrap);
            Assert.Equal((240, 70), (StaticData.GoldCurrent, StaticData.ExpCurrent));
        }
    }
}
