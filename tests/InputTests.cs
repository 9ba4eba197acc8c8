/*
 * Tests that build a plugin Host and drive it with hotkeys, waits and clicks at screen points,
 * then check what the frame drew in GUI.drawn, the counts in the header and the log. They cover
 * the F8 toggle, the F9 panic key, the F10 preset cycle, the F6 settings panel and its controls,
 * and the buttons on popups.
 */
using System.Linq;
using SlopperMode.Example;
using UnityEngine;
using Xunit;

namespace SlopperMode.Tests
{
    public class InputTests : HostTest
    {
        [Fact]
        public void ToggleHidesEverythingAndShowingSpawnsAThirdOfASecondLater()
        {
            // Three seconds in, the first spawn, which is due at two seconds, has already been
            // counted, so this gives a baseline.
            var host = new Host(); host.Wait(3f); int spawned = Stat("SPAWNED");
            // While hidden, the frame draws nothing at all, not even the header.
            host.Key(KeyCode.F8); Assert.Empty(GUI.drawn);
            host.Wait(2f); Assert.Empty(GUI.drawn);
            // Showing the overlay again does not spawn at once, and nothing has spawned by 0.2 s
            // either; a spawn is counted by 0.4 s, which brackets the third of a second in the
            // test's name.
            host.Key(KeyCode.F8); Assert.Equal(spawned, Stat("SPAWNED"));
            host.Wait(.2f); Assert.Equal(spawned, Stat("SPAWNED"));
            host.Wait(.2f); Assert.True(Stat("SPAWNED") > spawned);
        }

        [Fact]
        public void PanicClearsEffectsAndSettingsUntilToggledBack()
        {
            // After three seconds at least one effect is active, so the panic has something to
            // clear.
            var host = new Host(); host.Wait(3f); host.Key(KeyCode.F6);
            Assert.True(Stat("ACTIVE") > 0); Assert.Contains("SLOP CONTROL CENTER", Texts());
            host.Key(KeyCode.F9); host.Wait(1f); Assert.Empty(GUI.drawn);
            // F8 brings the overlay back after the panic, and this shows that it still reports no
            // active effects and no open panel.
            host.Key(KeyCode.F8);
            Assert.Equal(0, Stat("ACTIVE")); Assert.DoesNotContain("SLOP CONTROL CENTER", Texts());
        }

        [Fact]
        public void PresetCyclesTwentyFiveTwelveTwentyAndLogs()
        {
            var host = new Host();
            // Starting from the default, each F10 press steps the preset to the next of 5, 12 and
            // 20. The header and the log must both show the new value.
            foreach (int level in new[] { 5, 12, 20 })
            {
                host.Key(KeyCode.F10);
                Assert.StartsWith("AI " + level + "/20 ", Header()); Assert.Contains("Slop aggression set to " + level + "/20", Log.ToString());
            }
            // Aggression 15 is not a preset, and F10 from there must land on 20.
            Set(host, "50-20 Chaos", "Aggression", 15); host.Key(KeyCode.F10);
            Assert.StartsWith("AI 20/20 ", Header());
        }

        [Fact]
        public void SettingsPanelSlidersTogglesAndClose()
        {
            var host = new Host(); host.Key(KeyCode.F6);
            Assert.Contains("SLOP CONTROL CENTER", Texts());
            // This click lands on the aggression slider and must set it to 10/20, which the header
            // follows as well.
            host.Click(630, 326);
            Assert.Contains("AGGRESSION: 10/20", Texts()); Assert.StartsWith("AI 10/20 ", Header());
            // After this click the vent text must still draw at alpha 0.9; the next click sets the
            // opacity slider to 20%, which the vent text's alpha then follows.
            host.Click(816, 402);
            Assert.Equal(.9f, Find("VENT: SLOP").alpha, 3);
            host.Click(417, 402);
            Assert.Contains("OVERLAY OPACITY: 20%", Texts()); Assert.Equal(.2f, Find("VENT: SLOP").alpha, 3);
            // The two clicks flip both toggles: reduced motion goes from on to off, and beeps go
            // from off to on.
            host.Click(550, 440); host.Click(550, 472);
            Assert.Equal("Toggle [ ]", Find(" Reduced motion (safer default)").kind);
            Assert.Equal("Toggle [x]", Find(" Gentle beep sounds (off by default)").kind);
            Click(host, Find("CLOSE").rect);
            Assert.DoesNotContain("SLOP CONTROL CENTER", Texts());
        }

        [Fact]
        public void PopupCloseAndNopeButtonsRemoveThatPopup()
        {
            var host = new Host();
            // In draw order, a popup's title comes 3 entries before its X button and 4 entries
            // before its NOPE button.
            foreach (var (button, back) in new[] { ("X", 3), ("NOPE", 4) })
            {
                while (!Texts().Contains(button)) host.Frame();
                int at = GUI.drawn.FindIndex(d => d.text == button);
                string title = GUI.drawn[at - back].text;
                Assert.StartsWith("SLOP APP: ", title);
                Click(host, GUI.drawn[at].rect);
                Assert.DoesNotContain(title, Texts());
            }
        }
    }
}
