using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Example.Kit;

namespace Example
{
    static partial class GameScene
    {
        static GameObject Zone<T>(string name, Vector3 position, float radius, Transform parent = null) where T : Component
        {
            var go = Obj(name, parent, position);
            Add<SphereCollider>(go, s => { s.isTrigger = true; s.radius = radius; });
            Add<T>(go);
            return go;
        }

        static Food Food(string name, Transform parent, Vector3 position, FoodType type, params StatValuePair[] values)
        {
            var go = Obj(name, parent, position);
            Add<BoxCollider>(go, b => { b.size = new Vector3(2, 2, 2); b.isTrigger = true; });
            var food = Add<Food>(go, f => f.values = values);
            Set(food, "type_of_food", type);
            Set(food, "obj_interractable_type", InterractableType.Food);
            return food;
        }

        static GameObject Hostile(string key, string name, Vector3 position, Transform parent = null)
        {
            var go = Creature(key, parent, true, kinds[key]);
            go.name = name;
            go.transform.position = position;
            return go;
        }

        static void WorldPieces(MainConroller main)
        {
            var world = Obj("Places").transform;
            var lake = places["Lake"].position;
            Food("Lake water", world, lake, FoodType.WaterEndless, new StatValuePair { type = StatType.energy, value = 10 });
            var barrel = Food("Water barrel", world, lake + new Vector3(-8, 0, -8), FoodType.WaterSingle, new StatValuePair { type = StatType.energy, value = 30 });
            barrel.tag = "water";
            Add<MeshRenderer>(barrel.gameObject);
            Add<water_barrel>(barrel.gameObject, w => w.time = 30);

            var den = places["Den"].position;
            var baseZone = Obj("Base", world, den);
            Add<BoxCollider>(baseZone, b => { b.isTrigger = true; b.size = new Vector3(12, 4, 12); });
            Add<BringObjectToBase>(baseZone);
            Zone<Sleep>("Den bed", den + new Vector3(3, 0, 3), 3, world);
            Zone<PositionCameraInBase>("Base camera zone", den, 8, world);
            Zone<SpawnZone>("Rat nest", new Vector3(40, 0, -30), 8, world).GetComponent<SpawnZone>().Also(z =>
            {
                z.max_objects = 3; z.spawn_radius = 6; z.layer_mask = 1 << Grass; z.allowed_objects_keys = new[] { "Rat" };
            });

            var camp = places["Camp"].position;
            var fire = Obj("Campfire", world, camp);
            Add<NPCDance>(Obj("Dancer", world, camp + new Vector3(6, 0, 0)), d => { d.target = fire.transform; d.speed = 4; d.rotation_speed = 2; d.Key = "Dancer"; });
            var frog = Obj("Frog", world, lake + new Vector3(6, 0, -6));
            Add<Rigidbody>(frog);
            Add<NPCJump>(frog, j => j.jumpForce = 2);
            var cow = Obj("Cow", world, new Vector3(-30, 0, -10));
            Animator(cow);
            Add<IdleAnimal>(cow);

            var boar = Hostile("Deer", "Boar", new Vector3(10, 0, -40), world);
            Add<QuestItem>(boar);
            Add<NPCDontMove>(boar, n => n.canMoveWhenPlayerCloserThan = 30);
            var guard = Hostile("Wolf", "Guard wolf", new Vector3(70, 0, -30), world);
            Add<QuestItem>(guard);
            var range = Add<NPCAutoBattleRange>(guard, r => r.agrro_range_sqr = 400);
            Add<EditorNPC_ranges>(guard, e => { e.npc_behaviour = guard.GetComponent<NPCBehaviour>(); e.battle_range = range; });
            var fox = Hostile("Rat", "Caged fox", new Vector3(-45, 0, -25), world);
            Add<ConfineBot>(fox, c => c.canMoveWhenPlayerCloserThan = 40);

            var flock = Obj("Bird flock", world, new Vector3(0, 40, 0));
            Obj("TargetPoint", flock.transform);
            Add<SphereCollider>(Obj("RangeMin", flock.transform), s => { s.radius = 10; s.isTrigger = true; });
            Add<SphereCollider>(Obj("RangeMax", flock.transform), s => { s.radius = 20; s.isTrigger = true; });
            Add<BoxCollider>(Obj("HeightLimits", flock.transform), b => { b.size = new Vector3(40, 10, 40); b.isTrigger = true; });
            Add<FlyingNeutralController>(flock, f => { f.Bird = Obj("Bird", flock.transform); f.FlySpeed = 0.05f; f.RotationSpeed = 1; });

            var sun = Add<Light>(Obj("Sun", world));
            Add<SetDayTime>(Obj("Sky", world), d =>
            {
                d.light = sun;
                d.nightSky = new Material(Shader.Find("Skybox/Night")) { name = "Night sky" };
                d.daySky = new Material(Shader.Find("Skybox/Day")) { name = "Day sky" };
                d.levels = new[] { 3, 12, 23 };
            });
            Add<DestroyIfLevelDoesntMatch>(Obj("Tutorial sign", world, new Vector3(0, 0, 10)), d => d.levelNumber = 0);

            var aux = Zone<TaskAuxScript>("Aux zone", new Vector3(0, -1000, 0), 1, world).GetComponent<TaskAuxScript>();
            aux.arrow = Obj("Aux arrow", main.player.transform, new Vector3(0, 4, 0)).transform;
            aux.positions = Enumerable.Range(0, 31).Select(i => places.Values.ElementAt(i % places.Count)).ToArray();
            aux.radiuses = Enumerable.Range(0, 31).Select(i => i % 3 == 0 ? 0f : 6f).ToArray();
            aux.special_names = Enumerable.Range(0, 31).Select(i => "Mission " + i).ToArray();
            var debug = main.gold.transform.parent.Find("Debug");
            Button("Aux zone 1", debug, () => aux.SetMission(1));
            Button("Use barrel", debug, barrel.GetComponent<water_barrel>().Use);

            var log = Ui("Video log", main.gold.transform.parent);
            for (int i = 1; i <= 6; i++)
            {
                var entry = Ui("Video " + i, log.transform);
                var vlog = Add<Vlog>(entry);
                Button("Up " + i, entry.transform, vlog.UpGameObject);
                Button("Down " + i, entry.transform, vlog.DownGameObject);
            }

            MissionObjects(main);
        }

