using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SlopperMode.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is static, as in the engine, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SlopperMode.Tests
{
    // Each test starts a plugin in a stage scene at time 0, with the console captured.
    public abstract class HostTest
    {
        protected readonly StringWriter Log = new StringWriter();
        protected HostTest() { Console.SetOut(Log); Time.unscaledTime = 0f; SceneManager.LoadScene("stage1"); AudioSource.played.Clear(); }

        protected static List<string> Texts() => GUI.drawn.Where(d => d.text != null).Select(d => d.text).ToList();
        protected static Drawn Find(string text) => GUI.drawn.First(d => d.text == text);
        protected static string Header() => Texts().First(t => t.StartsWith("AI "));
        // A number from the header "AI n/20    ACTIVE n    SPAWNED n".
        protected static int Stat(string name)
        {
            string[] words = Header().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            return int.Parse(words[Array.IndexOf(words, name) + 1]);
        }
        protected static void Set<T>(Host host, string section, string key, T value) => host.Plugin.Config.Bind(section, key, value, "").Value = value;
        protected static void Click(Host host, Rect r) => host.Click(r.center.x, r.center.y);
    }
}
