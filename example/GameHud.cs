/*
 * Builds the HUD canvas and wires its widgets to the player, to MainConroller and to the
 * controllers that use them. Hud creates the labels and gauges, the action buttons with cooldown
 * overlays, and the pause, win, death and quest-offer screens. It then calls Upgrades and Tutorial
 * and adds debug buttons; Gauge, Cooldown and WinScreen are helpers it reuses. The static gold
 * label is set first in Hud and read by WinScreen, by Upgrades and, through main.gold, by the data
 * builders, so Hud must run before any of them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using static Example.Kit;

namespace Example
{
    static partial class GameScene
    {
        /// <summary>
        /// Shared with WinScreen and Upgrades, which read it while building. It is null until Hud
        /// sets it.
        /// </summary>
        static Text gold;

        /// <summary>
        /// Makes a named gauge object with an Indicator whose fill image is a child and whose
        /// animator is on the gauge itself. Hud uses it for health, hunger and energy.
        /// </summary>
        static Indicator Gauge(string name, Transform parent)
        {
            var gauge = Ui(name + " gauge", parent);
            return Add<Indicator>(gauge, i => { i.fill = Image(name, gauge.transform, Sprite("gauge")); i.anim = Animator(gauge); });
        }

        /// <summary>
        /// Puts a cooldown image inside the button, disabled at first, and adds a CD_Button on the
        /// button's object that holds both the button and that image.
        /// </summary>
        static CD_Button Cooldown(Button button)
        {
            var fill = Image(button.name + " cooldown", button.transform, Sprite("cooldown"));
            fill.enabled = false;
            return Add<CD_Button>(button.gameObject, c => { c.button = button; c.fill = fill; });
        }

        static void Hud(MainConroller main)
        {
            var player = main.player;
            // The Canvas goes on the HUD root, and every widget below is parented to its
            // transform.
            var hud = Add<Canvas>(Ui("HUD", null)).transform;
            // Assigned to the static field and to main.gold before anything else, because
            // WinScreen and Upgrades read the static field.
            gold = main.gold = Label("Gold", hud);
            player.UiLevelText = Label("Level", hud);
            player.hp_indicator = Gauge("Health", hud);
            player.hunger_indicator = Gauge("Hunger", hud);
            player.energy_indicator = Gauge("Energy", hud);

            var rig = Ui("Controls", hud);
            Add<MobileControlRig>(rig);
            Image("Stick", rig.transform, Sprite("stick"));
            var height = Slider("Height", hud, 0.5f);
            player.playerHeight = Add<HeightSlider>(height.gameObject, h => h.slider = height);

            // Button registers player.Attack, and the line after next adds StartCD, so each click
            // runs the attack before its cooldown starts. The jump button is wired the same way.
            var attack = Button("Attack", hud, player.Attack);
            player.attack = attack;
            player.attack_button = Cooldown(attack);
            attack.onClick.AddListener(player.attack_button.StartCD);
            var jump = Button("Jump", hud, player.Jump);
            player.jump_button = Cooldown(jump);
            jump.onClick.AddListener(player.jump_button.StartCD);
            Button("Grab", hud, player.Grap);
            // The Eat, Ally and Sleep buttons start hidden. The player keeps the Eat and Ally
            // images and main keeps the Sleep button, so each can be changed later.
            var eat = Button("Eat", hud, player.Eat);
            player.btn_eat_image = eat.GetComponent<Image>();
            eat.gameObject.SetActive(false);
            var ally = Button("Ally", hud, player.AddAlly);
            player.btn_ally_image = ally.GetComponent<Image>();
            ally.gameObject.SetActive(false);
            main.sleepButton = Button("Sleep", hud, player.Sleep);
            main.sleepButton.gameObject.SetActive(false);
            // The sleeping overlay also starts inactive; main keeps its GameObject.
            main.sleepImage = Image("Sleeping", hud, Sprite("sleeping"), active: false).gameObject;
            Button("Rate", hud, main.Rate);
            var earn = Button("EarnButton", hud);
            // EarnButton gets the same gold label that the static field and main.gold hold, as its
            // moneyText.
            Add<EarnButton>(earn.gameObject, e => { e.earnButton = earn; e.moneyText = gold; });

            // The pause menu starts hidden. Pause calls main.Pause, shows the menu and plays the
            // button sound; Play calls main.Play(true), hides it and plays the same sound.
            var pauseMenu = Ui("Pause menu", hud, active: false);
            Button("Pause", hud, main.Pause, () => pauseMenu.SetActive(true), () => Sounder.Instance.PlayButtonSound());
            Button("Play", pauseMenu.transform, () => main.Play(true), () => pauseMenu.SetActive(false), () => Sounder.Instance.PlayButtonSound());
            Button("Restart", pauseMenu.transform, main.Restart);
            Button("Menu", pauseMenu.transform, main.Menu);

            // Controllers finds this object under the HUD by the name Mission, so the name and the
            // parent must stay as they are.
            var mission = Ui("Mission", hud);
            Add<MissionBox>(mission, m =>
            {
                m.task = Label("Mission text", mission.transform);
                m.progress = Label("Mission progress", mission.transform);
                m.sliderComplete = Slider("Mission slider", mission.transform);
            });
            var info = Ui("Info", hud, active: false);
            main.popup = Add<PopupInfo>(info, p => { p.label = Label("Info text", info.transform); p.show_time = 2; p.flash_time = 1; });

            // The radar gets one You image and 40 blip images. Every blip is fully transparent
            // (alpha 0), so none shows until its color changes.
            var radar = Image("Radar", hud, Sprite("radar"));
            main.radar = Add<Radar>(radar.gameObject);
            Image("You", radar.transform, Sprite("you"));
            for (int i = 1; i <= 40; i++) Image("Blip " + i, radar.transform, Sprite("blip")).color = new Color(1, 1, 1, 0);

            var flash = Image("Damage flash", hud, Sprite("flash"), active: false);
            // The flash's animator has a single Flash state with the AE_Hide argument; the flash
            // object itself starts inactive.
            player.damage_popup = Add<DamagePopup>(flash.gameObject, d => d.anim = Animator(flash.gameObject, Controller("Flash").AddState("Flash", null, "AE_Hide")));

            var dead = Ui("Dead screen", hud, active: false);
            Add<DeadScreen>(dead, d => d.replatButton = Button("Revive", dead.transform));
            main.dead_screen = dead;

            // One builder makes both win screens. On the level screen the button calls
            // main.NextLevel, and main keeps that Button as next. Only this screen gets Restart
            // and Menu buttons.
            main.win_screen = WinScreen(hud, "Next level", main.NextLevel);
            main.next = main.win_screen.NextLevel.GetComponent<Button>();
            Button("Restart", main.win_screen.transform, main.Restart);
            Button("Menu", main.win_screen.transform, main.Menu);
            main.win_screen_quest = WinScreen(hud, "Continue", () => main.Play(true));
            // The quest win screen's button resumes play through onNext, and this extra listener
            // also hides that screen.
            main.win_screen_quest.NextLevel.GetComponent<Button>().onClick.AddListener(() => main.win_screen_quest.gameObject.SetActive(false));

            // The offer window has one Accept button and a Cancels array with a single button.
            var offer = Ui("Quest offer", hud, active: false);
            main.task_giver_windows = Add<TaskGiverWindows>(offer, w =>
            {
                w.Description = Label("Offer", offer.transform);
                w.AcceptQuest = Button("Accept", offer.transform);
                w.Cancels = new[] { Button("Cancel", offer.transform) };
            });

            // Must come before the debug buttons, because Add gold finds the Upgrades panel under
            // the HUD; without it Find returns null and GetComponent throws.
            Upgrades(hud);
            // Tutorial is given the pause menu, which it uses as its window.
            Tutorial(hud, pauseMenu);
            var debug = Ui("Debug", hud);
            var test = Add<TestUI>(debug);
            // Each of these buttons runs the TestUI action first and then any follow-up: Level up
            // also calls player.Gain, and Add gold calls Show on the upgrade box.
            Button("Level up", debug.transform, test.GetLvl, player.Gain);
            Button("Add gold", debug.transform, test.GetGold, hud.Find("Upgrades").GetComponent<UpgradeBox>().Show);
            Button("Win", debug.transform, test.Win);
            Button("Clear data", debug.transform, test.ClearData);
            Button("Refill", debug.transform, test.RefreshPlayer);
        }

        /// <summary>
        /// Builds an inactive win screen whose next button runs onNext. The WinScreen also gets the
        /// static gold label as mainGold, so Hud must have set it first.
        /// </summary>
        static WinScreen WinScreen(Transform hud, string next, UnityEngine.Events.UnityAction onNext)
        {
            var go = Ui("WinScreen", hud, active: false);
            return Add<WinScreen>(go, w =>
            {
                w.money = Label("Reward", go.transform);
                w.mainGold = gold;
                w.anim = Animator(go, Controller("Win").AddState("WinScreen", null, "AE_ShowMoney"));
                w.NextLevel = Button(next, go.transform, onNext).gameObject;
                w.DoubleReward = Button("Double reward", go.transform);
            });
        }

        /// <summary>
        /// Sets the order of the upgrade rows. Each row is named from the enum's ToString, so
        /// StatType.health gives health.
        /// </summary>
        static readonly StatType[] stats = { StatType.health, StatType.hunger, StatType.energy, StatType.damage, StatType.armor, StatType.regenHp };

        /// <summary>
        /// Builds the upgrade panel with one row per stat, plus the statistics panel that the box
        /// keeps as statisticBox.
        /// </summary>
        static void Upgrades(Transform hud)
        {
            var panel = Ui("Upgrades", hud);
            var box = panel.AddComponent<UpgradeBox>();
            box.gold = Label("Upgrade gold", panel.transform);
            box.mainGold = gold;
            box.crit = Image("Crit", panel.transform);
            box.crit_locked = Sprite("crit locked");
            box.crit_unlocked = Sprite("crit unlocked");
            foreach (var stat in stats)
            {
                string name = stat.ToString();
                var row = Ui(name + " upgrade", panel.transform);
                var item = Add<UpgradeItem>(row, u =>
                {
                    u.slider = Slider(name + " level", row.transform);
                    u.price_label = Label(name + " price", row.transform);
                    u.UpgradeText = Label(name + " bonus", row.transform);
                    // stat is a foreach variable, so each lambda captures its own value and each
                    // button raises its own stat.
                    u.button = Button("Upgrade " + name, row.transform, () => box.IncreaseStat((int)stat)).gameObject;
                });
                // Kit.Set is given the box, the stat's name and the row, the same way Creature
                // passes a field name to Set.
                Kit.Set(box, name, item);
            }

            var statsPanel = Ui("Statistics", hud);
            box.statisticBox = Add<StatisticBox>(statsPanel, s =>
            {
                var t = statsPanel.transform;
                s.level = Label("Stat level", t);
                s.health = Label("Stat health", t);
                s.hunger = Label("Stat hunger", t);
                s.energy = Label("Stat energy", t);
                s.attack = Label("Stat attack", t);
                s.armor = Label("Stat armor", t);
                s.regenHp = Label("Stat regen", t);
                var herd = Ui("Herd", t);
                s.herd_parent = (RectTransform)herd.transform;
                // Six herd icons and three breed icons are created hidden; the two message labels
                // below carry their default text.
                s.herd = Enumerable.Range(1, 6).Select(i => Image("Herd " + i, herd.transform, Sprite("herd"), active: false).gameObject).ToArray();
                s.breed = Enumerable.Range(1, 3).Select(i => Image("Breed " + i, t, Sprite("breed"), active: false).gameObject).ToArray();
                s.message_herd = Label("No herd", t, "Tame an ally to start your herd");
                s.message_breed = Label("No cubs", t, "Your herd has no cubs yet");
                s.InfoLevlText = Label("Experience", t);
                s.ExpSlider = Slider("Experience slider", t);
            });
        }

        /// <summary>
        /// The tutorial overlay; its window is the pause menu, which the last tap closes as play resumes.
        /// </summary>
        static void Tutorial(Transform hud, GameObject pauseMenu)
        {
            // The tutorial root starts inactive; the Help button below calls tutorial.Show.
            var go = Ui("Tutorial", hud, active: false);
            var tutorial = Add<TutorialController>(go, c =>
            {
                c.window = (RectTransform)pauseMenu.transform;
                c.popup = (RectTransform)Ui("Tutorial popup", go.transform).transform;
                c.message = Label("Tutorial message", c.popup);
                c.arrow = (RectTransform)Image("Tutorial arrow", go.transform, Sprite("arrow")).transform;
                c.whale_menu = (RectTransform)Ui("Map tab", go.transform).transform;
                c.upgrages = (RectTransform)Ui("Upgrades tab", go.transform).transform;
            });
            // The tap button is made after Add returns, because OnClick needs the tutorial
            // instance.
            tutorial.clicker = Button("Tutorial tap", go.transform, tutorial.OnClick);
            // The Help button carries DestroyIfLevelDoesntMatch with levelNumber 0.
            Add<DestroyIfLevelDoesntMatch>(Button("Help", hud, tutorial.Show).gameObject, d => d.levelNumber = 0);
        }
    }
}
