// The start: does the Unity player's part at launch — loads the first scene and runs the frame loop —
// and gives the phone's screen and touch as text commands, read from a script file and then standard input.
// usage: mono Player.exe [--data DIR] [--server URL] [--script FILE]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Program
    {
        const string Usage = "usage: mono Player.exe [--data DIR] [--server URL] [--script FILE]";
        static readonly BlockingCollection<string> commands = new BlockingCollection<string>();

        public static int Main(string[] args)
        {
            var checkout = FindCheckout();
            string data = Path.Combine(checkout, "run"), server = "http://localhost:6601", script = null;
            for (int i = 0; i < args.Length; i += 2)
            {
                var value = i + 1 < args.Length ? args[i + 1] : null;
                if (value == null) { Console.Error.WriteLine(Usage); return 1; }
                switch (args[i])
                {
                    case "--data": data = value; break;
                    case "--server": server = value.TrimEnd('/'); break;
                    case "--script": script = value; break;
                    default: Console.Error.WriteLine(Usage); return 1;
                }
            }

            StandIn.DataPath = Path.GetFullPath(data);
            StandIn.ResourcesPath = Path.Combine(checkout, "src", "Resources");
            Assembly.Load("Assembly-CSharp");

            // The game server the code talks to: its own tester server choice, and the file host it fetches app and server info from.
            ObscuredPrefs.SetString("LoginServerUrl", server);
            ObscuredPrefs.SetInt("LoginInit", 3);
            ObscuredPrefs.SetString("S3Url", server);
            ObscuredPrefs.Save();

            StandIn.SceneNames.AddRange(Scenes.Names);
            StandIn.BuildScene = Scenes.Build;
            StandIn.BuildPrefab = Scenes.BuildPrefab;
            SceneManager.LoadScene(0);

            new Thread(() => ReadCommands(script)) { IsBackground = true }.Start();
            while (!StandIn.HasQuit)
            {
                string line;
                if (!commands.TryTake(out line)) { StandIn.Run(0.1f); continue; }
                if (line == null) break;
                try { if (!Execute(line.Trim())) break; }
                catch (Exception e) { Debug.LogException(e); }
                StandIn.Run(0.2f);
            }
            return 0;
        }

        static void ReadCommands(string script)
        {
            if (script != null)
                foreach (var line in File.ReadAllLines(script)) commands.Add(line);
            string input;
            while ((input = Console.In.ReadLine()) != null) commands.Add(input);
            commands.Add(null);
        }

        /// <summary>Runs one command; false once the player should stop.</summary>
        static bool Execute(string line)
        {
            if (line.Length == 0 || line.StartsWith("#")) return true;
            var parts = line.Split(new[] { ' ' }, 2);
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "show": Show(rest); break;
                case "click":
                    // A button that a debug view draws with OnGUI: "click GUI/TEXT".
                    if (rest.StartsWith("GUI/")) { StandIn.ClickGUI(rest.Substring(4)); break; }
                    var target = FindObject(rest);
                    if (target != null) UICamera.Notify(target, "OnClick", null);
                    break;
                case "type": Type(rest); break;
                case "drag": Drag(rest); break;
                case "tap": Tap(rest); break;
                case "wait":
                    float seconds;
                    if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) StandIn.Run(seconds);
                    else Console.WriteLine("wait SECONDS");
                    break;
                case "back": StandIn.PressKey(KeyCode.Escape); break;
                case "quit": return false;
                default: Console.WriteLine("commands: show [PATH], click PATH, type PATH TEXT, tap PATH, drag PATH > TARGET, wait SECONDS, back, quit"); break;
            }
            Console.Out.Flush();
            return true;
        }

        /// <summary>The soft keyboard takes the text when it is open; else the text field at PATH is filled and submitted.</summary>
        static void Type(string rest)
        {
            // PATH may hold spaces ("UI Root/..."): it is the shortest start of the line that names an active object.
            GameObject target = null;
            var at = rest.IndexOf(' ');
            while (at > 0 && (target = FindObject(rest.Substring(0, at), false)) == null) at = rest.IndexOf(' ', at + 1);
            if (target == null) { Console.WriteLine("type PATH TEXT: nothing active at the start of " + rest); return; }
            var text = rest.Substring(at + 1);
            if (StandIn.KeyboardOpen) { StandIn.TypeOnKeyboard(text); return; }
            var input = target.GetComponent<UIInput>();
            if (input == null) { Console.WriteLine("no text field at " + PathOf(target)); return; }
            input.value = text;
            input.Submit();
        }

        /// <summary>A finger put down on the object and lifted: OnPress(true), OnPress(false) and OnClick, as UICamera sends a tap.</summary>
        static void Tap(string path)
        {
            var target = FindObject(path);
            if (target == null) return;
            UICamera.selectedObject = target;
            StandIn.Touch(ScreenPoint(target), true);
            UICamera.Notify(target, "OnPress", true);
            StandIn.Run(0.1f);
            StandIn.Touch(ScreenPoint(target), false);
            UICamera.Notify(target, "OnPress", false);
            UICamera.Notify(target, "OnClick", null);
        }

        /// <summary>
        /// A finger pressed on PATH, moved onto TARGET (an object, or the farm's cell "COL,ROW") and lifted there, with the
        /// messages NGUI's UICamera sends the pressed object: OnPress(true), OnDragStart, OnDrag, OnDragEnd, OnPress(false),
        /// and then the object under the finger: OnDrop(the pressed object).
        /// </summary>
        static void Drag(string rest)
        {
            var parts = rest.Split(new[] { " > " }, 2, StringSplitOptions.None);
            if (parts.Length < 2) { Console.WriteLine("drag PATH > TARGET (an object or a farm cell COL,ROW)"); return; }
            var source = FindObject(parts[0].Trim());
            var cell = parts[1].Trim().Split(',');
            int col, row;
            Vector3 to;
            GameObject target = null;
            if (cell.Length == 2 && int.TryParse(cell[0], out col) && int.TryParse(cell[1], out row)) to = Camera.main.WorldToScreenPoint(new Vector3(col, 0f, row));
            else
            {
                target = FindObject(parts[1].Trim());
                if (target == null) return;
                to = ScreenPoint(target);
            }
            if (source == null) return;
            UICamera.selectedObject = source;
            StandIn.Touch(ScreenPoint(source), true);
            UICamera.Notify(source, "OnPress", true);
            UICamera.Notify(source, "OnDragStart", null);
            StandIn.Run(0.2f);
            StandIn.Touch(to, true);
            UICamera.Notify(source, "OnDrag", Vector2.zero);
            StandIn.Run(0.2f);
            UICamera.Notify(source, "OnDragEnd", null);
            StandIn.Touch(to, false);
            UICamera.Notify(source, "OnPress", false);
            if (target != null) UICamera.Notify(target, "OnDrop", source);
        }

        /// <summary>Where the object shows on the screen: through the UI's camera for the UI's objects, else the main camera.</summary>
        static Vector3 ScreenPoint(GameObject go)
        {
            var camera = go.GetComponentInParent<UIRoot>() != null ? UICamera.currentCamera : Camera.main;
            return camera.WorldToScreenPoint(go.transform.position);
        }

        /// <summary>Each active object under PATH (everything without one), with the text its labels and fields show.</summary>
        static void Show(string under)
        {
            foreach (var go in StandIn.AllObjects.Where(g => g.activeInHierarchy))
            {
                var path = PathOf(go);
                if (under.Length > 0 && path != under && !path.StartsWith(under + "/")) continue;
                var texts = go.GetComponents<UILabel>().Select(l => l.text)
                    .Concat(go.GetComponents<UIInput>().Select(i => "[" + i.value + "]"))
                    .Where(t => !string.IsNullOrEmpty(t)).Select(t => t.Replace("\n", "\\n"));
                var button = go.GetComponent<UIButton>() != null || go.GetComponent<UIToggle>() != null ? " (button)" : "";
                var text = string.Join(" | ", texts);
                Console.WriteLine(path + button + (text.Length > 0 ? ": " + text : ""));
            }
            // What the debug views drew with OnGUI in the last frame.
            if (under.Length == 0 || under == "GUI")
                foreach (var drawn in StandIn.GUIText) Console.WriteLine("GUI: " + drawn.Replace("\n", "\\n"));
            Console.WriteLine(".");
        }

        static string PathOf(GameObject go)
        {
            var names = new List<string>();
            for (var t = go.transform; t != null; t = t.parent) names.Insert(0, t.gameObject.name);
            return string.Join("/", names);
        }

        /// <summary>The active object at the path `show` prints, or the only active one whose path ends so ("Grid/English", "English").</summary>
        static GameObject FindObject(string path, bool complain = true)
        {
            // "PATH#N" is the Nth (from 1) active object that PATH names, in the order `show` prints them: farm objects share their data id as name.
            int hash = path.LastIndexOf('#'), nth;
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out nth))
            {
                var all = StandIn.AllObjects.Where(g => g.activeInHierarchy && (PathOf(g) == path.Substring(0, hash) || ("/" + PathOf(g)).EndsWith("/" + path.Substring(0, hash)))).ToList();
                if (nth >= 1 && nth <= all.Count) return all[nth - 1];
                if (complain) Console.WriteLine("no object #" + nth + " at " + path.Substring(0, hash));
                return null;
            }
            var active = StandIn.AllObjects.Where(g => g.activeInHierarchy).ToList();
            var found = active.Where(g => PathOf(g) == path).ToList();
            if (found.Count == 0) found = active.Where(g => ("/" + PathOf(g)).EndsWith("/" + path)).ToList();
            if (found.Count == 1) return found[0];
            if (complain) Console.WriteLine(found.Count == 0 ? "nothing active at " + path : path + " names several objects; give the path");
            return null;
        }

        /// <summary>The checkout: the first folder holding Assembly-CSharp.csproj going up from the program's folder.</summary>
        static string FindCheckout()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "Assembly-CSharp.csproj"))) return dir.FullName;
            return Directory.GetCurrentDirectory();
        }
    }
}
