// Stand-in for the Unity engine: input, screen, time, log, platform calls, resources and web loading. A host sets the device's state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId, tapCount;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    public enum KeyCode { None, Return, Escape }

    // State a host sets for the coming frame; presses, releases, axes, touches and acceleration last one frame.
    public static class Input
    {
        public static Vector3 mousePosition;
        public static Vector3 acceleration;
        public static bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        public static Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Touch[] touches = new Touch[0];

        public static bool GetMouseButton(int button) { return mouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }
        /// <summary>
        /// An axis the host did not set reads 0, while Unity throws an ArgumentException for an
        /// axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0; }
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        internal static void EndFrame()
        {
            mouseDown = new bool[3];
            mouseUp = new bool[3];
            axes.Clear();
            touches = new Touch[0];
            acceleration = Vector3.zero;
        }
    }

    public enum ScreenOrientation { Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class Screen
    {
        public static int width = 1024, height = 768;
        public static float dpi = 96;
        public static ScreenOrientation orientation;
        public static bool autorotateToLandscapeLeft, autorotateToLandscapeRight;
    }

    public static class Time
    {
        public static float time, deltaTime;
    }

    public static class Debug
    {
        public static List<string> lines = new List<string>();
        public static void Log(object message) { lines.Add(message.ToString()); }
        public static void LogError(object message) { lines.Add("Error: " + message); }
    }

    public enum RuntimePlatform { WindowsWebPlayer, OSXWebPlayer, WindowsPlayer, OSXPlayer, LinuxPlayer, IPhonePlayer, Android }

    // Calls into the web page and the OS are recorded for a host to print.
    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.WindowsWebPlayer;
        public static List<string> calls = new List<string>();
        /// <summary>
        /// Only the function name is recorded and the arguments are dropped; Unity calls that
        /// function in the page with them.
        /// </summary>
        public static void ExternalCall(string functionName, params object[] args) { calls.Add("ExternalCall " + functionName); }
        /// <summary>
        /// The URL is only recorded, not opened as Unity would open it.
        /// </summary>
        public static void OpenURL(string url) { calls.Add("OpenURL " + url); }
    }

    public enum TouchScreenKeyboardType { Default, NumberPad }

    // The device's on-screen keyboard: a host types its text and sets it done.
    public class TouchScreenKeyboard
    {
        public static TouchScreenKeyboard last;
        public string text;
        public bool done;

        /// <summary>
        /// keyboardType is ignored and no keyboard is shown; a host fills in text and done itself.
        /// </summary>
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
        {
            return last = new TouchScreenKeyboard { text = text };
        }
    }

    // Text assets from the Resources folder beside the built program.
    public static class Resources
    {
        public static Object Load(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, path + ".*").FirstOrDefault() : null;
            return file == null ? null : new TextAsset { name = path, text = File.ReadAllText(file) };
        }
    }

    public class WWWForm
    {
        internal Dictionary<string, string> fields = new Dictionary<string, string>();
        public void AddField(string fieldName, string value) { fields[fieldName] = value; }
    }

    // Loads file:// and http:// URLs in the background; a form makes a POST. A relative URL has no page to resolve against here.
    public class WWW
    {
        private Task<string> task;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            task = Task.Run(async () =>
            {
                if (!url.Contains("://")) throw new Exception("Cannot resolve relative URL " + url);
                Uri uri = new Uri(url);
                if (uri.IsFile) return File.ReadAllText(uri.LocalPath);
                using (HttpClient http = new HttpClient())
                {
                    HttpResponseMessage response = form == null ? await http.GetAsync(uri)
                        : await http.PostAsync(uri, new FormUrlEncodedContent(form.fields));
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsStringAsync();
                }
            });
        }

        public bool isDone { get { return task.IsCompleted; } }
        public string error { get { return task.IsFaulted ? task.Exception.InnerException.Message : null; } }
        public string text { get { return task.IsCompletedSuccessfully ? task.Result : string.Empty; } }
    }
}
