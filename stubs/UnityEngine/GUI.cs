// Part of the stand-in for the Unity engine: the immediate-mode GUI of debug views. Nothing is drawn:
// the engine sends OnGUI each frame, and the text the views drew (labels, boxes, buttons, toggles) is kept
// for the last frame (StandIn.GUIText); a click on a drawn button or toggle (StandIn.ClickGUI) counts once.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
    }

    public sealed class GUILayoutOption
    {
        internal readonly float value;
        internal GUILayoutOption(float value) { this.value = value; }
    }

    public static class GUI
    {
        static List<string> drawing = new List<string>();
        internal static List<string> drawn = new List<string>();
        internal static readonly HashSet<string> clicked = new HashSet<string>();

        // One frame's OnGUI: what it draws replaces the last frame's; clicks not taken by then are dropped.
        internal static void Frame(Action onGUI)
        {
            drawing = new List<string>();
            onGUI();
            drawn = drawing;
            clicked.Clear();
        }

        internal static void Drew(string text) { if (!string.IsNullOrEmpty(text)) drawing.Add(text); }

        internal static bool Pressed(string kind, string text)
        {
            drawing.Add(kind + " " + text);
            return clicked.Remove(text);
        }

        public static void Label(Rect position, string text) { Drew(text); }
        public static void Label(Rect position, string text, GUIStyle style) { Drew(text); }
        public static void Box(Rect position, string text) { Drew(text); }
        public static bool Button(Rect position, string text) { return Pressed("(button)", text); }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(width); }
        public static void Label(string text, params GUILayoutOption[] options) { GUI.Drew(text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Drew(text); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed("(button)", text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Pressed("(button)", text); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Pressed(value ? "(toggle on)" : "(toggle off)", text) != value; }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return Toggle(value, text, options); }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
    }
}
