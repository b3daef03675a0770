/*
 * Builds the mission, herd, achievement and quest data, and the controllers that hold it, as part
 * of GameScene. Controllers is the entry point. It creates the bot and ant spawners and the
 * mission zone whose TaskController gets the list from Missions. It then builds the herd from
 * Allies and calls Achievements and Quests. All of it reads state that Build fills earlier: places
 * must already hold the mission points, and main.player and main.gold must exist, because the
 * mission box, the achievement panel and the quest list are found or placed under the gold label's
 * parent, the HUD.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Example.Kit;

namespace Example
{
    static partial class GameScene
    {
        /// <summary>
        /// Builds one mission with a single key/value goal. point and takePoint are names looked up
        /// in places. A name that is not a key there makes the indexer throw KeyNotFoundException,
        /// while null leaves that transform null.
        /// </summary>
        static Task Mission(string description, TaskAction action, string key, int value, string point = null, float radius = 0, string takePoint = null)
        {
            // The object initializer runs after the constructor, so takePoint is set on the
            // finished Task and is not passed as a constructor argument.
            return new Task(description, action, new Task.TaskKeyValuePair(key, value), point == null ? null : places[point], radius)
            {
                takePoint = takePoint == null ? null : places[takePoint],
            };
        }

        /// <summary>
        /// Missions 0 to 30; mission 0 is the tutorial's, 4 is completed by drinking, 15 by the cub
        /// that reaches its mother.
        /// </summary>
        static List<Task> Missions()
        {
            // List order is mission order: entry i is mission i, and the loop below prices each
            // mission by that index.
            var list = new List<Task>
            {
                Mission("Tutorial: find the camp, or tap Help to learn the controls", TaskAction.Reach, "", 0, "Camp", 10),
                Mission("Hunt 3 rats", TaskAction.Kill, "Rat", 3),
                Mission("Eat 2 rats", TaskAction.Eat, "Rat", 2),
                Mission("Find the lake", TaskAction.Reach, "", 0, "Lake", 8),
                Mission("Drink water at the lake", TaskAction.Save, "Water", 1, "Lake"),
                Mission("Hunt 2 wolves with your herd", TaskAction.Kill, "Wolf", 2),
                Mission("Defeat any 5 creatures", TaskAction.KillThemAll, "Rat", 5),
                Mission("Bring yourself back to the den", TaskAction.Bring, "", 0, "Den", 6),
                Mission("Take the old tree", TaskAction.Take, "", 1, "Old tree", 6, "Old tree"),
                Mission("Carry a live deer into the clearing", TaskAction.Grap, "Deer", 1, "Clearing", 8),
                Mission("Carry berries into the den", TaskAction.GrapEat, "Berry", 1, "Den", 6),
                Mission("Hunt a deer with your herd", TaskAction.Kill, "Deer", 1),
                Mission("Sleep in your den", TaskAction.Sleep, "", 1),
                Mission("Carry a deer for a minute", TaskAction.TimeGrap, "Deer", 1),
                Mission("Save your herd from 3 wolves", TaskAction.Save, "Wolf", 3),
                Mission("Lead the lost cub to its mother", TaskAction.Save, "Cub", 1, "Mother"),
                Mission("Defeat any 8 creatures with your herd", TaskAction.KillThemAll, "Wolf", 8),
                Mission("Eat a deer", TaskAction.Eat, "Deer", 1),
                Mission("Climb the hill", TaskAction.Reach, "", 0, "Hill", 8),
                Mission("Hunt 4 wolves with your herd", TaskAction.Kill, "Wolf", 4),
                Mission("Carry a wolf into the den", TaskAction.Grap, "Wolf", 1, "Den", 6),
                Mission("Hunt 2 deer with your herd", TaskAction.Kill, "Deer", 2),
                Mission("Eat 4 rats", TaskAction.Eat, "Rat", 4),
                Mission("Carry a rat for 2 minutes", TaskAction.TimeGrap, "Rat", 2),
                Mission("Defeat any 10 creatures", TaskAction.KillThemAll, "Rat", 10),
                Mission("Hunt 5 wolves with your herd", TaskAction.Kill, "Wolf", 5),
                Mission("Take the lake shore", TaskAction.Take, "", 1, "Lake", 8, "Lake"),
                Mission("Bring your herd to the den", TaskAction.Bring, "", 0, "Den", 6),
                Mission("Eat 2 rats or apples in the orchard", TaskAction.Eat, "Rat", 2, "Orchard"),
                Mission("Carry berries into the clearing", TaskAction.GrapEat, "Berry", 1, "Clearing", 8),
                Mission("Hunt 6 wolves with your whole herd", TaskAction.Kill, "Wolf", 6),
            };
            // Rewards grow by 10 per mission: mission 0 pays 100, mission 4 pays 140, and mission
            // 30, the last of the 31, pays 400. Inserting or reordering entries changes the reward
            // of every mission after that point.
            for (int i = 0; i < list.Count; i++) list[i].reward = 100 + 10 * i;
            return list;
        }

        /// <summary>
        /// Runs after Player, MissionPoints and Hud in Build, because it reads main.player, the
        /// places table and the HUD found through main.gold's parent. The two spawners share radii
        /// and layer mask and differ in object cap, key and spawn locations.
        /// </summary>
        static void Controllers(MainConroller main, (SpawnLocations bots, SpawnLocations ants) spawns)
        {
            main.spawn_controller = Add<BotController>(Obj("Bots"), b =>
            {
                // destroy_radius_sqr of 10000 is 100 squared, which stays above the max spawn
                // radius of 60 squared, 3600.
                b.max_spawn_radius = 60; b.min_spawn_radius = 20; b.destroy_radius_sqr = 10000; b.max_objects = 10;
                // 1 << Grass is 1 << 8 = 256, the bit for layer 8, which World() puts on every
                // meadow tile and on the ant hill.
                b.default_layer_mask = 1 << Grass; b.SL = spawns.bots;
            });
            main.spawnAnt = Add<AntController>(Obj("Ants"), a =>
            {
                // The ant spawner keeps the same radii and mask but caps at 3 objects and uses the
                // Ant key, matching the Ant group that Pool() builds from kinds.
                a.max_spawn_radius = 60; a.min_spawn_radius = 20; a.destroy_radius_sqr = 10000; a.max_objects = 3;
                a.default_layer_mask = 1 << Grass; a.default_key = "Ant"; a.key = "Ant"; a.SL = spawns.ants;
            });

            // Kept out of reach until a mission with a zone moves it.
            var zone = Obj("Mission zone", null, new Vector3(0, -1000, 0));
            Add<SphereCollider>(zone, s => s.isTrigger = true);
            main.task_controller = Add<TaskController>(zone, t =>
            {
                t.tasks = Missions();
                // Finds the Mission box that Hud created under the HUD. If Hud had not run, Find
                // would return null and GetComponent would throw.
                t.task_box = main.gold.transform.parent.Find("Mission").GetComponent<MissionBox>();
                // The arrow is a child of the player, 3 units up, so it moves with the player.
                t.arrow = Obj("Arrow", main.player.transform, new Vector3(0, 3, 0)).transform;
                // Camp's parent is the Mission points object made in MissionPoints(), so this
                // reaches its component without keeping a separate reference.
                t.MP = places["Camp"].parent.GetComponent<MissionPoints>();
                // The timer label is created inactive.
                t.timerText = Label("Timer", main.gold.transform.parent, active: false);
            });
            // Assigned after Add returns, so the player holds the same TaskController instance
            // that main holds.
            main.player.task_controller = main.task_controller;

            main.ally_controller = Add<AllyController>(Obj("Herd"), a => a.allies = Allies());
            // Achievements and Quests both read main.gold and main.player, which are set by this
            // point.
            Achievements(main);
            Quests(main);
        }

        /// <summary>
        /// Returns six placed allies. An extra, hidden template under prefabs is built as well, and
        /// every ally points back to it through prefab.
        /// </summary>
        static List<Ally> Allies()
        {
            // Built once and captured by Make, so the template and all six allies share one
            // controller instance.
            var controller = Controller("Ally").AddState("Idle").AddState("Attack", null, "Method1")
                .AddTransition("Attack", "AttackRange").AddTransition("Attack", "AttackEnable", "AttackRange");
            GameObject Make(string name, Transform parent, Vector3 position)
            {
                var go = Obj(name, parent, position);
                Add<CapsuleCollider>(go, c => { c.center = new Vector3(0, 0.5f, 0); c.height = 1; });
                Add<Ally>(go, a =>
                {
                    a.anim = Animator(go, controller);
                    a.anim_event = Add<AnimationEventRef>(go);
                    // attack_range_sqr 9 and follow_range_sqr 16 are the squares of 3 and 4.
                    a.move_speed = 6; a.rotation_speed = 5; a.damage = 8;
                    a.attack_range_sqr = 9; a.follow_range_sqr = 16; a.agrro_time = 10; a.attack_cd = 1;
                });
                return go;
            }
            // The template is parented to prefabs, which Build creates inactive, so it stays
            // hidden.
            var prefab = Make("Ally", prefabs, Vector3.zero);
            var allies = new List<Ally>();
            for (int i = 1; i <= 6; i++)
            {
                // The allies line up along z = 10, 4 units apart: i = 1 stands at x = -24 and i =
                // 6 at x = -44.
                var ally = Make("Ally " + i, null, new Vector3(-20 - 4 * i, 0, 10)).GetComponent<Ally>();
                ally.prefab = prefab;
                allies.Add(ally);
            }
            return allies;
        }

        /// <summary>
        /// Builds the achievement panel and its popup, one row per achievement, the
        /// AchievementController that holds the rows, and the waterfall trigger for the Find
        /// achievement.
        /// </summary>
        static void Achievements(MainConroller main)
        {
            var hud = main.gold.transform.parent;
            var panel = Ui("Achievements", hud);
            var popup = Ui("Achievement popup", hud, active: false);
            // The waterfall is created before Row so Find rows can point at it; its trigger and
            // finder are added only once the controller exists.
            var waterfall = Obj("Waterfall", null, new Vector3(-20, 0, -80));
            // Adds one UI row with name, text and progress labels plus a collect button, then
            // returns the matching task. Only Find achievements get a point; every other type
            // leaves it null.
            AchievementController.AchievementTask Row(string name, string text, AchievementType type, string key, int value, int reward)
            {
                var row = Ui(name, panel.transform);
                var attribute = Add<AchievementAttribute>(row, a =>
                {
                    a.NameAchievement = Label(name + " name", row.transform);
                    a.TextAchievement = Label(name + " text", row.transform);
                    a.Progress = Label(name + " progress", row.transform);
                });
                // The button's handler needs the attribute instance, so the button is made after
                // Add returns rather than inside the setup lambda.
                attribute.RewardButton = Button("Collect " + name, row.transform, attribute.CollectReward);
                return new AchievementController.AchievementTask
                {
                    name = name, AchievementText = text, achievementType = type, reward = reward, achievementAttribute = attribute,
                    task_keys_values = new AchievementController.TaskKeyValuePair { task_key = key, value = value },
                    point = type == AchievementType.Find ? waterfall.transform : null,
                };
            }
            main.achievement_controller = Add<AchievementController>(Obj("Achievements"), a =>
            {
                a.achievementsPanel = panel;
                a.newAchievementsPanel = Add<PopupInfo>(popup, p => { p.label = Label("Achievement text", popup.transform); p.show_time = 2; p.flash_time = 1; });
                // Rows are added to the panel in the order Row is called, so this array's order is
                // also the panel's order.
                a.achievement = new[]
                {
                    Row("Hunter", "Defeat 3 creatures", AchievementType.Kill, "all", 3, 100),
                    Row("Questor", "Pass mission 1", AchievementType.PassQuest, "", 1, 100),
                    Row("Explorer", "Find the waterfall", AchievementType.Find, "", 1, 150),
                    Row("Grown up", "Reach level 3", AchievementType.UpLevel, "", 3, 200),
                    Row("Survivor", "Fall once", AchievementType.Dead, "", 1, 50),
                    Row("Porter", "Carry 2 creatures", AchievementType.Grap, "all", 2, 100),
                    Row("Glutton", "Eat 2 creatures", AchievementType.Eat, "all", 2, 100),
                    Row("Strongback", "Carry a creature for a minute", AchievementType.TimeGrap, "all", 1, 150),
                };
            });
            // Added after main.achievement_controller is assigned, so AchievementQuestFind
            // receives the live controller and not null. The trigger reaches 4 units from the
            // waterfall.
            Add<SphereCollider>(waterfall, s => { s.isTrigger = true; s.radius = 4; });
            Add<AchievementQuestFind>(waterfall, f => f.achievementController = main.achievement_controller);
        }

        /// <summary>
        /// Builds the quest and quest-row templates, the quest giver and the TaskGiverController
        /// with its four offers.
        /// </summary>
        static void Quests(MainConroller main)
        {
            var hud = main.gold.transform.parent;
            // Both templates go under the inactive prefabs object. quest is the trigger object and
            // row the list entry; they are handed over as PrfQuest and PrfQuestGui.
            var quest = Obj("Quest", prefabs);
            Add<SphereCollider>(quest, s => s.isTrigger = true);
            Add<QuestControll>(quest);
            var row = Ui("Quest row", prefabs);
            Add<QuestGiverUi>(row, q =>
            {
                q.SetActiveQuest = Button("Quest button", row.transform);
                q.task = Label("Quest text", row.transform);
                q.progress = Label("Quest progress", row.transform);
                q.sliderComplete = Slider("Quest slider", row.transform);
            });
            // The giver stands at (20, 0, 20) with a trigger of radius 3.
            var giver = Obj("Quest giver", null, new Vector3(20, 0, 20));
            Add<SphereCollider>(giver, s => { s.isTrigger = true; s.radius = 3; });
            Add<TaskGiver>(giver);
            // Unlike Mission, each quest's reward is given directly instead of being derived from
            // its position. Point names are looked up in places the same way, so an unknown name
            // throws.
            Quest Offer(string description, TaskAction action, string key, int value, int reward, string point = null, float radius = 0) =>
                new Quest(description, action, new Quest.QuestKeyValuePair(key, value), point == null ? null : places[point], radius) { reward = reward };
            // Kept out of reach: accepted quests without a zone stay here.
            main.quest_controller = Add<TaskGiverController>(Obj("Quests", null, new Vector3(0, -1000, 0)), q =>
            {
                q.QuestsList = new List<Quest>
                {
                    Offer("Hunt 2 rats for the old owl", TaskAction.Kill, "Rat", 2, 80),
                    Offer("Eat a rat", TaskAction.Eat, "Rat", 1, 60),
                    Offer("Defeat a wolf", TaskAction.Kill, "Wolf", 1, 120),
                    Offer("Visit the hill", TaskAction.Reach, "", 0, 70, "Hill", 8),
                };
                q.QuestsGui = Ui("Quest list", hud);
                // Sits 3.5 units above the player, half a unit higher than the mission arrow made
                // in Controllers.
                q.arrow = Obj("Quest arrow", main.player.transform, new Vector3(0, 3.5f, 0)).transform;
                q.PrfQuest = quest;
                q.PrfQuestGui = row;
                q.QuestGiver = giver;
            });
        }
    }
}
