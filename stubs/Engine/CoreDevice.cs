// Stand-in for the Unity engine's device side on a phone: Time, Screen, Input, Application,
// PlayerPrefs, Debug and the Android Java bridge; the host (UnityPlayer) sets what they report.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Reset() { deltaTime = time = realtimeSinceStartup = 0f; frameCount = 0; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
            // This advances only by the frame step the host passes in, while Unity's
            // realtimeSinceStartup follows the wall clock.
            realtimeSinceStartup += dt;
            frameCount++;
        }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class Screen
    {
        internal static int s_Width = 1080, s_Height = 1920;
        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode { None = 0, Space = 32, A = 97, S = 115 }

    public static class Input
    {
        internal static Touch[] s_NextTouches = new Touch[0];
        internal static HashSet<int> s_NextButtons = new HashSet<int>();
        internal static Dictionary<string, float> s_NextAxes = new Dictionary<string, float>();
        internal static HashSet<KeyCode> s_NextKeys = new HashSet<KeyCode>();
        internal static string s_NextString = string.Empty;
        internal static Vector3 s_MousePosition;

        static Touch[] s_Touches = new Touch[0];
        static HashSet<int> s_Buttons = new HashSet<int>(), s_PrevButtons = new HashSet<int>();
        static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_PrevKeys = new HashSet<KeyCode>();
        static Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static string s_String = string.Empty;

        internal static void Reset()
        {
            s_NextTouches = s_Touches = new Touch[0];
            s_NextButtons = new HashSet<int>();
            s_Buttons = new HashSet<int>();
            s_PrevButtons = new HashSet<int>();
            s_NextKeys = new HashSet<KeyCode>();
            s_Keys = new HashSet<KeyCode>();
            s_PrevKeys = new HashSet<KeyCode>();
            s_NextAxes.Clear();
            s_Axes.Clear();
            s_NextString = s_String = string.Empty;
            s_MousePosition = Vector3.zero;
        }

        internal static void BeginFrame()
        {
            s_Touches = s_NextTouches;
            s_Buttons = new HashSet<int>(s_NextButtons);
            s_Keys = new HashSet<KeyCode>(s_NextKeys);
            s_Axes = new Dictionary<string, float>(s_NextAxes);
            s_String = s_NextString;
        }

        internal static void EndFrame()
        {
            s_PrevButtons = s_Buttons;
            s_PrevKeys = s_Keys;
            s_NextTouches = new Touch[0];
            s_NextAxes.Clear();
            s_NextString = string.Empty;
        }

        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static Vector3 mousePosition { get { return s_MousePosition; } }
        public static bool GetMouseButton(int button) { return s_Buttons.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return s_Buttons.Contains(button) && !s_PrevButtons.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return !s_Buttons.Contains(button) && s_PrevButtons.Contains(button); }
        public static float GetAxis(string axisName) { return s_Axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key) && !s_PrevKeys.Contains(key); }
        public static string inputString { get { return s_String; } }
    }

    public enum RuntimePlatform { Android = 11 }

    public static class Application
    {
        /// <summary>
        /// This is a folder named persistent under the process's working directory, not the app
        /// storage folder that Unity reports on a phone.
        /// </summary>
        internal static string s_PersistentDataPath = System.IO.Path.GetFullPath("persistent");
        public static string persistentDataPath { get { return s_PersistentDataPath; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this dictionary, so they are lost when the process ends, unlike
        /// Unity, which saves them to the device.
        /// </summary>
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        public static void SetFloat(string key, float value) { s_Values[key] = value; }
        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return s_Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        }
        public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
        public static void DeleteKey(string key) { s_Values.Remove(key); }
        public static void DeleteAll() { s_Values.Clear(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Write("Log", message); }
        public static void LogError(object message) { Write("Error", message); }
        /// <summary>
        /// Only the exception's type name and message are logged here, while Unity also logs the
        /// stack trace.
        /// </summary>
        public static void LogException(Exception exception) { Write("Exception", exception.GetType().Name + ": " + exception.Message); }
        /// <summary>
        /// The body is empty here: nothing is drawn, unlike Unity, which shows the line in the
        /// Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        static void Write(string kind, object message)
        {
            lock (UnityPlayer.Logs) UnityPlayer.Logs.Add(kind + ": " + message);
        }
    }

    // The Java bridge reaches only the Unity player's current activity, whose calls go to the host.
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;

        /// <summary>
        /// Only the class name is kept, and no Java object is created the way Unity does through
        /// JNI.
        /// </summary>
        public AndroidJavaObject(string className) { this.className = className; }

        public void Call(string methodName, params object[] args)
        {
            string text = methodName == "androidfun" && args.Length == 1
                ? Convert.ToString(args[0], CultureInfo.InvariantCulture)
                : methodName + "(" + string.Join(",", args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture))) + ")";
            lock (UnityPlayer.AndroidCalls) UnityPlayer.AndroidCalls.Add(text);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject("android.app.Activity");
            // This stub throws a plain Exception, while Unity reports Java errors as
            // AndroidJavaException.
            throw new Exception("java.lang.NoSuchFieldError: " + className + "." + fieldName);
        }

        /// <summary>
        /// This stub does nothing here, while Unity releases the Java reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
