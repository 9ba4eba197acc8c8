/*
 * Tests that run the plugin for many frames, or many simulated seconds, and check its spawning and
 * drawing. They cover the timing of the first spawn, spawn rate by aggression, dealing every
 * operator, the cap on active effects, storm timing, every overlay text, canvas scaling, and the
 * cleanup on unload. Time.unscaledTime and Screen are static, so a test that builds a second Host
 * or changes the screen size resets them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SlopperMode.Example;
using UnityEngine;
using Xunit;

namespace SlopperMode.Tests
{
    public class OverlayTests : HostTest
    {
        // Runs frames until the header counts 50 spawns, and gathers every text drawn on the way.
        private static HashSet<string> RunFiftySpawns(Host host)
        {
            var seen = new HashSet<string>();
            do { host.Frame(); seen.UnionWith(Texts()); } while (Stat("SPAWNED") < 50);
            // One more frame's texts are gathered after the count reaches 50.
            host.Frame(); seen.UnionWith(Texts()); return seen;
        }

        [Fact]
        public void LoadLogsOnlineAndSpawnsFirstAfterTwoSeconds()
        {
            var host = new Host();
            Assert.Contains("[Info: Slopper Mode] SLOPPER MODE: 50 operators online", Log.ToString());
            // Nothing has spawned at 1.9 s, and a spawn has happened by 2.1 s.
            host.Wait(1.9f); Assert.Equal(0, Stat("SPAWNED"));
            host.Wait(.2f); Assert.True(Stat("SPAWNED") >= 1);
        }

        [Fact]
        public void SpawnsFastAtAggressionTwentyAndSlowlyAtOne()
        {
            var fast = new Host(); fast.Wait(17f);
            Assert.True(Stat("SPAWNED") >= 25, "aggression 20 spawned " + Stat("SPAWNED"));
            // The host's clock is static and was left at 17 s, so it is rewound before the second
            // Host starts.
            Time.unscaledTime = 0f;
            var slow = new Host(); Set(slow, "50-20 Chaos", "Aggression", 1); slow.Wait(17f);
            // Aggression 1 gives only 4 to 6 spawns in 17 s, against at least 25 at the default of
            // 20.
            Assert.InRange(Stat("SPAWNED"), 4, 6);
            Assert.True(Stat("ACTIVE") < Stat("SPAWNED"), "the effect spawned at 2 s outlived its 13 s at most");
        }

        [Fact]
        public void DeckDealsEveryOperatorOncePerFiftySpawns()
        {
            var seen = RunFiftySpawns(new Host());
            // This reads the plugin's private static Operators array. Each element's public Title
            // and Message fields are then read through reflection.
            var operators = (System.Array)typeof(SlopperModePlugin).GetField("Operators", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            foreach (object op in operators)
            {
                string title = (string)op.GetType().GetField("Title").GetValue(op), message = (string)op.GetType().GetField("Message").GetValue(op);
                // A message may be drawn on its own or under its title, joined by a newline.
                Assert.True(seen.Contains(message) || seen.Contains(title + "\n" + message), title + " was not dealt");
            }
        }

        [Fact]
        public void MaxActiveEffectsCapsActive()
        {
            var host = new Host(); Set(host, "50-20 Chaos", "MaxActiveEffects", 5);
            int most = 0;
            // Over 300 frames the count must reach the cap of 5 and never go past it.
            for (int i = 0; i < 300; i++) { host.Frame(); most = System.Math.Max(most, Stat("ACTIVE")); }
            Assert.Equal(5, most);
        }

        [Fact]
        public void StormComesAtEighteenSecondsThenEveryNineteenAndNeverUnderTwelve()
        {
            // The first storm comes at 18 s, so it is absent at 17.9 s and present at 18.1 s,
            // bringing at least 6 spawns with it.
            var host = new Host(); host.Wait(17.9f);
            Assert.DoesNotContain("SLOP STORM!", Texts());
            int before = Stat("SPAWNED"); host.Wait(.2f);
            Assert.Contains("SLOP STORM!", Texts()); Assert.True(Stat("SPAWNED") >= before + 6);
            // The storm is gone by 21.1 s. It is still absent at 36.9 s and back at 37.1 s, which
            // matches 18 + 19 = 37.
            host.Wait(3f); Assert.DoesNotContain("SLOP STORM!", Texts());
            host.Wait(15.8f); Assert.DoesNotContain("SLOP STORM!", Texts());
            host.Wait(.2f); Assert.Contains("SLOP STORM!", Texts());

            Time.unscaledTime = 0f;
            // With aggression 11, just under twelve, no storm has come by 18.1 s.
            var calm = new Host(); Set(calm, "50-20 Chaos", "Aggression", 11); calm.Wait(18.1f);
            Assert.DoesNotContain("SLOP STORM!", Texts());
        }

        [Fact]
        public void OverlayDrawsAmbientUiAndEveryFlavorOnTheScaledCanvas()
        {
            var seen = RunFiftySpawns(new Host());
            foreach (string text in new[] { "F6 SETTINGS    F8 TOGGLE    F9 PANIC    F10 PRESET", "VENT: SLOP", "SLOPOMETER (NOT REAL)", "SLOP APP: SLOP.EXE", "error 50/20 | this notice is fake",
                "!! SLOP LEAK !!", "BOGOS BINTED", "REC [FAKE]  //  VENT POSSUM", "[ . . ]\n  /___\\", "FAKE UPDATE", "BOSS: SLOP KING", "*** SLOP RECEIPT ***",
                "TOTAL: TOO MUCH\nNO REFUNDS", "DERIVATIVE INCIDENT", "[FAKE CHAT] URGENT EMAIL", "DOOM RECTANGLE", "X", "NOPE" })
                Assert.Contains(text, seen);
            // At the default opacity the vent text draws at alpha 0.9.
            Assert.Equal(.9f, Find("VENT: SLOP").alpha, 3);
            // The screen is twice the default 1280x720, so the expected rect is exactly twice
            // (1110, 603, 148, 24). The finally block restores the static size for other tests.
            Screen.width = 2560; Screen.height = 1440;
            try { new Host().Frame(); Assert.Equal(new Rect(2220, 1206, 296, 48), Find("VENT: SLOP").rect); }
            finally { Screen.width = 1280; Screen.height = 720; }
        }

        [Fact]
        public void UnloadDestroysTextureAndClip()
        {
            var host = new Host(); Set(host, "Audio", "BeepSounds", true); host.Wait(3f);
            // This reads the plugin's private noise texture. The clip comes from the first beep
            // played, which the three seconds with beeps enabled make sure of.
            var noise = (Texture2D)typeof(SlopperModePlugin).GetField("_noise", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host.Plugin);
            AudioClip clip = AudioSource.played[0];
            Assert.True(noise != null && clip != null);
            host.Unload();
            // Both compare equal to null only because the stub's == treats destroyed objects as
            // null.
            Assert.True(noise == null && clip == null);
        }
    }
}