        /// <summary>
        /// One group per mission, named by its number; only the current mission's stays active.
        /// </summary>
        static void MissionObjects(MainConroller main)
        {
            var root = Obj("Mission objects");
            var levels = Add<SetObjActiveOnLevel>(root);
            levels.setActiveObj = Enumerable.Range(0, 31).Select(i => Obj($" ({i})", root.transform)).ToArray();
            main.task_controller.SOAOL = levels;

            var cubGroup = levels.setActiveObj[15].transform;
            var mother = Obj("Mother", cubGroup, places["Mother"].position);
            mother.tag = "Mother";
            Add<SphereCollider>(mother, s => { s.isTrigger = true; s.radius = 3; });
            var cub = Obj("Cub", cubGroup, new Vector3(72, 0, 66));
            Add<Rigidbody>(cub);
            Add<CapsuleCollider>(cub, c => { c.center = new Vector3(0, 0.5f, 0); c.height = 1; });
            Add<FollwingAnimals>(cub, f => { f.anim = Animator(cub); f.Sqr_Range = 25; f.rotation_speed = 2; });
            var start = Obj("Start 15", cubGroup, new Vector3(70, 0, 70));
            Add<PlayerStartPosition>(start, p => { p.startPosition = start.transform; p.levelNumber = 15; });

            var orchard = levels.setActiveObj[28].transform;
            for (int i = 1; i <= 3; i++)
            {
                var apple = Food("Apple " + i, orchard, places["Orchard"].position + new Vector3(4 * i, 0, 0), FoodType.FoodSingle,
                    new StatValuePair { type = StatType.hunger, value = 15 });
                Add<QuestItem>(apple.gameObject);
            }
        }
    }
}
