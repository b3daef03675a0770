using Assets.RewardSpin.Script;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VALRABEX.Plugins.RewardSpin;
using VelneTix.Utilites;
using static Example.Kit;

namespace Example
{
    /// <summary>
    /// The scene "menu": level select, loading backdrop, the ad window kept across scenes, links,
    /// the reward wheel and the network-time label.
    /// </summary>
    static class MenuScene
    {
        public static void Build()
        {
            Add<EventSystem>(Obj("EventSystem"));
            Shared.Ads();
            Shared.Loading();

            var prefabs = Obj("Prefabs", active: false).transform;
            var levelButton = Ui("Level button", prefabs);
            Add<Image>(levelButton, i => i.sprite = Sprite("lock"));
            Add<Button>(levelButton, b => b.interactable = false);
            var prefabBtn = Add<LvlButton>(levelButton);
            Label("Label", levelButton.transform);
            var prefabBlock = Add<GridLayoutGroup>(Ui("Block", prefabs));

            var menu = Add<MenuController>(Obj("Menu"));
            var canvas = Add<Canvas>(Ui("Canvas", null)).transform;
            var levels = Ui("Levels", canvas);
            Add<GridLayoutGroup>(levels, g => g.spacing = new Vector2(20, 20));
            menu.Also(m =>
            {
                m.lvl_opened = Sprite("open");
                m.lvl_completed = Sprite("completed");
                m.Levels = (RectTransform)levels.transform;
                m.PrefabBtn = prefabBtn;
                m.PrefabBlock = prefabBlock;
            });
            menu.Prew = Button("Prew", canvas, () => menu.Swipe(-1));
            menu.Forw = Button("Forw", canvas, () => menu.Swipe(1));
            Button("Play", canvas, menu.OpenLevels);
            Button("Tutorial", canvas, () => menu.LoadLevel(0));
            Button("Quit", canvas, menu.Quit);

            var links = Add<URLsManager>(Obj("Links"), u =>
            {
                u.gameURL = "https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier;
                u.freeGamesURL = "https://play.google.com/store/apps/developer?id=Game+Mavericks";
            });
            Button("Game page", canvas, links.OpenGameURL);
            Button("More games", canvas, links.OpenFreeGamesURL);
            var store = Add<URLButton>(Obj("Store links"));
            Button("Free games", canvas, store.FreeGamesBtn);
            Button("Rate us", canvas, store.RateUs);

            var social = Ui("Social", canvas);
            Add<GMSocialButtons>(social, s =>
            {
                s.facebookButton = Button("Facebook", social.transform);
                s.vkButton = Button("VK", social.transform);
                s.privacyButton = Button("Privacy", social.transform);
                s.title = "Wild+life";
            });
            Ui("SocialButtonsLayout", social.transform);

            var bannerCanvas = Add<Canvas>(Ui("Banner canvas", null)).transform;
            var banner = Button("Banner", bannerCanvas);
            var promo = Add<CrossPromoBanner>(banner.gameObject, c =>
            {
                c.uiBannerImg = banner.GetComponent<Image>();
                c.showOnStart = true;
                c.bannerServerURL = System.Environment.GetEnvironmentVariable("BANNER_SERVER") ?? "";
            });
            banner.onClick.AddListener(promo.BtnBanner);

            RewardWheel(canvas);

            Add<Assets.UTime.Example>(Ui("Network time", canvas), e => e.Time = Add<Text>(e.gameObject));
        }

        static void RewardWheel(Transform canvas)
        {
            var root = Ui("RewardSpinPanel", canvas);
            var setup = ScriptableObject.CreateInstance<SpinWheelSetup>();
            setup.name = "Wheel setup";
            setup.speed = 2;
            setup.rewardsList = new[]
            {
                new RewardItem { count = 0, chance = 20 }, new RewardItem { count = 50, chance = 40 },
                new RewardItem { count = 100, chance = 25 }, new RewardItem { count = 200, chance = 10 },
                new RewardItem { count = 500, chance = 5 },
            };
            var script = Add<RewardSpinScript>(root, s => s.spinWheelSetup = setup);
            var panel = Ui("Wheel panel", root.transform, active: false);
            var wheel = Ui("Wheel", panel.transform);
            var curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            Add<SpinWheel>(wheel, w =>
            {
                w.soundWheel = Add<AudioSource>(wheel);
                w.animationCurve = curve;
                w.animationCurveSound = curve;
            });
            var win = Ui("Win popup", panel.transform, active: false);
            var handler = Add<RewardSpinUIHandler>(root, h =>
            {
                h.spinWheelBtn = Button("Wheel button", root.transform);
                h.moneyText = Label("Wheel coins", panel.transform);
                h.spinBtn = Button("Spin", panel.transform);
                h.panel = panel;
                h.popupWin = win;
                h.textTitle = Label("Prize title", win.transform);
                h.textCount = Label("Prize count", win.transform);
                h.formatTitle = new[] { "You won {0} coins!", "Prize: {0} coins" };
                h.popupLose = Label("Lose popup", panel.transform, "No prize this time", active: false).gameObject;
                h.soundCoins = Add<AudioSource>(panel);
            });
            handler.closeButton = Button("Close", panel.transform, handler.OnCloseClick);
            script.rewardSpinUIHandler = handler;
        }
    }
}
