/*
 * Draws a client-side overlay of short-lived joke panels over the game with Unity's immediate-mode
 * GUI, configured through BepInEx settings. Update reads the hotkeys, drops panels whose lifetime
 * has passed and schedules new ones, using a steady cadence plus periodic bursts whose rates come
 * from the aggression setting. OnGUI paints a fixed header and footer, every live panel and an
 * optional settings panel, in a 1280x720 virtual canvas scaled to the real screen. Both callbacks
 * share the _things list: Update adds and expires entries, and OnGUI removes popups the player
 * clicks closed. Timing uses unscaled time, so pausing or slowing the game does not stall or speed
 * up the overlay.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SlopperMode
{
    /// <summary>
    /// BepInEx uses these three constants to identify and version the plugin when it loads.
    /// </summary>
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public sealed class SlopperModePlugin : BaseUnityPlugin
    {
        public const string PluginGuid = "com.slopper.ror2.sloppermode";
        public const string PluginName = "Slopper Mode";
        public const string PluginVersion = "1.0.0";

        /// <summary>
        /// Flavor picks both the panel size in SpawnThing and the drawing branch in DrawThing.
        /// </summary>
        private enum Flavor { Popup, Warning, Sticker, Camera, Meter, BossBar, Receipt, Banner, Chat, Crosshair }
        /// <summary>
        /// An immutable catalogue entry that pairs a headline and body text with the style used to
        /// draw them.
        /// </summary>
        private sealed class Operator
        {
            public readonly string Title, Message;
            public readonly Flavor Flavor;
            public Operator(string title, string message, Flavor flavor) { Title = title; Message = message; Flavor = flavor; }
        }
        /// <summary>
        /// One live panel. Bounds is in the 1280x720 virtual canvas, Born is an unscaled-time
        /// timestamp, Lifetime is 5–13 seconds, and Seed offsets the phase of the wobble and the
        /// animated bars so panels of one flavor do not move in step.
        /// </summary>
        private sealed class ActiveThing
        {
            /// <summary>
            /// The catalogue entry whose text and flavor this panel shows.
            /// </summary>
            public Operator Operator;
            /// <summary>
            /// One-based position of the operator in Operators.
            /// </summary>
            public int Number;
            public Rect Bounds;
            public float Born, Lifetime, Seed;
            public Color Accent;
        }

        /// <summary>
        /// The catalogue holds 50 entries. Its order matters because each entry's accent colour is
        /// Palette[index % 6].
        /// </summary>
        private static readonly Operator[] Operators = {
            new Operator("SLOP LEAK", "THE FLOOR IS 80% GRAVY", Flavor.Warning),
            new Operator("VENT POSSUM", "SOMETHING IS BREATHING IN CAM 4", Flavor.Camera),
            new Operator("FRAUDULENT LOOT", "LEGENDARY: WET SOCK x3", Flavor.Receipt),
            new Operator("SLOP.EXE", "AN UNHELPFUL WINDOW HAS APPEARED", Flavor.Popup),
            new Operator("BOGOS BINTED", "YOUR VISOR HAS BEEN BINTED", Flavor.Sticker),
            new Operator("SILLY TAX", "YOU OWE 4,000 SLOP COINS", Flavor.Popup),
            new Operator("CAMERA PANIC", "CAM 06 IS LOOKING BACK", Flavor.Camera),
            new Operator("THE BIG OOPS", "UNAUTHORIZED GOO DETECTED", Flavor.Warning),
            new Operator("FAKE UPDATE", "INSTALLING MORE SLOP... 99%", Flavor.Meter),
            new Operator("DOOM RECTANGLE", "YOU HAVE BEEN SELECTED", Flavor.Crosshair),
            new Operator("SLOP KING", "THE EMPEROR OF MAYONNAISE", Flavor.BossBar),
            new Operator("URGENT EMAIL", "RE: RE: RE: PLEASE SEE SLOP", Flavor.Chat),
            new Operator("INSPECTOR GOO", "YOUR SOCKS FAILED INSPECTION", Flavor.Popup),
            new Operator("DERIVATIVE INCIDENT", "d/dx (SANITY) = -INFINITY", Flavor.Banner),
            new Operator("FALSE ALARM", "THIS IS A REAL FAKE EMERGENCY", Flavor.Warning),
            new Operator("MICROWAVE READY", "THE INVISIBLE SOUP IS HOT", Flavor.Sticker),
            new Operator("NO SIGNAL", "THE WALLS ARE USING WIFI", Flavor.Camera),
            new Operator("SLOP RECEIPT", "1x GRAVY / 9x REGRET / NO REFUNDS", Flavor.Receipt),
            new Operator("OH NO", "A DISGRUNTLED RECTANGLE APPROACHES", Flavor.Crosshair),
            new Operator("DEBUFF APPLIED", "EMOTIONAL DAMAGE +999", Flavor.Banner),
            new Operator("SLOPPIFICATION", "YOU ARE NOW 72% SLOPPY", Flavor.Meter),
            new Operator("FAKE DM", "UNKNOWN: u got games on ur pip-boy?", Flavor.Chat),
            new Operator("CHAOS AUDIT", "YOU DID NOT FILE FORM 50/20", Flavor.Popup),
            new Operator("THE GLOOP", "IT HAS 14 HEALTH BARS (NOT REALLY)", Flavor.BossBar),
            new Operator("BANANA ALERT", "FRUIT HAS BREACHED CONTAINMENT", Flavor.Warning),
            new Operator("BOSS MUSIC", "IMAGINE A VERY LOUD TUBA", Flavor.Sticker),
            new Operator("LEFT DOOR", "DOOR STATUS: THERE IS NO DOOR", Flavor.Camera),
            new Operator("RIGHT DOOR", "DOOR STATUS: ALSO NO DOOR", Flavor.Camera),
            new Operator("CRITICAL LOW HP", "HP: PROBABLY ENOUGH??", Flavor.Meter),
            new Operator("SHOPPING CART", "17x QUESTIONABLE MUSHROOM", Flavor.Receipt),
            new Operator("MATRIX ATTACK", "det(SLOP) = ABSOLUTELY NOT", Flavor.Banner),
            new Operator("IT'S BEHIND YOU", "(IT IS NOT ACTUALLY BEHIND YOU)", Flavor.Warning),
            new Operator("POPUP REMINDER", "DRINK WATER. ALSO SLOP.", Flavor.Popup),
            new Operator("LOUD THOUGHTS", "AAAAAAA (VISUAL EDITION)", Flavor.Sticker),
            new Operator("CAM 20", "EVERY PIXEL IS A SUSPECT", Flavor.Camera),
            new Operator("PRESTIGE SLOP", "SLOP LEVEL UP! NOTHING CHANGED", Flavor.Banner),
            new Operator("IMPORTANT PING", "@EVERYONE THE FLOOR IS WET", Flavor.Chat),
            new Operator("FORBIDDEN GAUGE", "PANIC METER: YES", Flavor.Meter),
            new Operator("MYSTERY BOSS", "THE SENTIENT BREADSTICK", Flavor.BossBar),
            new Operator("CURSED COUPON", "50% OFF HALF OF ONE SLOP", Flavor.Receipt),
            new Operator("ACCURATE AIM", "THE CURSOR IS NOT THE CROSSHAIR", Flavor.Crosshair),
            new Operator("SLOP LICENSE", "EXPIRED 900 YEARS AGO", Flavor.Popup),
            new Operator("THE GOO KNOWS", "DO NOT MAKE EYE CONTACT WITH JELLY", Flavor.Warning),
            new Operator("SEND HELP", "SLOP SUPPORT HAS LEFT THE CHAT", Flavor.Chat),
            new Operator("CAM 50", "THE CAMERAS ARE ALSO CONFUSED", Flavor.Camera),
            new Operator("FLOATING TEXT", "THIS WINDOW PAYS RENT HERE", Flavor.Sticker),
            new Operator("FAKE ACHIEVEMENT", "UNLOCKED: TOO MUCH INFORMATION", Flavor.Banner),
            new Operator("BUDGET OVERFLOW", "SLOP BALANCE: -$999,999", Flavor.Receipt),
            new Operator("SLOP OVERLORD", "ULTIMATE CUSTOM SLOP 50/20", Flavor.BossBar),
            new Operator("NO THOUGHTS", "HEAD EMPTY, SCREEN FULL", Flavor.Warning)
        };
        /// <summary>
        /// Six accent colours. For example, operator index 13 gets Palette[13 % 6] = Palette[1],
        /// the green. The ambient HUD and settings panel also use fixed slots from this array.
        /// </summary>
        private static readonly Color[] Palette = {
            new Color(1f, .24f, .37f), new Color(.25f, 1f, .65f), new Color(1f, .8f, .2f),
            new Color(.32f, .72f, 1f), new Color(1f, .40f, .94f), new Color(1f, .56f, .27f)
        };

        /// <summary>
        /// Live panels in spawn order, with the oldest at index 0. SpawnThing evicts from the front
        /// when the cap is reached.
        /// </summary>
        private readonly List<ActiveThing> _things = new List<ActiveThing>();
        private readonly System.Random _random = new System.Random();
        /// <summary>
        /// A permutation of operator indices. _deckPosition is the next card to deal, and
        /// ShuffleDeck resets it to 0.
        /// </summary>
        private readonly int[] _deck = new int[Operators.Length];
        private int _deckPosition;
        private int _spawnCount;
        private bool _visible = true;
        /// <summary>
        /// _lastBeep starts far in the past so the first beep is not blocked by the 2.2-second gap
        /// in TryBeep. _stormUntil is the moment the "SLOP STORM!" label disappears.
        /// </summary>
        private float _nextSpawn, _nextSlopStorm, _stormUntil, _startedAt, _lastBeep = -100f;
        private bool _settingsVisible;
        /// <summary>
        /// Built lazily in EnsureGuiStyles, because GUI.skin can only be read inside OnGUI.
        /// </summary>
        private GUIStyle _label, _button;
        private Texture2D _noise;
        private AudioSource _speaker;
        private AudioClip _beep;

        private ConfigEntry<int> _aggression; private ConfigEntry<int> _maxWindows;
        private ConfigEntry<float> _opacity; private ConfigEntry<bool> _hideInMenus, _reducedMotion, _soundEnabled;
        private ConfigEntry<KeyCode> _toggleKey, _panicKey, _presetKey, _settingsKey;

        /// <summary>
        /// Binds every setting before anything reads it. Update and OnGUI dereference these entries
        /// without null checks. The acceptable ranges limit aggression to 1–20, max effects to 5–60
        /// and opacity to 0.2–1.
        /// </summary>
        private void Awake()
        {
            _aggression = Config.Bind("50-20 Chaos", "Aggression", 20, new ConfigDescription("1 = slight nonsense, 20 = ULTIMATE SLOP", new AcceptableValueRange<int>(1,20)));
            _maxWindows = Config.Bind("50-20 Chaos", "MaxActiveEffects", 38, new ConfigDescription("Maximum simultaneous visual effects", new AcceptableValueRange<int>(5,60)));
            _opacity = Config.Bind("Visuals", "Opacity", .90f, new ConfigDescription("Overlay strength, from 0.2 to 1", new AcceptableValueRange<float>(.2f,1f)));
            _hideInMenus = Config.Bind("Visuals", "HideInMenus", true, "Do not show chaos in the main menu and lobby");
            _reducedMotion = Config.Bind("Accessibility", "ReducedMotion", true, "Default ON: disables fast pulsing and limits movement; there are no full-screen strobes");
            _soundEnabled = Config.Bind("Audio", "BeepSounds", false, "Default OFF: enable soft, rate-limited synth beeps");
            _toggleKey = Config.Bind("Controls", "ToggleOverlay", KeyCode.F8, "Show/hide all slop");
            _panicKey = Config.Bind("Controls", "PanicStop", KeyCode.F9, "Clear all effects and stop slop until re-enabled");
            _presetKey = Config.Bind("Controls", "CyclePreset", KeyCode.F10, "Cycle 5/20, 12/20, 20/20");
            _settingsKey = Config.Bind("Controls", "SettingsPanel", KeyCode.F6, "Show/hide settings panel");

            // Starts from the identity order 0..49 so the shuffle yields a permutation of all
            // operators.
            for (int i=0;i<_deck.Length;i++) _deck[i]=i;
            ShuffleDeck();
            // The first panel appears 2 seconds after load and the first storm check comes at 18
            // seconds.
            _startedAt = Time.unscaledTime; _nextSpawn = _startedAt + 2f; _nextSlopStorm = _startedAt + 18f;
            MakeNoiseTexture();
            Logger.LogInfo("SLOPPER MODE: 50 operators online, multiplayer-safe client visuals loaded.");
        }

        /// <summary>
        /// The texture and the audio clip are created at runtime, so they are destroyed here
        /// explicitly.
        /// </summary>
        private void OnDestroy()
        {
            if (_noise != null) Destroy(_noise);
            if (_beep != null) Destroy(_beep);
        }

        /// <summary>
        /// Hotkeys are read before the visibility and scene check, so they still work while the
        /// overlay is hidden or a menu is showing.
        /// </summary>
        private void Update()
        {
            // When the overlay is shown again, the next spawn is pushed 0.3 seconds ahead instead
            // of firing on a stale past timestamp.
            if (Input.GetKeyDown(_toggleKey.Value)) { _visible = !_visible; if (_visible) _nextSpawn = Time.unscaledTime + .3f; }
            // Panic empties the panels and hides both the overlay and the settings panel. Only the
            // toggle key brings the overlay back.
            if (Input.GetKeyDown(_panicKey.Value)) { _things.Clear(); _visible = false; _settingsVisible = false; }
            // The preset cycles 20 or more to 5, anything below 12 to 12, and 12–19 to 20. For
            // example, 5 becomes 12, then 20, then 5, and 15 jumps straight to 20.
            if (Input.GetKeyDown(_presetKey.Value)) { _aggression.Value = _aggression.Value >= 20 ? 5 : _aggression.Value < 12 ? 12 : 20; Logger.LogInfo("Slop aggression set to " + _aggression.Value + "/20"); }
            if (Input.GetKeyDown(_settingsKey.Value)) _settingsVisible = !_settingsVisible;
            // While the overlay is hidden or blocked, nothing expires or spawns, but Born keeps
            // its old timestamp. Panels whose time ran out during the pause are removed on the
            // first frame back.
            if (!_visible || !IsAllowedScene()) return;

            float now = Time.unscaledTime;
            // Walks backwards so RemoveAt does not shift entries that have not been checked yet.
            for (int i=_things.Count-1;i>=0;i--) if (now>=_things[i].Born+_things[i].Lifetime) _things.RemoveAt(i);
            // A storm only bursts at aggression 12 or above, with 3 spawns, or 6 at 18 or above,
            // and it lights the storm label for 3 seconds. The next storm check is rescheduled
            // either way: 19 seconds ahead at 18 or above, otherwise 27.
            if (now >= _nextSlopStorm) { if (_aggression.Value>=12) { int burst = _aggression.Value>=18?6:3; for(int i=0;i<burst;i++) SpawnThing(); _stormUntil=now+3f; } _nextSlopStorm=now+(_aggression.Value>=18?19f:27f); }
            // Heat maps aggression 1..20 onto 0..1, and the delay runs from 3.6 s down to 0.47 s,
            // then is jittered by 0.75–1.25x. At 20 the next spawn comes in 0.35–0.59 s, and at 1
            // in 2.7–4.5 s. From 16 up, each tick has a 25% chance of a second spawn.
            if (now >= _nextSpawn) { SpawnThing(); if (_aggression.Value>=16 && _random.NextDouble()<.25) SpawnThing(); float heat=(_aggression.Value-1f)/19f; float delay=Mathf.Lerp(3.6f,.47f,heat); _nextSpawn=now+delay*(.75f+(float)_random.NextDouble()*.5f); }
        }

        /// <summary>
        /// Returns true when the hide-in-menus option is off. Otherwise it checks the lowercased
        /// active scene name for menu-like substrings, and an empty name is treated as a menu.
        /// </summary>
        private bool IsAllowedScene()
        {
            if (!_hideInMenus.Value) return true;
            string s = SceneManager.GetActiveScene().name.ToLowerInvariant();
            if (s.Length == 0) return false;
            return !s.Contains("title") && !s.Contains("lobby") && !s.Contains("intro") && !s.Contains("splash") && !s.Contains("mainmenu") && !s.Contains("characterselect");
        }

        /// <summary>
        /// Fisher–Yates shuffle: each slot i swaps with a random slot in 0..i, which gives every
        /// ordering equal odds. The position then resets so dealing starts at the first card.
        /// </summary>
        private void ShuffleDeck()
        {
            for (int i=_deck.Length-1;i>0;i--) { int j=_random.Next(i+1); int value=_deck[i]; _deck[i]=_deck[j]; _deck[j]=value; }
            _deckPosition = 0;
        }

        /// <summary>
        /// Keeps at most MaxActiveEffects panels by dropping the oldest before adding one.
        /// Reshuffling only after all 50 cards are dealt shows each operator once per pass, though
        /// the last card of one pass can match the first of the next.
        /// </summary>
        private void SpawnThing()
        {
            if (_things.Count>=_maxWindows.Value) _things.RemoveAt(0);
            if (_deckPosition>=_deck.Length) ShuffleDeck();
            int number=_deck[_deckPosition++]; Operator op=Operators[number];
            float w=310f,h=128f;
            // Every Flavor value has a case, so the 310x128 default is always replaced.
            switch(op.Flavor){ case Flavor.Warning:w=490;h=138;break;case Flavor.Sticker:w=310;h=108;break;case Flavor.Camera:w=270;h=186;break;case Flavor.Meter:w=295;h=114;break;case Flavor.BossBar:w=635;h=84;break;case Flavor.Receipt:w=290;h=193;break;case Flavor.Banner:w=530;h=98;break;case Flavor.Chat:w=320;h=117;break;case Flavor.Crosshair:w=206;h=155;break;case Flavor.Popup:w=325;h=175;break; }
            // Keeps the panel inside the canvas. x runs from 14 to 1266 minus the width, and y
            // from 65, just under the 44-pixel header, to 695 minus the height. For example, a
            // 635-wide BossBar gets x in [14, 631).
            float x=14f+(float)_random.NextDouble()*(1280f-w-28f); float y=65f+(float)_random.NextDouble()*(720f-h-90f);
            // Number is stored one-based. The accent comes from the zero-based index, so the same
            // operator always gets the same colour.
            _things.Add(new ActiveThing{Number=number+1,Operator=op,Bounds=new Rect(x,y,w,h),Born=Time.unscaledTime,Lifetime=Mathf.Lerp(5f,13f,(float)_random.NextDouble()),Seed=(float)_random.NextDouble()*100f,Accent=Palette[number%Palette.Length]});
            // Counts every spawn, including evictions and storm bursts. The header shows this as
            // SPAWNED.
            _spawnCount++; TryBeep();
        }

        /// <summary>
        /// Does nothing unless sound is enabled and at least 2.2 seconds have passed since the last
        /// beep. The speaker and the clip are created on first use and then reused.
        /// </summary>
        private void TryBeep()
        {
            if (!_soundEnabled.Value || Time.unscaledTime-_lastBeep<2.2f) return;
            // The speaker is non-spatial (spatialBlend 0), so the beep sounds the same wherever
            // the camera is.
            if (_speaker==null) { _speaker=gameObject.AddComponent<AudioSource>(); _speaker.playOnAwake=false; _speaker.spatialBlend=0f; _speaker.volume=.22f; }
            if (_beep==null)
            {
                // A 0.1-second clip at 22050 Hz is 2205 mono samples.
                int rate=22050, length=(int)(rate*.10f); float[] samples=new float[length];
                // A 340 Hz sine at amplitude 0.13 is shaped by a half-sine envelope that rises
                // from 0 and falls back to 0, so the beep has no click at either end.
                for(int i=0;i<length;i++){ float env=Mathf.Sin(Mathf.PI*i/length); samples[i]=Mathf.Sin(2 * Mathf.PI * 340 * i/rate)*env*.13f; }
                _beep=AudioClip.Create("SlopSoftBeep",length,1,rate,false); _beep.SetData(samples,0);
            }
            _speaker.PlayOneShot(_beep); _lastBeep=Time.unscaledTime;
        }

        /// <summary>
        /// Builds a 64x64 grey static texture once for the camera panels. Point filtering keeps the
        /// pixels blocky, and repeat wrapping tiles it when stretched.
        /// </summary>
        private void MakeNoiseTexture()
        {
            _noise=new Texture2D(64,64,TextureFormat.RGBA32,false); _noise.filterMode=FilterMode.Point; _noise.wrapMode=TextureWrapMode.Repeat;
            Color32[] pixels=new Color32[64*64];
            // Next's upper bound is exclusive, so grey levels fall in 28–223 and avoid pure black
            // and white.
            for(int i=0;i<pixels.Length;i++){ byte v=(byte)_random.Next(28,224); pixels[i]=new Color32(v,v,v,255); }
            // Uploads without mipmaps and leaves the texture readable.
            _noise.SetPixels32(pixels); _noise.Apply(false,false);
        }

        /// <summary>
        /// Both styles are cloned from the current skin, so changing _label never alters the game's
        /// own label style.
        /// </summary>
        private void EnsureGuiStyles()
        {
            if (_label!=null) return;
            _label=new GUIStyle(GUI.skin.label){fontStyle=FontStyle.Bold,wordWrap=true,clipping=TextClipping.Clip};
            _button=new GUIStyle(GUI.skin.button){fontSize=13,fontStyle=FontStyle.Bold};
        }

        /// <summary>
        /// Draws nothing when Update would not run the overlay either. Clicking a popup's close
        /// button removes it immediately, without waiting for its lifetime to end.
        /// </summary>
        private void OnGUI()
        {
            if (!_visible || !IsAllowedScene()) return;
            EnsureGuiStyles();
            // A depth of -800 draws this GUI above any GUI with a greater depth value.
            Matrix4x4 oldMatrix=GUI.matrix; int oldDepth=GUI.depth; GUI.depth=-800;
            // All coordinates below are in a 1280x720 canvas, and this matrix stretches it to the
            // real screen on both axes, so screens that are not 16:9 distort the panels.
            GUI.matrix=Matrix4x4.Scale(new Vector3(Screen.width/1280f,Screen.height/720f,1f));
            try
            {
                DrawAmbientUi();
                // Walks backwards so a clicked panel can be removed inside the loop.
                for(int i=_things.Count-1;i>=0;i--) if (DrawThing(_things[i])) _things.RemoveAt(i);
                if (_settingsVisible) DrawSettings();
            }
            finally { GUI.matrix=oldMatrix; GUI.depth=oldDepth; GUI.color=Color.white; }
        }

        /// <summary>
        /// Draws a solid rectangle by tinting the built-in white texture. The final alpha is colour
        /// alpha times opacity times the call's alpha, clamped to 0..1. For example, 0.92 × 0.9 ×
        /// 0.5 = 0.414.
        /// </summary>
        private void Quad(Rect rect, Color color, float alpha=1f)
        {
            Color old=GUI.color; GUI.color=new Color(color.r,color.g,color.b,Mathf.Clamp01(color.a*_opacity.Value*alpha));
            GUI.DrawTexture(rect,Texture2D.whiteTexture); GUI.color=old;
        }
        /// <summary>
        /// The four strips sit inside the rectangle's edges, so a thicker outline eats into the
        /// content area rather than growing outward.
        /// </summary>
        private void Outline(Rect r,Color c,float alpha=1f,float size=2f){Quad(new Rect(r.x,r.y,r.width,size),c,alpha);Quad(new Rect(r.x,r.yMax-size,r.width,size),c,alpha);Quad(new Rect(r.x,r.y,size,r.height),c,alpha);Quad(new Rect(r.xMax-size,r.y,size,r.height),c,alpha);}
        /// <summary>
        /// Every call overwrites size, alignment and colour on the shared _label, so no text
        /// setting carries over between calls. Alpha is scaled the same way as in Quad.
        /// </summary>
        private void Text(Rect rect,string value,int fontSize,Color color,TextAnchor alignment=TextAnchor.MiddleLeft,float alpha=1f)
        { _label.fontSize=fontSize;_label.alignment=alignment;_label.normal.textColor=new Color(color.r,color.g,color.b,Mathf.Clamp01(color.a*_opacity.Value*alpha));GUI.Label(rect,value,_label); }

        /// <summary>
        /// Paints the fixed HUD: the header bar with live counts, the key hint strip, the vent box
        /// and an animated gauge.
        /// </summary>
        private void DrawAmbientUi()
        {
            float t=Time.unscaledTime; Quad(new Rect(0,0,1280,44),new Color(.04f,.04f,.08f,.92f));Quad(new Rect(0,42,1280,3),new Color(1f,.2f,.4f));
            Text(new Rect(12,4,720,36),"SLOPPER // CUSTOM CHAOS 50/20   [ OPERATORS 50 ]",22,new Color(1f,.88f,.25f));
            if (Time.unscaledTime<_stormUntil) Text(new Rect(700,4,150,36),"SLOP STORM!",17,Palette[0]);
            Text(new Rect(835,4,435,36),"AI "+_aggression.Value+"/20    ACTIVE "+_things.Count+"    SPAWNED "+_spawnCount,16,Color.white,TextAnchor.MiddleRight);
            Quad(new Rect(12,677,515,32),new Color(.03f,.03f,.07f,.88f));Text(new Rect(20,680,505,26),"F6 SETTINGS    F8 TOGGLE    F9 PANIC    F10 PRESET",14,new Color(.45f,1,.66f));
            Quad(new Rect(1100,599,168,104),new Color(.02f,.05f,.08f,.76f));Outline(new Rect(1100,599,168,104),Palette[1],.72f);
            Text(new Rect(1110,603,148,24),"VENT: SLOP",15,Palette[1]);Text(new Rect(1110,632,148,26),"[ o     o ]",21,Color.white,TextAnchor.MiddleCenter);
            Text(new Rect(1110,664,148,25),"DO NOT FEED IT",12,Palette[2]);
            // Heat swings between 0.10 and 0.60, so the fill ranges from 27 to 162 of the bar's
            // 270 pixels. Reduced motion slows the swing from 1.2 to 0.4 rad/s.
            float heat=.35f+.25f*Mathf.Sin(t*(_reducedMotion.Value?.4f:1.2f));
            Quad(new Rect(808,679,270,15),new Color(.08f,.08f,.08f,.9f));Quad(new Rect(808,679,270*heat,15),Palette[0],.88f);
            Text(new Rect(815,655,260,22),"SLOPOMETER (NOT REAL)",12,Color.white);
        }

        /// <summary>
        /// Returns true only when the player clicks a close button. Otherwise it just paints the
        /// panel with the fade applied.
        /// </summary>
        private bool DrawThing(ActiveThing thing)
        {
            // The panel fades in over its first 0.25 s and out over its last 0.9 s, using the
            // smaller factor. For example, with Lifetime 10 at age 9.55, fadeOut is 0.5.
            float age=Time.unscaledTime-thing.Born; float fadeIn=Mathf.Clamp01(age/.25f), fadeOut=Mathf.Clamp01((thing.Lifetime-age)/.9f), fade=Mathf.Min(fadeIn,fadeOut);
            if (fade<=0f) return false;
            Operator op=thing.Operator; Rect r=thing.Bounds; Color accent=thing.Accent;
            // The wobble is up to ±12 px in x and ±9 px in y. It moves only this copy of the
            // rectangle, so Bounds stays put.
            if (!_reducedMotion.Value)
            {
                r.x+=Mathf.Sin(Time.unscaledTime*2f+thing.Seed)*12f;
                r.y+=Mathf.Cos(Time.unscaledTime*1.5f+thing.Seed)*9f;
            }
            switch(op.Flavor)
            {
                case Flavor.Popup:
                    Panel(r,accent,fade);Text(new Rect(r.x+12,r.y+9,r.width-60,29),"SLOP APP: "+op.Title,16,accent,alpha:fade);
                    Text(new Rect(r.x+15,r.y+57,r.width-30,48),op.Message,17,Color.white,TextAnchor.MiddleCenter,fade);Text(new Rect(r.x+15,r.y+122,r.width-30,19),"error 50/20 | this notice is fake",12,Palette[2],alpha:fade);
                    // Popups are the only flavor with buttons, and either one closes the panel
                    // early.
                    if(GUI.Button(new Rect(r.xMax-39,r.y+9,28,26),"X",_button))return true;
                    if(GUI.Button(new Rect(r.x+116,r.yMax-32,94,26),"NOPE",_button))return true;
                    break;
                case Flavor.Warning:
                    Panel(r,accent,fade);Quad(new Rect(r.x,r.y,12,r.height),accent,fade);
                    Text(new Rect(r.x+22,r.y+7,r.width-35,52),"!! "+op.Title+" !!",27,accent,TextAnchor.MiddleCenter,fade);Text(new Rect(r.x+16,r.y+61,r.width-32,56),op.Message,20,Color.white,TextAnchor.MiddleCenter,fade);
                    break;
                case Flavor.Sticker:
                    Quad(r,new Color(accent.r,accent.g,accent.b,.86f),fade);Outline(r,Color.white,fade,4f);Text(new Rect(r.x+10,r.y+8,r.width-20,40),op.Title,25,new Color(.08f,.08f,.08f),TextAnchor.MiddleCenter,fade);Text(new Rect(r.x+10,r.y+51,r.width-20,48),op.Message,15,Color.black,TextAnchor.MiddleCenter,fade);
                    break;
                case Flavor.Camera:
                    Panel(r,accent,fade);Text(new Rect(r.x+9,r.y+6,r.width-18,24),"REC [FAKE]  //  "+op.Title,14,accent,alpha:fade);
                    // The static is drawn at 25% alpha, scaled by the fade and opacity, and the
                    // previous GUI colour is restored afterwards.
                    if(_noise!=null){Color old=GUI.color;GUI.color=new Color(1,1,1,.25f*fade*_opacity.Value);GUI.DrawTexture(new Rect(r.x+9,r.y+39,r.width-18,88),_noise);GUI.color=old;}
                    Text(new Rect(r.x+10,r.y+52,r.width-20,63),"[ . . ]\n  /___\\",20,Color.white,TextAnchor.MiddleCenter,fade);Text(new Rect(r.x+10,r.y+132,r.width-20,47),op.Message,12,accent,TextAnchor.MiddleCenter,fade);
                    break;
                case Flavor.Meter:
                    Panel(r,accent,fade);Text(new Rect(r.x+10,r.y+9,r.width-20,28),op.Title,17,accent,alpha:fade);
                    // The fill swings between 0.35 and 0.95 of the track.
                    float value=.35f+.6f*Mathf.Abs(Mathf.Sin(Time.unscaledTime*.33f+thing.Seed));Quad(new Rect(r.x+16,r.y+48,r.width-32,22),new Color(.15f,.15f,.15f),fade);Quad(new Rect(r.x+16,r.y+48,(r.width-32)*value,22),accent,fade);
                    Text(new Rect(r.x+11,r.y+77,r.width-22,30),op.Message,13,Color.white,TextAnchor.MiddleCenter,fade);
                    break;
                case Flavor.BossBar:
                    // The boss bar fill drifts slowly (0.12 rad/s) between 0.15 and 0.95 of its
                    // track.
                    Panel(r,accent,fade);Text(new Rect(r.x+10,r.y+3,r.width-20,35),"BOSS: "+op.Title,19,accent,TextAnchor.MiddleCenter,fade);Quad(new Rect(r.x+18,r.y+42,r.width-36,18),new Color(.12f,.06f,.06f),fade);float boss=.55f+.4f*Mathf.Sin(Time.unscaledTime*.12f+thing.Seed);Quad(new Rect(r.x+18,r.y+42,(r.width-36)*boss,18),accent,fade);Text(new Rect(r.x+18,r.y+64,r.width-36,17),op.Message,11,Color.white,TextAnchor.MiddleCenter,fade);
                    break;
                case Flavor.Receipt:
                    Quad(r,new Color(.92f,.90f,.77f),fade);Outline(r,new Color(.19f,.15f,.12f),fade,3f);Text(new Rect(r.x+10,r.y+10,r.width-20,28),"*** SLOP RECEIPT ***",18,Color.black,TextAnchor.MiddleCenter,fade);Text(new Rect(r.x+13,r.y+50,r.width-26,58),op.Title+"\n"+op.Message,16,Color.black,TextAnchor.MiddleCenter,fade);Text(new Rect(r.x+13,r.y+130,r.width-26,40),"TOTAL: TOO MUCH\nNO REFUNDS",14,Color.black,TextAnchor.MiddleCenter,fade);
                    break;
                case Flavor.Banner:
                    Quad(r,new Color(.1f,.06f,.14f,.94f),fade);Outline(r,accent,fade,4f);Text(new Rect(r.x+12,r.y+4,r.width-24,43),op.Title,29,accent,TextAnchor.MiddleCenter,fade);Text(new Rect(r.x+16,r.y+51,r.width-32,37),op.Message,17,Color.white,TextAnchor.MiddleCenter,fade);
                    break;
                case Flavor.Chat:
                    Panel(r,accent,fade);Text(new Rect(r.x+12,r.y+8,r.width-24,26),"[FAKE CHAT] "+op.Title,14,accent,alpha:fade);Text(new Rect(r.x+16,r.y+42,r.width-32,63),op.Message,18,Color.white,TextAnchor.MiddleCenter,fade);
                    break;
                case Flavor.Crosshair:
                    // The crosshair lines are drawn at 60% of the fade so the centre stays
                    // readable.
                    Quad(new Rect(r.center.x-1,r.y,2,r.height),accent,.6f*fade);Quad(new Rect(r.x,r.center.y-1,r.width,2),accent,.6f*fade);Outline(r,accent,fade,2f);Text(new Rect(r.x+4,r.y+8,r.width-8,30),op.Title,15,accent,TextAnchor.MiddleCenter,fade);Text(new Rect(r.x+5,r.yMax-45,r.width-10,39),op.Message,11,Color.white,TextAnchor.MiddleCenter,fade);
                    break;
            }
            return false;
        }

        /// <summary>
        /// Shared frame for most flavors: a dark near-opaque backing and a 3-pixel accent border.
        /// </summary>
        private void Panel(Rect rect,Color accent,float fade)
        { Quad(rect,new Color(.025f,.035f,.08f,.93f),fade); Outline(rect,accent,fade,3f); }

        /// <summary>
        /// Values from the controls are written straight into the config entries, so changes take
        /// effect on the next frame. Quad still multiplies by opacity, so the panel backing fades
        /// when opacity is lowered too.
        /// </summary>
        private void DrawSettings()
        {
            Rect p=new Rect(384,146,520,397); Quad(p,new Color(.02f,.02f,.05f,1),1);Outline(p,Palette[1],1,4f);
            Text(new Rect(410,166,475,40),"SLOP CONTROL CENTER",26,Palette[1]);
            Text(new Rect(410,213,465,43),"50 unique operators. 20 aggression levels.\nNothing here affects damage, loot, enemies, or networking.",15,Color.white);
            Text(new Rect(410,276,460,24),"AGGRESSION: "+_aggression.Value+"/20",18,Palette[2]);
            // The slider returns a float, so it is rounded and clamped back to an integer in
            // 1..20.
            int newAggression=Mathf.Clamp(Mathf.RoundToInt(GUI.HorizontalSlider(new Rect(417,313,450,27),_aggression.Value,1,20)),1,20);
            if(newAggression!=_aggression.Value)_aggression.Value=newAggression;
            Text(new Rect(410,353,460,26),"OVERLAY OPACITY: "+(int)(_opacity.Value*100)+"%",17,Palette[3]);
            float newOpacity=GUI.HorizontalSlider(new Rect(417,390,450,25),_opacity.Value,.2f,1f);
            // Slider changes of 1.5 percentage points or less leave the stored opacity unchanged.
            if(Mathf.Abs(newOpacity-_opacity.Value)>.015f)_opacity.Value=newOpacity;
            // Both toggles are assigned on every GUI pass, and they simply write back the current
            // value when nothing is clicked.
            _reducedMotion.Value=GUI.Toggle(new Rect(415,426,270,29),_reducedMotion.Value," Reduced motion (safer default)");
            _soundEnabled.Value=GUI.Toggle(new Rect(415,458,270,29),_soundEnabled.Value," Gentle beep sounds (off by default)");
            Text(new Rect(410,506,400,24),"F9 = INSTANT STOP  |  F8 = RESTART",14,Palette[0]);
            if(GUI.Button(new Rect(777,496,103,32),"CLOSE",_button))_settingsVisible=false;
        }
    }
}
