/*
 * Drives the game scene through the Play harness with command strings that click, move the player
 * and advance time. The tests then check pooled spawning, creature behaviour, mission objects, HUD
 * buttons and the editor context menus by their effect on scene objects, StaticData and
 * PlayerPrefs. Mission(n) reaches a later mission by setting the highest level and invoking the
 * LoadHigest menu. Tests that don't call it run on the game scene's default mission. Flat and
 * Angle measure on the ground plane and ignore height, which the spawn, circling and bird checks
 * rely on.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// The world pieces as the game scene places them and the editor's context menus.
    /// </summary>
    public class WorldTests
    {
        // The game scene on mission n, loaded through the context menu "LoadHigest".
        static Play Mission(int n)
        {
            // HigestLevel is set after the scene is up and before LoadHigest runs, and the assert
            // confirms the reload put MissionLevel at n.
            var play = new Play("game");
            StaticData.HigestLevel = n;
            play.Do("menu Main LoadHigest", "wait 0.1");
            Assert.Equal(n, StaticData.MissionLevel);
            return play;
        }

        /// <summary>
        /// A property, so it is read through the controller singleton on every use and follows the
        /// player object after a reload.
        /// </summary>
        static Transform Player => MainConroller.Instance.player.transform;

        /// <summary>
        /// Distance in the x-z plane only: for a = (3, 5, 0) and b = (0, -2, 4) it is sqrt(9 + 16)
        /// = 5, whatever the heights.
        /// </summary>
        static float Flat(Vector3 a, Vector3 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.z - b.z) * (a.z - b.z));

        /// <summary>
        /// Heading in radians from +x toward +z, in (-π, π]; rounded to one decimal it lets tests
        /// count distinct positions around a centre.
        /// </summary>
        static double Angle(Vector3 d) => Math.Atan2(d.z, d.x);

        [Fact]
        public void AntsSpawnAroundThePlayerGoBackWhenFarAndTheirKillsPay()
        {
            using var play = new Play("game");
            play.Do("wait 2");
            var ants = Object.FindObjectOfType<AntController>();
            // The ant spawner tracks exactly three spawned entries, all drawn from the pool under
            // the key Ant.
            Assert.Equal(3, ants.objects_spawned.Count);
            Assert.All(ants.objects_spawned, n => Assert.Equal("Ant", n.pull_key));

            // The ant nearest the world origin is attacked. One Attack click kills it and adds 5
            // gold to the starting 200, with a popup ending in +5.
            var ant = ants.GetSpawnedObjects().OrderBy(a => a.transform.position.sqrMagnitude).First();
            play.Do("goto " + ant.name, "wait 0.1", "click Attack", "wait 0.1");
            Assert.True(ant.Dead);
            Assert.Equal("text Gold: 205", play.Line("text Gold"));
            Assert.Contains(play.Lines(), l => l.StartsWith("text Popup") && l.EndsWith(": +5"));

            // Far from them, the same three come back around the player, the dead one alive again.
            play.Do("goto Mother 7", "wait 4");
            var player = Player.position;
            Assert.Equal(3, ants.objects_spawned.Count);
            // sqrMagnitude up to 10000 means each spawn point lies within 100 units of the
            // player's new position.
            Assert.All(ants.objects_spawned, n => Assert.InRange((n.position - player).sqrMagnitude, 0, 10000));
            Assert.Equal(4, Play.Find<Transform>("Pull").Find("Ant").childCount);
            // The pool node for Ant holds four children, and the killed ant has 10 HP again, so it
            // was reused rather than replaced.
            Assert.Equal(10, ant.HP);

            // A fourth ant, despawned and not reused, is no live ant to find.
            play.Do("menu Ants Spawn");
            // The ant added by the Spawn menu is the last entry. After moving to the mission zone
            // it is inactive, and FindWithKey, asked from its spot, must still return an active
            // object.
            var fourth = ants.GetSpawnedObjects().Last();
            play.Do("goto Mission zone", "wait 4");
            Assert.False(fourth.gameObject.activeSelf);
            Player.position = fourth.transform.position;
            Assert.True(ants.FindWithKey("Ant").gameObject.activeSelf);
        }

        [Fact]
        public void AtTheMeadowsEdgeBothSpawnersStillPutCreaturesAroundThePlayer()
        {
            using var play = new Play("game");
            // The player is placed at x = 160 before any spawn is recorded.
            Player.position = new Vector3(160, 0, 0);
            var spots = new System.Collections.Generic.List<Vector3>();
            BotController.Instance.OnSpawn += n => spots.Add(n.transform.position);
            AntController.Instance.OnSpawn += n => spots.Add(n.transform.position);
            // Twenty T key presses; every creature either controller spawns meanwhile has its
            // position recorded through OnSpawn.
            play.Do(Enumerable.Repeat("key T", 20).ToArray());
            // Within the ring's 60 and the 40 wide tile its ray hit.
            Assert.All(spots, s => Assert.InRange(Flat(s, Player.position), 0, 117));
        }

        [Fact]
        public void SpawnZoneFillsFromThePoolOnEntryAndHandsItBackOnExit()
        {
            using var play = new Play("game");
            // Half a second passes before the pool's child count is taken as the baseline.
            play.Do("wait 0.5");
            var rats = Play.Find<Transform>("Pull").Find("Rat");
            var nest = GameObject.Find("Rat nest").transform.position;
            int copies = rats.childCount;
            play.Do("goto Rat nest", "wait 0.1");
            // Child 0 is skipped. Active rats within 6 flat units of the nest count as the zone's
            // rats.
            var inNest = Enumerable.Range(1, rats.childCount - 1).Select(i => rats.GetChild(i).gameObject)
                .Where(r => r.activeSelf && Flat(r.transform.position, nest) <= 6).ToList();
            Assert.Equal(3, inNest.Count);
            // Entering the zone made new copies, so the pool grew.
            Assert.True(rats.childCount > copies);

            play.Do("goto Camp", "wait 0.1");
            // Leaving deactivates the same three objects. Re-entering activates them again without
            // new children, so the count stays the same.
            Assert.All(inNest, r => Assert.False(r.activeSelf));
            copies = rats.childCount;
            play.Do("goto Rat nest", "wait 0.1");
            Assert.Equal(copies, rats.childCount);
            Assert.Equal(3, inNest.Count(r => r.activeSelf));

            // A free rat destroyed in the pool is passed over, not copied anew on each pop.
            play.Do("goto Camp", "wait 0.1");
            // Object.Destroy takes effect at the end of the frame, so the wait comes before the
            // count is taken.
            Object.Destroy(inNest[0]);
            play.Do("wait 0.1");
            copies = rats.childCount;
            play.Do("goto Rat nest", "wait 0.1");
            Assert.Equal(copies, rats.childCount);
        }

        [Fact]
        public void SpawnLocationsGivePointsInsideTheBoxesOfTheirLayer()
        {
            using var play = new Play("game");
            var hill = Play.Find<SpawnLocations>("AntHill");
            var box = Play.Find<BoxCollider>("Ant hill").bounds;
            // The layer dictionary is keyed by the mask 1 << 8 = 256, and it lists only Ant there.
            Assert.Equal(new[] { "Ant" }, hill.DictKeys[1 << 8]);
            Assert.False(hill.ContainsLayer(9));
            for (int i = 0; i < 20; i++)
            {
                var p = hill.GetRandomPosition(1 << 8);
                // Each of 20 random points must lie inside the Ant hill box on all three axes; the
                // point is printed if the check fails.
                Assert.True(p.x >= box.min.x && p.x <= box.max.x && p.z >= box.min.z && p.z <= box.max.z && p.y >= box.min.y && p.y <= box.max.y, p.ToString());
            }
        }

        [Fact]
        public void CreaturesKeepTheirOwnWays()
        {
            using var play = new Play("game");
            var fire = GameObject.Find("Campfire").transform;
            var dancer = GameObject.Find("Dancer").transform;
            var boar = GameObject.Find("Boar").transform;
            var guard = Play.Find<NPCBehaviour>("Guard wolf");
            // Five seconds pass before any behaviour is sampled.
            play.Do("wait 5");
            // The query is lazy, so the four 0.25 s waits and distance checks run only when
            // Distinct enumerates it, once.
            var angles = Enumerable.Range(0, 4).Select(_ =>
            {
                play.Do("wait 0.25");
                Assert.InRange(Flat(dancer.position, fire.position), 1, 1.5f);
                // Headings rounded to 0.1 rad differ at all four samples while the distance stays
                // between 1 and 1.5, so the dancer circles the fire.
                return Math.Round(Angle(dancer.position - fire.position), 1);
            });
            Assert.Equal(4, angles.Distinct().Count());
            // The frog is moving up, and the cow's animator has Stand set.
            Assert.True(Play.Find<Rigidbody>("Frog").velocity.y > 0);
            Assert.True(Play.Find<Animator>("Cow").GetBool("Stand"));

            // The boar is held in place while the player is 30 or more away, and free once nearer.
            var start = boar.position;
            boar.position = start + Vector3.right * 5;
            play.Do("wait 0.1");
            // Exact equality shows the boar was put back at its stored position, not just stopped.
            Assert.Equal(start, boar.position);
            Player.position = start + Vector3.forward * 20;
            boar.position = start + Vector3.right * 5;
            play.Do("wait 0.1");
            Assert.NotEqual(start, boar.position);

            // The guard wolf turns on a player within 20 and calms down past it.
            Player.position = guard.transform.position + Vector3.forward * 15;
            // 15 units is inside the 20 range and 30 is past it; each state is read after 1.1 s.
            play.Do("wait 1.1");
            Assert.Equal(NPCBehaviour.States.Agressive, guard.state);
            Player.position = guard.transform.position + Vector3.forward * 30;
            play.Do("wait 1.1");
            Assert.Equal(NPCBehaviour.States.Idle, guard.state);

            // A deer left alone holds each idle or walk state for at least its 2 s.
            play.Do("goto Mission zone");
            var deer = BotController.Instance.Spawn("Deer");
            deer.transform.position = Player.position;
            var changes = new System.Collections.Generic.List<float>();
            // The tuple starts i at 0 and last at the deer's current state. 600 steps of 0.1 s
            // watch it for about 60 s and log Time.time at each change.
            for (var (i, last) = (0, deer.state); i < 600; i++, last = deer.state)
            {
                play.Do("wait 0.1");
                if (deer.state != last) changes.Add(Time.time);
            }
            // Skip(1).Zip pairs each change with the one before it. For changes at 3.0 and 5.1 the
            // gap is 2.1, inside 1.9 to 60. The 1.9 lower bound allows for the 0.1 s sampling.
            Assert.All(changes.Skip(1).Zip(changes), p => Assert.InRange(p.First - p.Second, 1.9f, 60));
        }

        [Fact]
        public void CagedAndQuestCreaturesAreWiredAndTheirKillsAndMealsCount()
        {
            using var play = Mission(2);
            var fox = Play.Find<NPCBehaviour>("Caged fox");
            // The caged fox has 0 HP until the player reaches it, then 15.
            Assert.Equal(0, fox.HP);
            Assert.Equal(45, Play.Find<NPCBehaviour>("Boar").HP);
            play.Do("goto Caged fox", "wait 0.1");
            Assert.Equal(15, fox.HP);

            play.Do("click Attack", "wait 0.1");
            Assert.True(fox.Dead);
            // The kill pays 10 gold over 200 but leaves progress at 0/2. Only eating the body
            // counts it.
            Assert.Equal("text Gold: 210", play.Line("text Gold"));
            Assert.Equal("text Mission progress: 0/2", play.Line("text Mission progress"));
            play.Do("click Eat", "wait 0.1");
            // Unity's overloaded == makes a destroyed object compare equal to null, though the C#
            // reference still exists.
            Assert.True(fox == null);
            Assert.Equal("text Mission progress: 1/2", play.Line("text Mission progress"));
        }

        [Fact]
        public void TheBirdCirclesBetweenItsRanges()
        {
            using var play = new Play("game");
            var flock = GameObject.Find("Bird flock").transform;
            var bird = flock.Find("Bird");
            // ToList forces all ten samples, taken 0.2 s apart, before any check runs.
            var seen = Enumerable.Range(0, 10).Select(_ =>
            {
                play.Do("wait 0.2");
                return bird.position - flock.position;
            }).ToList();
            var distances = seen.Select(d => Flat(d, Vector3.zero)).ToList();
            // Every sample stays in the flock's 10 to 20 band, with 0.01 slack. The distance
            // varies by more than 1, and all ten headings differ, so the bird moves around the
            // flock.
            Assert.All(distances, d => Assert.InRange(d, 9.99f, 20.01f));
            Assert.True(distances.Max() - distances.Min() > 1);
            Assert.Equal(10, seen.Select(d => Math.Round(Angle(d), 1)).Distinct().Count());

            // A second flock keeps to its own ranges.
            var other = Object.Instantiate(flock.gameObject).transform;
            // Only the copy's collider radii change, and its bird settles between 30 and 40, so
            // each flock reads its own range colliders.
            other.Find("RangeMin").GetComponent<SphereCollider>().radius = 30;
            other.Find("RangeMax").GetComponent<SphereCollider>().radius = 40;
            play.Do("wait 0.5");
            Assert.InRange(Flat(other.Find("Bird").position, other.position), 29.99f, 40.01f);
        }

        [Fact]
        public void TheLostCubFollowsThePlayerToItsMotherAndCompletesTheMission()
        {
            using var play = Mission(15);
            // Mission 15 starts the player at (70, 0, 70), the first line of the screen dump.
            Assert.StartsWith("player (70.00, 0.00, 70.00)", play.Screen());
            var cub = GameObject.Find("Cub").transform;
            play.Do("goto Mother", "wait 14");
            // After 14 s at the mother, the cub is within 4.2 flat units of her, the next-level
            // button shows and the highest level moves on to 16.
            Assert.True(Flat(cub.position, GameObject.Find("Mother").transform.position) < 4.2f);
            Assert.NotNull(play.Line("button Next level"));
            Assert.Equal(16, StaticData.HigestLevel);
        }

        [Fact]
        public void PlayerCloudsCameraAndImageEffectsFollowHeightBaseAndFrames()
        {
            using var play = new Play("game");
            var clouds = Play.Find<ParticleSystem>("Clouds");
            var player = Player;
            foreach (var (y, playing) in new[] { (0f, false), (80f, true), (60f, false) })
            {
                player.position = new Vector3(0, y, 0);
                play.Do("wait 0.1");
                // Clouds are stopped at 0, play at 80 and stop again at 60, so they follow the
                // player's height both ways.
                Assert.Equal(playing, clouds.isPlaying);
            }

            var camera = MainConroller.Instance.player.camera;
            // Every layer's cull distance is 150.
            Assert.All(camera.layerCullDistances, d => Assert.Equal(150f, d));
            play.Do("goto Base camera zone", "wait 0.1");
            // In the base camera zone the camera sits exactly at CameraTargetInBase, and back at
            // Camp it returns to CameraTarget.
            Assert.Equal(player.Find("CameraTargetInBase").position, camera.transform.position);
            play.Do("goto Camp", "wait 0.1");
            Assert.Equal(player.Find("CameraTarget").position, camera.transform.position);

            var ramp = camera.GetComponent<ColorCorrectionEffect>();
            var edge = camera.GetComponent<EdgeDetectEffect>();
            var target = camera.targetTexture;
            // With edge detection on, the last blit used a material whose _Treshold is 0.04. Once
            // that effect is disabled, the last blit carries the colour correction's ramp texture.
            Assert.Equal(0.04f, target.lastBlitMaterial.GetFloat("_Treshold"), 5);
            edge.enabled = false;
            play.Do("wait 0.1");
            Assert.Same(ramp.textureRamp, target.lastBlitMaterial.GetTexture("_RampTex"));
        }

        [Fact]
        public void LevelPiecesKeepOnlyTheirMissionsObjectsAndLight()
        {
            using var play = new Play("game");
            play.Do("wait 0.1");
            var groups = Play.Find<SetObjActiveOnLevel>("Mission objects").setActiveObj;
            // Of the 31 mission groups, only index 1 is active on the default mission, which has
            // no tutorial sign and a day sky.
            Assert.Equal(new[] { 1 }, Enumerable.Range(0, 31).Where(i => groups[i].activeSelf));
            Assert.Null(GameObject.Find("Tutorial sign"));
            Assert.Equal("Day sky", RenderSettings.skybox.name);

            StaticData.HigestLevel = 0;
            play.Do("menu Main LoadHigest", "wait 0.1");
            // Mission 0 brings the tutorial sign in.
            Assert.NotNull(GameObject.Find("Tutorial sign"));

            StaticData.HigestLevel = 28;
            play.Do("menu Main LoadHigest", "wait 0.1");
            Assert.Equal("Day sky", RenderSettings.skybox.name);
            groups = Play.Find<SetObjActiveOnLevel>("Mission objects").setActiveObj;
            // Mission 28 activates only group 28. Eating Apple 1 removes it and counts 1 of 2.
            Assert.Equal(new[] { 28 }, Enumerable.Range(0, 31).Where(i => groups[i].activeSelf));
            play.Do("goto Apple 1", "wait 0.1", "click Eat", "wait 0.1");
            Assert.Null(GameObject.Find("Apple 1"));
            Assert.Equal("text Mission progress: 1/2", play.Line("text Mission progress"));

            StaticData.HigestLevel = 23;
            play.Do("menu Main LoadHigest", "wait 0.1");
            // Mission 23 runs at night: night skybox, no fog and the sun dimmed to 0.25.
            Assert.Equal("Night sky", RenderSettings.skybox.name);
            Assert.False(RenderSettings.fog);
            Assert.Equal(0.25f, Play.Find<Light>("Sun").intensity);
        }

        [Fact]
        public void TheAuxZoneAndItsArrowFollowSetMission()
        {
            using var play = new Play("game");
            var aux = Play.Find<TaskAuxScript>("Aux zone");
            var zone = aux.GetComponent<SphereCollider>();
            // Clicking Aux zone 1 moves the zone onto Lake 1, enables its collider with radius 6
            // and tilts the arrow 60° about x.
            play.Do("click Aux zone 1", "wait 0.1");
            Assert.Equal(GameObject.Find("Lake 1").transform.position, aux.transform.position);
            Assert.True(zone.enabled);
            Assert.Equal(6, zone.radius);
            Assert.Equal(60, aux.arrow.eulerAngles.x, 2);
            var toZone = aux.transform.position - aux.arrow.position;
            // Expected yaw is Atan2(x, z) in degrees, measured from +z toward +x. Both sides are
            // taken mod 360 after adding 360, so -90 and 270 both become 270.
            Assert.Equal((Math.Atan2(toZone.x, toZone.z) * 180 / Math.PI + 360) % 360, (aux.arrow.eulerAngles.y + 360) % 360, 1);
            bool reached = false;
            // Reaching Lake 1 sets correct_zone and raises OnZoneReached. Going to Camp clears the
            // flag.
            aux.OnZoneReached += () => reached = true;
            play.Do("goto Lake 1", "wait 0.1");
            Assert.True(aux.correct_zone && reached);
            play.Do("goto Camp", "wait 0.1");
            Assert.False(aux.correct_zone);

            // SetMission(3) disables the collider, marks the zone as correct and hides the arrow.
            // A later Aux zone click shows the arrow again.
            aux.SetMission(3);
            Assert.False(zone.enabled);
            Assert.True(aux.correct_zone);
            Assert.False(aux.arrow.gameObject.activeSelf);
            play.Do("click Aux zone 1");
            Assert.True(aux.arrow.gameObject.activeSelf);
        }

        [Fact]
        public void TheWaterBarrelHidesForItsTimeAfterUse()
        {
            using var play = new Play("game");
            var barrel = GameObject.Find("Water barrel");
            // The hide time is cut to 3 s. The barrel is used at 0.1 s, and 2.9 s later it is
            // still hidden and untagged. By 0.2 s more it has its renderer, collider and water tag
            // back.
            barrel.GetComponent<water_barrel>().time = 3;
            play.Do("wait 0.1", "click Use barrel", "wait 2.9");
            Assert.False(barrel.GetComponent<MeshRenderer>().enabled);
            Assert.False(barrel.GetComponent<Collider>().enabled);
            Assert.Equal("Untagged", barrel.tag);
            play.Do("wait 0.2");
            Assert.True(barrel.GetComponent<MeshRenderer>().enabled);
            Assert.True(barrel.GetComponent<Collider>().enabled);
            Assert.Equal("water", barrel.tag);
        }

        [Fact]
        public void HudPiecesDoWhatTheirButtonsSay()
        {
            using var play = new Play("game");
            play.Do("wait 0.1");
            Play.Find<UnityEngine.UI.Slider>("Height").value = 0.9f;
            play.Do("click Height");
            // From 0.9, a Height click sets the slider to 0.50.
            Assert.Equal("slider Height: 0.50", play.Line("slider Height"));

            play.Do("click Down 1", "click Up 4");
            var log = GameObject.Find("Video log").transform;
            // After Down 1 then Up 4, the first six children of the video log are in this order.
            Assert.Equal(new[] { "Video 4", "Video 2", "Video 3", "Video 5", "Video 6", "Video 1" },
                Enumerable.Range(0, 6).Select(i => log.GetChild(i).name));

            play.Do("click Level up", "click Add gold");
            Assert.Equal("text Level: 2", play.Line("text Level"));
            // Level up raises the level to 2, and Add gold brings the starting 200 to 1200.
            Assert.Equal("text Gold: 1200", play.Line("text Gold"));
            var stats = MainConroller.Instance.player.Stats;
            stats.SetCurrentValue(StatType.energy, 10);
            play.Do("click Refill");
            // Energy lowered to 10 is restored to its maximum by Refill.
            Assert.Equal(stats.GetMaxValue(StatType.energy), stats.GetCurrentValue(StatType.energy));
            play.Do("click Win", "wait 0.1");
            Assert.NotNull(play.Line("button Next level"));
            play.Do("click Clear data", "wait 0.1");
            // Win brings up the next-level button. Clear data resets to the tutorial button, 200
            // gold and player level 1.
            Assert.NotNull(play.Line("button Tutorial"));
            Assert.Equal(200, StaticData.GoldCurrent);
            Assert.Equal(1, StaticData.PlayerLevel);
        }

        [Fact]
        public void EditorRangesDrawTheirThreeDiamondsEachFrame()
        {
            using var play = new Play("game");
            play.Do("wait 1");
            var guard = GameObject.Find("Guard wolf").transform.position + Vector3.up;
            // Debug.drawnLines holds every line drawn by the wolf's ranges: three diamonds of four
            // lines each, 12 in all.
            var lines = Debug.drawnLines.ToList();
            Assert.Equal(12, lines.Count);
            foreach (var (color, range) in new[] { (Color.red, 3f), (Color.green, 40f), (Color.yellow, 20f) })
            {
                var mine = lines.Where(l => l.color == color).ToList();
                Assert.Equal(4, mine.Count);
                Assert.All(mine, l => Assert.Equal(range, (l.start - guard).magnitude, 3));
                // Each diamond's lines start at range distance from a point 1 above the guard
                // wolf, and each side spans range·√2. For range 3 that is 4.243, the gap between
                // points 3 out on two perpendicular axes.
                Assert.All(mine, l => Assert.Equal(range * Mathf.Sqrt(2), (l.end - l.start).magnitude, 3));
            }
        }

        [Fact]
        public void MissionPointsGoByTheNumberInTheirNamesAndTheCoinByHalf()
        {
            using var play = new Play("game");
            // MissionPoints is indexed by the number string: "3" gives Old tree 3, "7" is present
            // and "8" gives null.
            Assert.Same(GameObject.Find("Old tree 3").transform, MissionPoints.instance["3"]);
            Assert.True(MissionPoints.instance.Contains("7"));
            Assert.Null(MissionPoints.instance["8"]);
            for (int seed = 0; seed < 10; seed++)
            {
                UnityEngine.Random.InitState(seed);
                bool above = UnityEngine.Random.value > 0.5f;
                UnityEngine.Random.InitState(seed);
                // Re-seeding before each draw gives FlipCoin the same first value, which must
                // match value > 0.5 for seeds 0 through 9.
                Assert.Equal(above, Lib.RND.FlipCoin());
            }
        }

        [Fact]
        public void PoolAndMissionObjectMenusDoWhatTheySay()
        {
            using var play = new Play("game");
            // PrintHash writes to the error stream, which is captured and must mention the Ant
            // key.
            Assert.Contains("Key \"Ant\"", Play.Capture(() => play.Do("menu Pull PrintHash"), error: true));

            play.Do("menu Pull Instatuate Here");
            Assert.Equal("Rat(Clone)", GameObject.Find("Spawned here").transform.GetChild(0).name);
            play.Do("menu Pull SetHealthHungred");
            var wolf = Play.Find<Transform>("Pull").Find("Wolf").GetChild(0).GetComponent<NPCBehaviour>();
            // SetHealthHungred gives the first pooled wolf 15 health, and Set Anim restores its
            // cleared Animator reference.
            Assert.Equal(15, wolf.values.First(v => v.type == StatType.health).value);
            wolf.anim = null;
            play.Do("menu Wolf Set Anim");
            Assert.Same(wolf.GetComponent<Animator>(), wolf.anim);

            var root = Play.Find<SetObjActiveOnLevel>("Mission objects");
            // Moving child 7 to the front and child 30 to index 2 scrambles the order.
            // InitSetActiveObj must still list " (0)" to " (30)" in number order.
            root.transform.GetChild(7).SetAsFirstSibling();
            root.transform.GetChild(30).SetSiblingIndex(2);
            play.Do("menu Mission objects InitSetActiveObj");
            Assert.Equal(Enumerable.Range(0, 31).Select(i => $" ({i})"), root.setActiveObj.Select(g => g.name));
            play.Do("menu Mission objects SetReach");
            // SetReach puts a Reach suffix on (0), (3) and (18), and group 18 is active
            // afterwards.
            Assert.Equal(new[] { " (0) Reach", " (3) Reach", " (18) Reach" }, root.setActiveObj.Where(g => g.name.EndsWith("Reach")).Select(g => g.name));
            Assert.True(root.setActiveObj[18].activeSelf);
            play.Do("menu Mission objects InstatuateSetActiveObj");
            Assert.Equal(31, root.transform.childCount);
            // InstatuateSetActiveObj leaves 31 children with " (30)" last.
            Assert.Equal(" (30)", root.transform.GetChild(30).name);

            var zone = GameObject.Find("Rat nest").transform;
            zone.position = new Vector3(40, 50, -30);
            play.Do("menu Rat nest AttachToGround");
            // AttachToGround drops the nest from y = 50 to 0 and keeps x and z.
            Assert.Equal(new Vector3(40, 0, -30), zone.position);
            var bots = Object.FindObjectOfType<BotController>().objects_spawned;
            int count = bots.Count;
            play.Do("menu Bots Spawn", "menu Ants Spawn");
            // Bots Spawn adds one Wolf entry to the bot list, and Ants Spawn adds an Ant to the
            // ant controller's own list.
            Assert.Equal(count + 1, bots.Count);
            Assert.Equal("Wolf", bots.Last().pull_key);
            Assert.Equal("Ant", Object.FindObjectOfType<AntController>().objects_spawned.Last().pull_key);
        }

        [Fact]
        public void SaveDataAndScreenMenusDoWhatTheySay()
        {
            using var play = new Play("game");
            play.Do("menu Main Set Player Level", "menu Main Add Expirience");
            Assert.Equal(10, StaticData.PlayerLevel);
            Assert.Equal(10, PlayerPrefs.GetInt("PlayerLevel"));
            // The player level 10 is saved both in StaticData and PlayerPrefs, and Add Expirience
            // leaves 50 experience.
            Assert.Equal(50, StaticData.ExpCurrent);
            play.Do("menu Herd MaxAllies");
            Assert.Equal("0,1,2,3,4", PlayerPrefs.GetString("TamedAllies"));
            // MaxAllies stores ids 0 to 4 with 5 allies and 3 children. ClearAllyData clears the
            // id string and zeroes both counts.
            Assert.Equal((5, 3), (PlayerPrefs.GetInt("AllyCount"), PlayerPrefs.GetInt("ChildCount")));
            play.Do("menu Herd ClearAllyData");
            Assert.Equal("", PlayerPrefs.GetString("TamedAllies"));
            Assert.Equal((0, 0), (PlayerPrefs.GetInt("AllyCount"), PlayerPrefs.GetInt("ChildCount")));
            play.Do("menu Achievements Clear");
            Assert.False(PlayerPrefs.HasKey("Achivka"));
            play.Do("menu Main DeletAll");
            // Achievements Clear removes the Achivka key, and DeletAll removes GoldCurrent.
            Assert.False(PlayerPrefs.HasKey("GoldCurrent"));

            var stats = MainConroller.Instance.player.Stats;
            stats.SetCurrentValue(StatType.health, 1);
            play.Do("menu Dead screen Revival", "menu WinScreen Show", "wait 0.1");
            // Revival refills health from 1 to its maximum, and the win screen shows a reward of
            // 0.
            Assert.Equal(stats.GetMaxValue(StatType.health), stats.GetCurrentValue(StatType.health));
            Assert.Equal("text Reward: 0", play.Line("text Reward"));
            // These four menus produce no captured output.
            Assert.Equal("", play.Do("menu Sounder Refresh", "menu Quests SET", "menu Mission points InitPoints", "menu Pull SetKeyNPC"));

            play.Start("menu");
            // Starting the menu scene writes GoldCurrent again, and Menu Clear removes it.
            Assert.True(PlayerPrefs.HasKey("GoldCurrent"));
            play.Do("menu Menu Clear");
            Assert.False(PlayerPrefs.HasKey("GoldCurrent"));
        }
    }
}
