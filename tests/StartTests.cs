/*
 * Starts the menu and game scenes through the Play harness and reads its text dump of the screen,
 * one element per line such as "button 1 disabled" or "text Gold: 200", to check what each scene
 * shows first.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each scene starts through the host as the engine would load it.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void MenuStartsOnTheFirstBlockOfLevels()
        {
            using var play = new Play();
            var screen = play.Screen();
            for (int i = 1; i <= 10; i++) Assert.Contains($"button {i} disabled", screen);
            Assert.DoesNotContain("button 11", screen);
            // Carriage returns are removed first, so a newline right after "Forw" proves that
            // button has no " disabled" suffix.
            Assert.Contains("button Forw\n", screen.Replace("\r", ""));
            Assert.Contains("button Prew disabled", screen);
            // The menu shows ten level buttons but holds all 30 in its list.
            Assert.Equal(30, Object.FindObjectOfType<MenuController>().lvl_buttons.Count);
        }

        [Fact]
        public void GameStartsOnTheChosenMissionWithCreaturesAround()
        {
            using var play = new Play();
            play.Do("click Play", "click 1", "wait 1");
            Assert.Equal("text Mission text: Hunt 3 rats", play.Line("text Mission text"));
            Assert.Equal("text Gold: 200", play.Line("text Gold"));
            Assert.Equal("text Level: 1", play.Line("text Level"));
            foreach (var gauge in new[] { "Health", "Hunger", "Energy" })
                Assert.StartsWith($"image {gauge}: gauge, fill 1.00", play.Line($"image {gauge}:"));
            play.Do("wait 2");
            var blips = play.Lines().Where(l => l.StartsWith("image Friend") || l.StartsWith("image Enemy") || l.StartsWith("image Neutral"));
            // After two more seconds, at least one creature blip must have a final coordinate
            // other than 0.000.
            Assert.Contains(blips, l => !l.Contains(", 0.000)"));
        }
    }
}
