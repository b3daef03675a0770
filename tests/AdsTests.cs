/*
 * Drives the game through Play's text commands, such as click and wait, and checks the printed
 * interface lines, shared singletons and saved PlayerPrefs for ads, rewarded videos, the reward
 * wheel, link buttons, a downloaded banner and network time. Where a feature reads its address
 * from an environment variable, WithSetting points it at a server that the test itself runs on the
 * loopback address, either an HTTP listener or a UDP responder, so the answers are fixed and need
 * no outside network. Output captured around clicks is filtered down to its "open " lines, which
 * show which addresses were opened and in what order.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Assets.RewardSpin.Script;
using UnityEngine;
using VALRABEX.Plugins.RewardSpin;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The in-game ad window, rewarded videos, the reward wheel, the links and the network time.
    /// </summary>
    public class AdsTests
    {
        /// <summary>
        /// Trailing carriage returns are stripped so the lines compare equal to the expected
        /// strings under either line ending. Only lines beginning with "open " are kept, in output
        /// order, and a bare "open " with nothing after it is kept too.
        /// </summary>
        static string[] Opened(string output) =>
            output.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith("open ")).ToArray();

        /// <summary>
        /// Runs frames until the condition holds, giving a download or a query real time to answer.
        /// </summary>
        static void WaitFor(Play play, Func<bool> condition)
        {
            // The condition is checked before each round, so nothing runs if it already holds.
            // Each round advances 0.1 s of game time and sleeps 30 ms so background work can
            // progress. After 100 rounds, about 10 s of game time and 3 s of sleep, it gives up
            // without failing and leaves the verdict to the assertions that follow.
            for (int i = 0; i < 100 && !condition(); i++)
            {
                play.Do("wait 0.1");
                Thread.Sleep(30);
            }
        }

        static void WithSetting(string name, string value, Action action)
        {
            // The variable is process-wide and is cleared in finally even when the action throws,
            // so a later test starts without it.
            Environment.SetEnvironmentVariable(name, value);
            try { action(); }
            finally { Environment.SetEnvironmentVariable(name, null); }
        }

        [Fact]
        public void AdWindowOpensOnTheTutorialWinClosesAndTheTimerShowsItAgain()
        {
            using var play = new Play();
            play.Do("click Tutorial", "wait 1");
            // After the first tutorial start and 1 s of play, no ad message is shown yet.
            Assert.Null(play.Line("text FakeMessageText"));
            // With this timer field at 3, the next tutorial start through Help and a tap must
            // bring up the interstitial within 2 s.
            MIBEVO_Show.Instance.timer = 3;
            play.Do("click Help", "click Tutorial tap", "wait 2");
            Assert.Equal("text FakeMessageText: Interstitial", play.Line("text FakeMessageText"));
            play.Do("click CloseButton", "wait 0.1");
            Assert.Null(play.Line("text FakeMessageText"));
            // Mission 0 again, unpaused: the timer ShowNow restarted runs out after 3 s.
            play.Do("click Restart", "wait 1.5");
            Assert.Null(play.Line("text FakeMessageText"));
            // At 1.5 s the 3 s timer has not run out; 2 s more makes 3.5 s, past it, so the
            // message is back.
            play.Do("wait 2");
            Assert.Equal("text FakeMessageText: Interstitial", play.Line("text FakeMessageText"));
        }

        [Fact]
        public void EarnButtonsVideoAddsFiftyGold()
        {
            using var play = new Play("game");
            // Gold starts at 200 in these tests, as the win-screen test also assumes, so one video
            // adding 50 shows 250.
            play.Do("wait 0.5", "click EarnButton", "wait 0.1");
            Assert.Equal("text Gold: 250", play.Line("text Gold"));
        }

        [Fact]
        public void WinScreensVideoDoublesTheRewardAndSavesIt()
        {
            using var play = new Play("game");
            // The current task's reward is read before the win, so the expected texts follow
            // whatever task the game picks. With a reward of 30, gold shows 230 after the win and
            // 260 after doubling.
            int reward = MainConroller.Instance.task_controller.Current_task.reward;
            play.Do("wait 0.5", "click Win", "wait 2");
            Assert.Equal($"text Reward: {reward}", play.Line("text Reward"));
            Assert.Equal($"text Gold: {200 + reward}", play.Line("text Gold"));
            play.Do("click Double reward", "wait 0.1");
            Assert.Equal($"text Reward: {2 * reward}", play.Line("text Reward"));
            Assert.Equal($"text Gold: {200 + 2 * reward}", play.Line("text Gold"));
            // The doubled total must also be saved, and the Double reward button must then no
            // longer be listed.
            Assert.Equal(200 + 2 * reward, PlayerPrefs.GetInt("GoldCurrent"));
            Assert.Null(play.Line("button Double reward"));
        }

        [Fact]
        public void RateButtonAsksForTheRatingDialog()
        {
            using var play = new Play("game");
            // With error set, Capture also collects the log the rating manager writes, and that
            // log must report the dialog.
            var log = Play.Capture(() => play.Do("click Rate"), error: true);
            Assert.Contains("RateUsManager: rating dialog shown", log);
        }

        [Fact]
        public void WheelSpinsOnUnscaledTimeAndPaysOneOfItsItems()
        {
            using var play = new Play();
            var setup = RewardSpinScript.instance.spinWheelSetup;
            // Scaled time stays stopped for the whole test, so the spin can only finish if the
            // wheel runs on unscaled time.
            Time.timeScale = 0;
            play.Do("click Wheel button", "wait 0.1");
            Assert.Equal("text Wheel coins: 200", play.Line("text Wheel coins"));
            var log = Play.Capture(() => play.Do("click Spin", "wait 4.5"), error: true);
            // The spin click must be handled exactly once, giving one log line that names
            // OnClickSpin.
            Assert.Single(log.Split('\n'), l => l.Contains("OnClickSpin"));
            // Close stays disabled while the wheel turns at 4.5 s and is usable after 6 s more,
            // 10.5 s in all.
            Assert.Equal("button Close disabled", play.Line("button Close"));
            play.Do("wait 6");
            Assert.Equal("button Close", play.Line("button Close"));

            // The prize is the gold gained over the starting 200.
            int prize = StaticData.GoldCurrent - 200;
            float angle = SpinWheel.instance.transform.eulerAngles.z % 360;
            // The wheel's z angle is mapped back to the segment it stopped on. 360 / Length is
            // integer division, so with 8 items each segment is 45 degrees, and an angle of 92
            // gives Round(2.04) = 2.
            int landed = (int)Math.Round(angle / (360 / setup.rewardsList.Length));
            // The modulo folds an angle near a full turn onto the first item: 358 degrees with 8
            // items rounds to 8, and 8 % 8 = 0.
            Assert.Equal(setup.rewardsList[landed % setup.rewardsList.Length].count, prize);
            // A prize of zero shows the lose popup instead of the prize texts.
            if (prize > 0)
            {
                Assert.Equal($"text Prize count: {prize}", play.Line("text Prize count"));
                Assert.Contains(prize.ToString(), play.Line("text Prize title"));
            }
            else Assert.Equal("text Lose popup: No prize this time", play.Line("text Lose popup"));
            Assert.Equal($"text Wheel coins: {200 + prize}", play.Line("text Wheel coins"));
            Assert.Equal(200 + prize, PlayerPrefs.GetInt("GoldCurrent"));

            // The first Close hides the result popup but keeps the wheel; the second Close hides
            // the wheel itself.
            play.Do("click Close");
            Assert.Null(play.Line("text Prize count"));
            Assert.Null(play.Line("text Lose popup"));
            Assert.NotNull(play.Line("text Wheel coins"));
            play.Do("click Close");
            Assert.Null(play.Line("text Wheel coins"));

            // A spin cut off by disabling the wheel starts again and still ends in a result.
            play.Do("click Wheel button", "click Spin", "wait 1");
            var wheel = SpinWheel.instance;
            // Deactivating the wheel's object mid-spin must stop its sound.
            wheel.gameObject.SetActive(false);
            Assert.False(wheel.soundWheel.isPlaying);
            wheel.gameObject.SetActive(true);
            // 11 s is more than the 10.5 s the first spin needed, so the restarted spin has time
            // to end and show one of the popups.
            play.Do("wait 11");
            Assert.Equal("button Close", play.Line("button Close"));
            Assert.True(RewardSpinUIHandler.Instance.popupWin.activeSelf || RewardSpinUIHandler.Instance.popupLose.activeSelf);
        }

        [Fact]
        public void WheelPicksByWeightAndLooksUpThePrize()
        {
            using var play = new Play();
            var setup = RewardSpinScript.instance.spinWheelSetup;
            var items = setup.rewardsList;
            // Each item's share of 20000 draws must lie within 0.015 of chance / total. For a
            // chance of 1 in a total of 8 that share is 0.125, so the allowed range is 0.110 to
            // 0.140, about six standard deviations (0.0023) each way.
            int total = items.Sum(i => i.chance), draws = 20000;
            var seen = new int[items.Length];
            for (int i = 0; i < draws; i++) seen[setup.GetRandItem()]++;
            for (int i = 0; i < items.Length; i++)
                Assert.InRange(seen[i] / (double)draws, items[i].chance / (double)total - 0.015, items[i].chance / (double)total + 0.015);
            // GetReward gives the count of the item at that index, and an index of -2 falls back
            // to the first item's count.
            for (int i = 0; i < items.Length; i++) Assert.Equal(items[i].count, setup.GetReward(i));
            Assert.Equal(items[0].count, setup.GetReward(-2));

            var own = ScriptableObject.CreateInstance<SpinWheelSetup>();
            // Only the middle item has a chance, so all 200 weighted draws must return index 1.
            own.rewardsList = new[] { new RewardItem { count = 1, chance = 0 }, new RewardItem { count = 2, chance = 3 }, new RewardItem { count = 3, chance = 0 } };
            Assert.All(Enumerable.Range(0, 200).Select(_ => own.GetRandItem()), i => Assert.Equal(1, i));
            // Without chances every index must come up within 200 draws; each index is missed only
            // with odds of (2/3)^200.
            own.useChances = false;
            Assert.Equal(new[] { 0, 1, 2 }, Enumerable.Range(0, 200).Select(_ => own.GetRandItem()).Distinct().OrderBy(i => i));
            own.useChances = true;
            // With every chance at zero, the draw returns index 0.
            own.rewardsList[1].chance = 0;
            Assert.Equal(0, own.GetRandItem());
        }

        [Fact]
        public void WheelResultShowsTheLosePopupOrTheTitleForTheItem()
        {
            using var play = new Play();
            var ui = RewardSpinUIHandler.Instance;
            // A count of 0 shows only the lose popup. A positive count shows the win popup with
            // the count, a title and the coin sound.
            ui.SetReward(3, 0);
            Assert.True(ui.popupLose.activeSelf);
            Assert.False(ui.popupWin.activeSelf);
            ui.SetReward(0, 40);
            Assert.Equal("You won 40 coins!", ui.textTitle.text);
            Assert.Equal("40", ui.textCount.text);
            Assert.True(ui.popupWin.activeSelf);
            Assert.False(ui.popupLose.activeSelf);
            Assert.True(ui.soundCoins.isPlaying);
            // The title's wording depends on the item index: index 0 reads "You won 40 coins!",
            // while index 2 reads "Prize: 100 coins".
            ui.SetReward(2, 100);
            Assert.Equal("Prize: 100 coins", ui.textTitle.text);
        }

        [Fact]
        public void EachLinkButtonOpensItsAddress()
        {
            using var play = new Play();
            // Each button must open exactly one address, in the order clicked, using the defaults
            // that apply when no bundle identifier is set.
            var opened = Opened(Play.Capture(() => play.Do("click Game page", "click More games", "click Free games", "click Rate us",
                "click Facebook", "click VK", "click Privacy")));
            Assert.Equal(new[]
            {
                "open https://play.google.com/store/apps/details?id=com.gamemaveric.example",
                "open https://play.google.com/store/apps/developer?id=Game+Mavericks",
                "open market://search?q=pub:Game+Mavericks",
                "open market://details?id=com.gamemaveric.example",
                "open http://m.facebook.com/sharer.php?u=https://play.google.com/store/apps/details?id=com.gamemaveric.example",
                "open http://vkontakte.ru/share.php?url=https://play.google.com/store/apps/details?id=com.gamemaveric.example&title=Wild+life",
                "open http://velnetix.example/privacy/",
            }, opened);
        }

        [Fact]
        public void LinksFollowTheBundlesCompany()
        {
            // The bundle identifier set here changes the company behind the search and privacy
            // links and the package in the rating and share links.
            WithSetting("BUNDLE_IDENTIFIER", "com.wildanimals.lion", () =>
            {
                using var play = new Play();
                var opened = Opened(Play.Capture(() => play.Do("click Free games", "click Rate us", "click Facebook", "click Privacy")));
                Assert.Equal(new[]
                {
                    "open market://search?q=pub:Wild+Animals+World",
                    "open market://details?id=com.wildanimals.lion",
                    "open http://m.facebook.com/sharer.php?u=https://play.google.com/store/apps/details?id=com.wildanimals.lion",
                    "open http://privovan.example/privacy/",
                }, opened);
            });
            WithSetting("BUNDLE_IDENTIFIER", "com.unknownfirm.game", () =>
            {
                Play play = null;
                // Play is built inside Capture so the warning logged while it starts is caught.
                // The using after it then disposes it, and that is harmless if play stayed null.
                var log = Play.Capture(() => { play = new Play(); play.Do("wait 0.1"); }, error: true);
                using var _ = play;
                var opened = Opened(Play.Capture(() => play.Do("click Privacy")));
                // For an unknown company the privacy button opens an empty address, leaving "open
                // " with its trailing space, which Opened still keeps.
                Assert.Equal(new[] { "open " }, opened);
                Assert.Contains("GMSocialButtons: Unknown account", log);
            });
        }

        [Fact]
        public void BannerLoadsFromTheServerAndOpensTheGamesPage()
        {
            // Binding to port 0 lets the system pick a free port, which is read and released so
            // the HTTP listener can take it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using var server = new HttpListener();
            server.Prefixes.Add($"http://127.0.0.1:{port}/");
            server.Start();
            // The list for company "gamemaveric" on android, and a 4 x 2 PNG header.
            var png = new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 4, 0, 0, 0, 2 };
            // Serves requests until the listener stops. GetContextAsync then throws, which ends
            // the loop and the task, whose result is discarded.
            _ = System.Threading.Tasks.Task.Run(async () =>
            {
                while (server.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await server.GetContextAsync(); } catch (Exception) { return; }
                    var path = context.Request.Url.AbsolutePath;
                    var body = path == "/gamemaveric/android.txt" ? Encoding.UTF8.GetBytes($"http://127.0.0.1:{port}/banner.png;com.other.game\r\n")
                        : path == "/banner.png" ? png : new byte[0];
                    // An empty body is sent with status 404.
                    context.Response.StatusCode = body.Length > 0 ? 200 : 404;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            // The doubled braces leave {0} and {1} in the address for the game to fill, here with
            // gamemaveric and android.
            WithSetting("BANNER_SERVER", $"http://127.0.0.1:{port}/{{0}}/{{1}}.txt", () =>
            {
                using var play = new Play();
                var banner = Play.Find<CrossPromoBanner>("Banner");
                // The image downloads in the background, so frames and real time pass until its
                // sprite is set.
                WaitFor(play, () => banner.uiBannerImg.sprite != null);
                Assert.Equal(4, banner.uiBannerImg.sprite.texture.width);
                // Clicking the banner opens the store page of the package named in the list.
                Assert.Equal(new[] { "open market://details?id=com.other.game" }, Opened(Play.Capture(() => play.Do("click Banner"))));
                // After the click, the canvas holding the banner is disabled.
                Assert.False(banner.GetComponentInParent<Canvas>().enabled);
            });
        }

        [Fact]
        public void NetworkTimeShowsTheServersTimeOrTheError()
        {
            var time = new DateTime(2021, 3, 4, 5, 6, 7, DateTimeKind.Utc);
            using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            int port = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            // A background responder answers every datagram with the same 48-byte NTP reply. When
            // the socket is disposed at the end of the test, Receive throws, the exception is
            // caught and the thread ends; being a background thread, it never holds the process
            // open.
            new Thread(() =>
            {
                var answer = new byte[48];
                // The reply carries whole seconds counted from the NTP epoch.
                uint seconds = (uint)(time - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
                // The seconds go into bytes 40 to 43, most significant byte first, using shifts of
                // 24, 16, 8 and 0.
                for (int i = 0; i < 4; i++) answer[40 + i] = (byte)(seconds >> (24 - 8 * i));
                try
                {
                    while (true)
                    {
                        var remote = new IPEndPoint(IPAddress.Any, 0);
                        udp.Receive(ref remote);
                        udp.Send(answer, answer.Length, remote);
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            WithSetting("TIME_SERVER", "127.0.0.1:" + port, () =>
            {
                using var play = new Play();
                var label = Play.Find<Assets.UTime.Example>("Network time").Time;
                WaitFor(play, () => label.text != "");
                // The expected time is formatted by string interpolation in the current culture,
                // so it must match how the label formats the same DateTime.
                Assert.StartsWith($"Network time (UTC+0) = {time}", label.text);
            });

            int closed;
            // This port is bound and at once released, so nothing in this test listens there and
            // the query fails.
            using (var spare = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) closed = ((IPEndPoint)spare.Client.LocalEndPoint).Port;
            WithSetting("TIME_SERVER", "127.0.0.1:" + closed, () =>
            {
                using var play = new Play();
                var label = Play.Find<Assets.UTime.Example>("Network time").Time;
                WaitFor(play, () => label.text != "");
                // A failed query still fills the label, but with text other than the network time
                // line.
                Assert.NotEqual("", label.text);
                Assert.DoesNotContain("Network time", label.text);
            });
        }
    }
}
