/*
 * Tests of settings and context: hiding in menu scenes, beep timing and the beep clip, wobble when
 * reduced motion is off, and config file values reaching the plugin.
 */
using System.IO;
using System.Linq;
using SlopperMode.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace SlopperMode.Tests
{
    public class SettingsTests : HostTest
    {
        [Fact]
        public void MenuScenesShowAndSpawnNothingWhileHotkeysWork()
        {
            // A scene is loaded before the Host exists, so the plugin starts inside it.
            SceneManager.LoadScene("TitleScreen");
            var host = new Host(); host.Wait(5f); Assert.Empty(GUI.drawn);
            // Hotkeys still work in the menu; the first F10 press from the default logs the 5/20
            // preset.
            host.Key(KeyCode.F10); Assert.Contains("Slop aggression set to 5/20", Log.ToString());
            // An empty scene name, meaning no scene is loaded, also keeps the overlay hidden.
            SceneManager.LoadScene(""); host.Wait(1f); Assert.Empty(GUI.drawn);
            // Once hiding in menus is turned off, one frame is enough to count exactly one spawn.
            Set(host, "Visuals", "HideInMenus", false); host.Frame();
            Assert.Equal(1, Stat("SPAWNED"));
        }

        [Fact]
        public void BeepsAtMostOncePerTwoSecondsOnlyWhenEnabled()
        {
            var host = new Host(); host.Wait(5f); Assert.Empty(AudioSource.played);
            Set(host, "Audio", "BeepSounds", true); host.Wait(8f);
            // Eight seconds with beeps enabled allows 3 to 4 beeps, in line with at most one every
            // 2 s.
            Assert.InRange(AudioSource.played.Count, 3, 4);
            AudioClip clip = AudioSource.played[0];
            // 2205 samples at 22050 Hz make a beep 0.1 s long.
            Assert.Equal(("SlopSoftBeep", 2205, 22050), (clip.name, clip.samples, clip.frequency));
        }

        [Fact]
        public void EffectsWobbleOnlyWithReducedMotionOff()
        {
            // The last label drawn is taken as the oldest effect.
            Rect Oldest() => GUI.drawn.Last(d => d.kind == "Label").rect;
            var host = new Host(); host.Wait(3f); Rect still = Oldest();
            // Reduced motion is on by default, so the rect stays the same between frames.
            host.Frame(); Assert.Equal(still, Oldest());
            Set(host, "Accessibility", "ReducedMotion", false); host.Frame(); Rect moving = Oldest();
            host.Frame(); Assert.NotEqual(moving, Oldest());
            // With wobble on, the offset stays within 12 units across and 9 units down.
            Assert.InRange(Oldest().x - still.x, -12f, 12f); Assert.InRange(Oldest().y - still.y, -9f, 9f);
        }

        [Fact]
        public void ConfigFileValuesReachThePluginClamped()
        {
            string folder = Directory.CreateTempSubdirectory().FullName, home = Directory.GetCurrentDirectory();
            Directory.CreateDirectory(Path.Combine(folder, "BepInEx", "config"));
            // The lines that begin with # are skipped by the stub's parser. Aggression 99 is out
            // of range, and ToggleOverlay is rebound to F10.
            File.WriteAllText(Path.Combine(folder, "BepInEx", "config", "com.slopper.ror2.sloppermode.cfg"),
                "## Settings file\n[50-20 Chaos]\n# Acceptable value range: From 1 to 20\nAggression = 99\nMaxActiveEffects = 5\n\n" +
                "[Visuals]\nOpacity = 0.5\n\n[Audio]\nBeepSounds = true\n\n[Controls]\nToggleOverlay = F10\n");
            Host host;
            // The stub reads the config by a relative path when the plugin is built, so the Host
            // is created while the temp folder is the current directory.
            try { Directory.SetCurrentDirectory(folder); host = new Host(); }
            finally { Directory.SetCurrentDirectory(home); }
            host.Wait(10f);
            // Aggression 99 arrives clamped to 20, and the header shows the cap of 5.
            Assert.StartsWith("AI 20/20    ACTIVE 5 ", Header());
            Assert.Equal(.5f, Find("VENT: SLOP").alpha, 3); Assert.NotEmpty(AudioSource.played);
            // F10 now toggles the overlay, so the frame draws nothing, instead of stepping the
            // preset.
            host.Key(KeyCode.F10); Assert.Empty(GUI.drawn);
        }
    }
}
