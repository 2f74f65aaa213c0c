/*
 * Provides a debug overlay and log. Static Log calls append to a shared list and echo to the Unity
 * console. The component shows the grid cell under the pointer, frames per second, a
 * once-per-second count of scene GameObjects and managed memory. A toggle covers the screen with
 * the log, newest first. Level 0 disables the component in Awake and turns the formatted Log
 * overload into a no-op.
 */
using System.Collections.Generic;
using UnityEngine;
using Melvator.Farm;

namespace Melvator.Util
{
    public class DebugGUI : MonoBehaviour
    {
        private static int Level = 1;
        private static List<string> Logs = new List<string>();
        private static bool LogVisible = false;
        private Vector2 _logPosition = Vector2.zero;

        public GUIStyle infoStyle;
        public GUIStyle logStyle;

        public int fps;
        public int lastFPS;
        public float timeA;

        public GameObject[] all;

		public static void Log(string format, params object[] objects)
		{
			if (Level == 0)
			{
				return;
			}

			string str = string.Format(format, objects);
			Log(str);
		}

        public static void Log(string str)
        {
            Logs.Add(str);
            Debug.Log(string.Format("DebugGUI: {0}", str));
        }

        void Awake()
        {
            if (Level == 0)
            {
                enabled = false;
            }
        }

        // Use this for initialization
        void Start()
        {
            all = FindObjectsOfType<GameObject>();
            timeA = Time.timeSinceLevelLoad;

            // Font size scales with screen width: a screen 1280 pixels wide gives 32.
            infoStyle.fontSize = Screen.width / 40;
            infoStyle.normal.textColor = Color.gray;

            logStyle.fontSize = Screen.width / 40;
            logStyle.normal.textColor = Color.white;
            logStyle.alignment = TextAnchor.UpperRight;
        }

        // Update is called once per frame
        void Update()
        {
            // Frames are counted until more than one second has passed since timeA; the frame that
            // crosses it adds the +1, so 59 counted frames report 60.
            if (Time.timeSinceLevelLoad - timeA <= 1)
            {
                fps++;
            }
            else
            {
                lastFPS = fps + 1;
                timeA = Time.timeSinceLevelLoad;
                fps = 0;

                // The GameObject snapshot shown as go count is refreshed only once per second,
                // since FindObjectsOfType searches the whole scene.
                all = FindObjectsOfType<GameObject>();
            }
        }

        void OnGUI()
        {
            int row;
            int col;
            Vector3 pos = Input.mousePosition;
            // Converts the pointer position to the tile col and row shown in the first info line.
            Coordinate.ScreenToIndex(pos, out col, out row);

            if (LogVisible)
            {
                Rect rect = new Rect(0f, 0f, Screen.width, Screen.height);
                GUI.Box(rect, string.Empty);
                infoStyle.normal.textColor = Color.white;
            }
            else
            {
                infoStyle.normal.textColor = Color.gray;
            }

            GUILayout.BeginVertical();

            string grid = string.Format("row: {0}, col: {1}\nfps: {2}\ngo count: {3} memory usage: {4}", row, col, lastFPS, all.Length, System.GC.GetTotalMemory(false));
		    GUILayout.Label(grid, infoStyle);

            LogVisible = GUILayout.Toggle(LogVisible, " Show Log", infoStyle);
            if (LogVisible)
            {
                if (GUILayout.Button("Clear Log", infoStyle))
                {
                    Logs.Clear();
                }
            }

            if (LogVisible)
            {
                _logPosition = GUILayout.BeginScrollView(_logPosition);

                int count = Logs.Count;

                // Iterates from the end so the most recent log is drawn at the top.
                for (int i = count - 1; i >= 0; i--)
                {
                    string log = string.Format("{0}   ;", Logs[i]);
                    GUILayout.Label(log, logStyle, GUILayout.Width(Screen.width));
                }

                GUILayout.EndScrollView();
            }

            GUILayout.EndVertical();
        }
    }
}
