// Example host: does BepInEx's and the engine's part for the plugin, and no more. One command a line on standard input:
// scene NAME, wait SECONDS (frames at 30 per second), key KEY, click X Y, show. At the end of input the plugin is unloaded.
using System;
using System.Globalization;
using SlopperMode.Example;
using UnityEngine;
using UnityEngine.SceneManagement;

var host = new Host();
for (string line; (line = Console.ReadLine()) != null;)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    Console.WriteLine("> " + line.Trim());
    switch (words[0])
    {
        case "scene": SceneManager.LoadScene(words.Length > 1 ? words[1] : ""); break;
        case "wait": host.Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
        case "key": host.Key(Enum.Parse<KeyCode>(words[1], true)); break;
        case "click": host.Click(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)); break;
        case "show": host.Show(); break;
        default: Console.WriteLine("unknown command: " + words[0]); break;
    }
}
host.Unload();

namespace SlopperMode.Example
{
    public sealed class Host
    {
        public readonly GameObject Game = new GameObject();
        public readonly SlopperModePlugin Plugin;
        public Host() { Plugin = Game.AddComponent<SlopperModePlugin>(); }

        // One frame: time moves on, then Update and OnGUI; keys and a click given for it last this frame only.
        // As in the engine, a click gets an OnGUI call of its own before the one that draws the frame.
        public void Frame()
        {
            Time.unscaledTime += 1f / 30f;
            Game.SendMessage("Update");
            if (GUI.click != null) Game.SendMessage("OnGUI");
            GUI.click = null; GUI.drawn.Clear(); Game.SendMessage("OnGUI");
            Input.pressed.Clear();
        }
        public void Wait(float seconds) { for (int i = (int)Math.Round(seconds * 30f); i > 0; i--) Frame(); }
        public void Key(KeyCode key) { Input.pressed.Add(key); Frame(); }
        public void Click(float x, float y) { GUI.click = new Vector2(x, y); Frame(); }
        public void Unload() => UnityEngine.Object.Destroy(Game);

        public void Show()
        {
            if (GUI.drawn.Count == 0) Console.WriteLine("  (nothing drawn)");
            foreach (Drawn d in GUI.drawn)
                if (d.text != null) Console.WriteLine(FormattableString.Invariant($"  {d.kind} \"{d.text.Replace("\n", "\\n")}\" at {d.rect.x:0},{d.rect.y:0} size {d.rect.width:0}x{d.rect.height:0} alpha {d.alpha:0.00}"));
        }
    }
}
