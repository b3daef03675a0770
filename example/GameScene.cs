/*
 * Builds the scene "game" in code. Build creates the main controller, the creature pool, the spawn
 * ground, the player and the mission points, then the HUD and the controllers, in an order each
 * later step depends on. Creature assembles one pooled creature from shared defaults and then
 * applies a kind-specific setup from the kinds table. The static fields prefabs,
 * creatureController and places are filled here and read by the other GameScene parts, so each one
 * holds a value only after Build reaches the step that sets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using static Example.Kit;

namespace Example
{
    /// <summary>
    /// The scene "game": the objects, fields and data that MainConroller and each controller read,
    /// the missions, quests and achievements, and the world pieces.
    /// </summary>
    static partial class GameScene
    {
        /// <summary>
        /// Children parented here are inactive in the hierarchy, because Build creates this object
        /// inactive.
        /// </summary>
        static Transform prefabs;
        /// <summary>
        /// One controller shared by every creature that Creature builds.
        /// </summary>
        static RuntimeAnimatorController creatureController;
        /// <summary>
        /// Maps a mission point's name to its transform. MissionPoints() fills it, and Mission,
        /// Offer and Controllers read it.
        /// </summary>
        static Dictionary<string, Transform> places;

        /// <summary>
        /// Order matters here. creatureController must exist before Pool builds creatures, and
        /// Player before Hud wires its buttons. World's spawn locations, places and the HUD must
        /// all exist before Controllers reads them.
        /// </summary>
        public static void Build()
        {
            Add<EventSystem>(Obj("EventSystem"));
            Shared.Ads();
            Shared.Loading();
            // The main controller starts with PlayerLevel 10 and Experience 50.
            var main = Add<MainConroller>(Obj("Main"), m => { m.PlayerLevel = 10; m.Experience = 50; });
            Add<Sounder>(Obj("Sounder"));
            prefabs = Obj("Prefabs", active: false).transform;

            // Built before Pool, because every creature's Animator receives it. The Attack state
            // carries one NPCAttackSMB instance.
            creatureController = Controller("Creature")
                .AddState("Idle")
                .AddState("Attack", new StateMachineBehaviour[] { ScriptableObject.CreateInstance<NPCAttackSMB>() })
                .AddState("Death")
                .AddTransition("Attack", "AttackRange")
                .AddTransition("Attack", "AttackEnable", "AttackRange");

            main.pull = Pool();
            var spawns = World();
            main.player = Player();
            places = MissionPoints();
            Hud(main);
            Controllers(main, spawns);
            WorldPieces(main);
        }

        // ---- Creatures and the pool ----

        static GameObject Creature(string key, Transform parent, bool active, Action<NPCBehaviour> setup)
        {
            // The object takes the pool key as its name and is tagged Enemy. Pool builds it
            // inactive, as a template.
            var go = Obj(key, parent, active: active);
            go.tag = "Enemy";
            Add<Rigidbody>(go);
            // There are two colliders: a capsule 1 high with radius 0.6 and a 1.2-unit box, both
            // centered half a unit up.
            Add<CapsuleCollider>(go, c => { c.center = new Vector3(0, 0.5f, 0); c.height = 1; c.radius = 0.6f; });
            Add<BoxCollider>(go, c => { c.center = new Vector3(0, 0.5f, 0); c.size = new Vector3(1.2f, 1.2f, 1.2f); });
            var anim = Animator(go, creatureController);
            var events = Add<AnimationEventRef>(go);
            // The health bar sits 2 units above the creature and has separate fill and back sprite
            // renderers.
            var health = Obj("Health", go.transform, new Vector3(0, 2, 0));
            var indicator = Add<HealthIndicator>(health, h =>
            {
                h.sr_fill = Add<SpriteRenderer>(Obj("Fill", health.transform));
                h.sr_back = Add<SpriteRenderer>(Obj("Back", health.transform));
                h.anim_time = 0.3f;
            });
            var npc = Add<NPCBehaviour>(go, n =>
            {
                n.anim = anim;
                n.anim_ref = events;
                n.indicator = indicator;
                n.head = Obj("Head", go.transform, new Vector3(0, 1, 0)).transform;
                // task_key is a one-element array holding the pool key, for example Rat.
                n.task_key = new[] { key };
                n.mobility = 0.5f;
                n.rotation_speed = 5;
                n.walk_speed = 2;
                n.min_state_time = 2;
                n.max_state_time = 5;
                n.dash_speed = 5;
                n.attack_cd = 1.5f;
                n.attack_range = 3;
                n.calm_down_distance = 40;
                n.isWearable = true;
                n.hit_snd = "hit";
                n.die_snd = "die";
            });
            Set(npc, "type_of_food", FoodType.FoodSingle);
            // The kind's setup runs last, so its values override the defaults above. A Rat ends
            // with dash_speed 6 instead of 5, and a Wolf with walk_speed 3 instead of 2.
            setup(npc);
            return go;
        }

        /// <summary>
        /// Gives hunger, energy and health, always in that order. Health defaults to 0, so only
        /// Berry, with 5, sets any.
        /// </summary>
        static StatValuePair[] Values(int hunger, int energy, int health = 0) => new[]
        {
            new StatValuePair { type = StatType.hunger, value = hunger },
            new StatValuePair { type = StatType.energy, value = energy },
            new StatValuePair { type = StatType.health, value = health },
        };

        /// <summary>
        /// The creature kinds by pool key.
        /// </summary>
        static readonly Dictionary<string, Action<NPCBehaviour>> kinds = new Dictionary<string, Action<NPCBehaviour>>
        {
            ["Rat"] = n => { n.reward = 10; n.max_hp = 15; n.coward = true; n.dash_speed = 6; n.values = Values(20, 5); },
            ["Wolf"] = n =>
            {
                // Wolf and Ant are the agressive kinds, with distanceAgressive 100 and 36.
                n.reward = 20; n.max_hp = 30; n.damage = 10; n.agressive = true; n.distanceAgressive = 100;
                n.walk_speed = 3; n.attack_snd = "bite"; n.values = Values(40, 10);
            },
            ["Deer"] = n => { n.reward = 30; n.max_hp = 45; n.damage = 5; n.isMaterial = true; n.attack_snd = "kick"; n.values = Values(60, 20); },
            ["Berry"] = n =>
            {
                // Berry sets mobility and walk_speed to 0 and max_hp to 1, and passes its
                // interactable type to Set by field name.
                n.reward = 5; n.max_hp = 1; n.mobility = 0; n.walk_speed = 0; n.values = Values(10, 10, 5);
                Set(n, "obj_interractable_type", InterractableType.Eat);
            },
            ["Ant"] = n => { n.reward = 5; n.max_hp = 10; n.damage = 2; n.agressive = true; n.distanceAgressive = 36; n.attack_snd = "bite"; n.values = Values(5, 5); },
        };

        /// <summary>
        /// Each group is named by its key and holds its template first.
        /// </summary>
        static MonoPull Pool()
        {
            // Out of the way: only the copies it hands out come into the world.
            var pull = Add<MonoPull>(Obj("Pull", null, new Vector3(0, -500, 0)), p => p.key = "Rat");
            // The Popup group holds one inactive TextMesh popup template with TTL 1, fade_time 0.5
            // and speed 1.
            var popups = Obj("Popup", pull.transform);
            var popup = Obj("Popup", popups.transform, active: false);
            Add<MeshRenderer>(popup);
            Add<InGamePopup>(popup, p => { p.text = Add<TextMesh>(popup); p.TTL = 1; p.fade_time = 0.5f; p.speed = 1; });
            // Every key in kinds gets its own group under the pool with a template. A new key
            // therefore only needs an entry in kinds to be pooled.
            foreach (var kind in kinds) Creature(kind.Key, Obj(kind.Key, pull.transform).transform, false, kind.Value);
            // Here is a separate object at (5, 0, 5), outside the pool.
            pull.Here = Obj("Spawned here", null, new Vector3(5, 0, 5)).transform;
            return pull;
        }

        // ---- Ground and spawn locations ----

        const int Grass = 8;

        /// <summary>
        /// Returns the two spawn-location sets that Controllers gives to the bot and ant spawners.
        /// </summary>
        static (SpawnLocations bots, SpawnLocations ants) World()
        {
            var world = Obj("World").transform;
            // Bots may spawn Rat, Wolf, Deer and Berry on ground whose layer bit is 1 << 8.
            var bots = Add<SpawnLocations>(Obj("SpawnLocations", world), s => s.Keys = new[]
            {
                new SpawnedLayers { layer = 1 << Grass, Keys = new List<string> { "Rat", "Wolf", "Deer", "Berry" } },
            });
            var grass = Obj("Grass", bots.transform);
            grass.layer = Grass;
            // The meadow is made of tiles: a creature spawns anywhere on the tile its ray hits.
            for (int x = -4; x < 4; x++)
                for (int z = -4; z < 4; z++)
                {
                    // x and z each run from -4 to 3, so tile centers go from -140 to 140 in steps
                    // of 40, and the 8 by 8 tiles cover -160 to 160 on both axes. Tile (0, 0) is
                    // named Meadow 4-4 and centered at (20, -0.5, 20). Each box is 1 high at y =
                    // -0.5, so its top lies at y = 0.
                    var tile = Obj($"Meadow {x + 4}-{z + 4}", grass.transform, new Vector3(x * 40 + 20, -0.5f, z * 40 + 20));
                    tile.layer = Grass;
                    Add<BoxCollider>(tile, b => b.size = new Vector3(40, 1, 40));
                }
            // The ant hill is a separate set that offers only Ant, on one 20 by 20 trigger tile at
            // (-60, -0.5, 40), also on layer 8.
            var ants = Add<SpawnLocations>(Obj("AntHill", world), s => s.Keys = new[]
            {
                new SpawnedLayers { layer = 1 << Grass, Keys = new List<string> { "Ant" } },
            });
            var antGrass = Obj("Grass", ants.transform);
            antGrass.layer = Grass;
            var hill = Obj("Ant hill", antGrass.transform, new Vector3(-60, -0.5f, 40));
            hill.layer = Grass;
            Add<BoxCollider>(hill, b => { b.size = new Vector3(20, 1, 20); b.isTrigger = true; });
            return (bots, ants);
        }

        static Dictionary<string, Transform> MissionPoints()
        {
            var mp = Add<MissionPoints>(Obj("Mission points"));
            var points = new Dictionary<string, Transform>();
            var at = new (string, Vector3)[]
            {
                ("Camp", new Vector3(0, 0, 100)), ("Lake", new Vector3(60, 0, 40)), ("Den", new Vector3(-50, 0, -30)),
                ("Old tree", new Vector3(30, 0, -60)), ("Clearing", new Vector3(-40, 0, 50)), ("Hill", new Vector3(80, 0, -20)),
                ("Orchard", new Vector3(-70, 0, 60)), ("Mother", new Vector3(100, 0, 100)),
            };
            // Each object is named with its index, like Camp 0 or Mother 7, but stored under the
            // bare name that Mission and Offer look up. A repeated name would overwrite the
            // earlier entry instead of throwing.
            for (int i = 0; i < at.Length; i++)
                points[at[i].Item1] = Obj($"{at[i].Item1} {i}", mp.transform, at[i].Item2).transform;
            return points;
        }

        // ---- The player ----

        static PlayerController Player()
        {
            var go = Obj("Player");
            // The player is tagged Player and has a capsule 2 high, centered 1 unit up.
            go.tag = "Player";
            Add<Rigidbody>(go);
            Add<CapsuleCollider>(go, c => { c.center = new Vector3(0, 1, 0); c.height = 2; c.radius = 0.5f; });
            var player = Add<PlayerController>(go, p =>
            {
                p.anim = Animator(go);
                p.base_speed = 8;
                p.back_speed = 4;
                p.rotation_speed = 90;
                p.jump_speed = 2;
                p.inertiaCoefficient = 5;
                p.attack_cd = 0.5f;
                p.jump_cd = 1;
                p.head = Obj("Head", go.transform, new Vector3(0, 1.5f, 0)).transform;
                p.jump_target = Obj("JumpTarget", go.transform, new Vector3(0, 3, 3)).transform;
                p.GrapTarget = Obj("GrabTarget", go.transform, new Vector3(0, 2.5f, 1)).transform;
                // These targets are children, so they move with the player. The camera target sits
                // 5 up and 8 behind, the same place the camera is created, and the base target
                // sits higher and farther back at (0, 12, -12).
                p.cameraTarget = Obj("CameraTarget", go.transform, new Vector3(0, 5, -8)).transform;
                p.cameraTargetInBase = Obj("CameraTargetInBase", go.transform, new Vector3(0, 12, -12)).transform;
                var search = Obj("Search", go.transform);
                // The search trigger has radius 3 and is centered 1 unit up; the
                // InterractableSercher is added to the same object.
                Add<SphereCollider>(search, s => { s.isTrigger = true; s.radius = 3; s.center = new Vector3(0, 1, 0); });
                p.inter_serch = Add<InterractableSercher>(search);
                var cam = Obj("Camera", go.transform, new Vector3(0, 5, -8));
                // With targetTexture set, the camera renders into the RenderTexture named View
                // instead of to the screen.
                p.camera = Add<Camera>(cam, c => c.targetTexture = new RenderTexture { name = "View" });
                // 32 cull distances of 150, one for each Unity layer.
                Add<CullDistances>(cam, c => c.distances = Enumerable.Repeat(150f, 32).ToArray());
                // The ramp given to the grayscale effect is a new 256 by 1 texture.
                Add<ColorCorrectionEffect>(cam, e => { e.shader = Shader.Find("Hidden/Grayscale Effect"); e.textureRamp = new Texture2D(256, 1); });
                Add<EdgeDetectEffect>(cam, e => e.shader = Shader.Find("Hidden/Edge Detect X"));
                // The player gets three separate AudioSources, for steps, motion and air motion.
                p.step_snd = Add<AudioSource>(go);
                p.playerMotionAudioSource = Add<AudioSource>(go);
                p.playerAirMotionAudioSource = Add<AudioSource>(go);
                p.attack_snd = Clip("attack");
                p.eat_snd = Clip("eat");
                p.drink_snd = Clip("drink");
                p.jump_snd = Clip("jump");
                p.drink_spr = Sprite("drink");
                p.eat_spr = Sprite("eat");
                p.ally_spr = Sprite("ally");
                p.baby_spr = Sprite("baby");
            });
            // The clouds are a child 10 units above the player, so they move with it.
            var clouds = Obj("Clouds", go.transform, new Vector3(0, 10, 0));
            Add<ParticleSystem>(clouds);
            Add<PlayerClouds>(clouds);
            return player;
        }
    }
}
