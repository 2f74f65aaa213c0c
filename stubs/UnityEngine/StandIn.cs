// Part of the stand-in for the Unity engine: its control surface, which Unity does not have.
// The player (player/) and the tests drive the engine through it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class StandIn
    {
        /// <summary>Folder of the PlayerPrefs file and of Application.persistentDataPath.</summary>
        public static string DataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-standin");

        /// <summary>Folder that Resources.Load serves files from (the project's src/Resources).</summary>
        public static string ResourcesPath { get; set; } = "Resources";

        /// <summary>Scene names in build order, so that SceneManager.LoadScene(index) knows them.</summary>
        public static readonly List<string> SceneNames = new List<string>();

        /// <summary>Creates a scene's objects when SceneManager loads it, as the scene file would.</summary>
        public static Action<string> BuildScene { get; set; }

        /// <summary>Completes a prefab placeholder as its prefab file would: the scripts and widgets the code finds on it.</summary>
        public static Action<GameObject> BuildPrefab { get; set; }

        /// <summary>Set once the game has called Application.Quit.</summary>
        public static bool HasQuit { get; internal set; }

        /// <summary>Runs one frame: pending Start, Update, coroutines, LateUpdate, end-of-frame yields, destroys, scene loads.</summary>
        public static void Frame() { lock (FrameLock) Engine.Frame(); }

        /// <summary>Held while a frame runs: another thread that touches the engine's objects (the server stand-in, in the tests' process) takes it too.</summary>
        public static readonly object FrameLock = new object();

        /// <summary>Runs frames, about 30 a second, until that much real time has passed.</summary>
        public static void Run(float seconds)
        {
            var clock = Stopwatch.StartNew();
            do
            {
                Frame();
                var rest = 33 - (int)(clock.ElapsedMilliseconds % 33);
                if (clock.Elapsed.TotalSeconds + rest / 1000.0 < seconds) Thread.Sleep(rest);
            } while (clock.Elapsed.TotalSeconds < seconds && !HasQuit);
        }

        /// <summary>Holds the key down for the next frame, as the phone's back button does for Escape.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.pressed.Clear();
            Input.pressed.Add(key);
            Input.pressedFrame = Time.frameCount + 1;
        }

        /// <summary>The finger at a screen point, down or lifted (Input's mouse button 0); a press or lift shows in the next frame.</summary>
        public static void Touch(Vector3 screenPoint, bool down)
        {
            if (down && Input.mouseHeld && screenPoint != Input.mousePosition) Input.mouseMovedFrame = Time.frameCount + 1;
            Input.mousePosition = screenPoint;
            if (down && !Input.mouseHeld) Input.mouseDownFrame = Time.frameCount + 1;
            if (!down && Input.mouseHeld) Input.mouseUpFrame = Time.frameCount + 1;
            Input.mouseHeld = down;
        }

        /// <summary>The text that OnGUI drew in the last frame, a line an item ("(button) Clear Log" for a button).</summary>
        public static IList<string> GUIText { get { return GUI.drawn; } }

        /// <summary>A tap on the button or toggle that OnGUI draws with this text: it answers true (a toggle flips) in the next frame.</summary>
        public static void ClickGUI(string text) { GUI.clicked.Add(text); }

        /// <summary>True while the game has the phone's soft keyboard open.</summary>
        public static bool KeyboardOpen { get { return TouchScreenKeyboard.open != null; } }

        /// <summary>Types the text on the open soft keyboard and closes it with "done".</summary>
        public static void TypeOnKeyboard(string text)
        {
            var keyboard = TouchScreenKeyboard.open;
            if (keyboard == null) return;
            TouchScreenKeyboard.open = null;
            keyboard.text = text;
            keyboard.done = true;
        }

        /// <summary>Adds the component with its serialized references filled with placeholders, as a scene would.</summary>
        public static T AddFilled<T>(GameObject go) where T : Component { return (T)AddFilled(go, typeof(T)); }
        public static Component AddFilled(GameObject go, Type type)
        {
            var c = Engine.AddComponentTo(go, type, false);
            if (!c) return null;
            Serialization.Fill(c);
            Engine.Refresh(go);
            return c;
        }

        /// <summary>The live objects, each root followed by its children.</summary>
        public static IEnumerable<GameObject> AllObjects { get { return Engine.AllGameObjects(); } }

        /// <summary>Destroys every object, coroutine and pending call, for tests.</summary>
        public static void Reset()
        {
            Engine.Reset();
            Resources.Reset();
            HasQuit = false;
            Input.mouseHeld = false;
        }
    }
}
