/*
 * An on-screen overlay that shows smoothed frame time, frame rate and process memory. Instance
 * creates a persistent game object holding the component the first time it is needed. Update
 * smooths the frame time every frame. OnGUI draws the text, or destroys the object when
 * SystemOption turns the overlay off.
 */
using UnityEngine;
using System.Diagnostics;
using System.Text;

namespace Melvator.Util
{
	public class ProfilerView : MonoBehaviour {

        private static ProfilerView _instance = null;
        public bool IsUsing = true;

        private float deltaTime = 0.0f;

		public static ProfilerView Instance {
			get {
                if (_instance == null)
                {
                    // The object survives scene loads. Once it is destroyed, _instance compares
                    // equal to null under Unity's rules, so the next access creates a new one.
                    GameObject go = new GameObject();

                    _instance = go.AddComponent<ProfilerView>();
                    go.name = "ProFilerView";
                    DontDestroyOnLoad(go);
                }
                return _instance;
			}
		}

        public void Init()
        {
           
        }

		// Update is called once per frame
		void Update () {
            // This is smoothing with a factor of 0.1. Starting from 0 with frames of 0.02 s, the
            // value reads 0.002 and then 0.0038, and it nears 0.02 only after many frames. The
            // first readings therefore show low ms and high fps.
            deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
            
		}

        void OnGUI()
        {
            if(! SystemOption.IsUseProfilerView)
            {
                if(null != this && null != gameObject)
                {
                    // When the option is off, the whole overlay object is destroyed rather than
                    // just hidden.
                    Destroy(gameObject);
                }
                return;
            }

            if(! IsUsing)
            {
                return;
            }
            int width = Screen.width, height = Screen.height;

            GUIStyle style = new GUIStyle();

            // The text starts at mid-screen width along the top edge. The font size and row height
            // are 3% of the screen height, which is 32 px on a screen 1080 px tall.
            Rect rect = new Rect(width / 2, 0, width, height * 3 / 100);
            style.alignment = TextAnchor.UpperLeft;
            style.fontSize = height * 3 / 100;
            style.normal.textColor = new Color(0.0f, 0.0f, 0.5f, 1.0f);

            float msec = deltaTime * 1000.0f;
            float fps = 1.0f / deltaTime;

            // Memory
            StringBuilder text = new StringBuilder();
            text.AppendFormat("{0:0.0} ms ({1:0.} fps)", msec, fps);
            
            // -1 stays in place when no process is returned.
            float memUsed = -1.0f;
            Process proc = Process.GetCurrentProcess();
            if (null != proc)
            {
                // The division is done on long values, so memory is cut to whole megabytes before
                // it becomes a float. For example, 157,286,400 bytes shows as 150.
                memUsed = proc.WorkingSet64 / (1024 * 1024); // 1MB  =  1024(KB) * 1024(byte) 
                proc.Dispose();
            }
            text.AppendFormat("{0} MB", memUsed);


            GUI.Label(rect, text.ToString(), style);
        }
	}
}
