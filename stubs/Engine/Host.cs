// Stand-in for the Unity player on a phone, host side: it holds the scene, runs frames, delivers
// UnitySendMessage from the Android activity, and hears what scripts send back to the activity and
// to the log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class UnityPlayer
    {
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static readonly List<string> AndroidCalls = new List<string>();
        public static readonly List<string> Logs = new List<string>();
        internal static Vector2? GuiClick;

        // Empties the scene and the device state.
        public static void Reset()
        {
            foreach (GameObject root in Scene.roots.ToArray()) Scene.DestroyNow(root);
            Scene.roots.Clear();
            Scene.coroutines.Clear();
            Scene.pendingDestroy.Clear();
            AndroidCalls.Clear();
            Logs.Clear();
            GuiClick = null;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            Scene.assetCache.Clear();
            RenderSettings.skybox = null;
        }

        public static void SetPersistentDataPath(string path)
        {
            Directory.CreateDirectory(path);
            Application.s_PersistentDataPath = Path.GetFullPath(path);
        }

        public static void SetScreenSize(int width, int height)
        {
            Screen.s_Width = width;
            Screen.s_Height = height;
        }

        // Device input for the next frame. Touches, axes and typed text last one frame; mouse buttons
        // and keys stay held until set again.
        public static void SetTouches(params Touch[] touches) { Input.s_NextTouches = touches; }
        public static void SetMouse(Vector2 position, params int[] buttonsHeld)
        {
            Input.s_MousePosition = position;
            Input.s_NextButtons = new HashSet<int>(buttonsHeld);
        }
        public static void SetAxis(string axis, float value) { Input.s_NextAxes[axis] = value; }
        public static void SetKeys(params KeyCode[] held) { Input.s_NextKeys = new HashSet<KeyCode>(held); }
        public static void SetInputString(string text) { Input.s_NextString = text; }

        // A tap on the screen in GUI coordinates (origin top left) for the next frame.
        public static void Click(Vector2 guiPosition) { GuiClick = guiPosition; }

        public static void UnitySendMessage(string objectName, string methodName, string message)
        {
            // The message is delivered at once, inside this call, whereas Unity queues
            // UnitySendMessage calls from the Android side and runs them on the player's main
            // thread at its own point in the frame loop.
            Scene.Run(() =>
            {
                GameObject go = GameObject.Find(objectName);
                if (go == null) Debug.LogError("UnitySendMessage: object " + objectName + " not found");
                else if (!Scene.Deliver(go, methodName, message, true))
                    Debug.LogError("SendMessage " + methodName + " has no receiver!");
            });
        }

        public static void RunFrame(float deltaTime)
        {
            Scene.Run(() => Scene.Frame(deltaTime));
        }
    }

    // The scene and the frame loop behind UnityPlayer.
    internal static class Scene
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly Dictionary<string, Object> assetCache = new Dictionary<string, Object>();
        static readonly FrameContext context = new FrameContext();

        // Runs host work on the frame's thread context, then whatever async continuations it posted.
        internal static void Run(Action work)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                work();
                // Posted continuations run right after the host's work here, and in Frame after
                // each script callback or coroutine step, whereas Unity's synchronization context
                // runs them once per frame at a fixed point in its player loop.
                context.Drain();
            }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (GameObject root in roots.ToArray())
                foreach (GameObject go in Subtree(root)) yield return go;
        }

        internal static List<GameObject> Subtree(GameObject go)
        {
            var list = new List<GameObject> { go };
            for (int i = 0; i < list.Count; i++)
                foreach (Transform child in list[i].m_Transform.m_Children) list.Add(child.gameObject);
            return list;
        }

        internal static List<GameObject> ActiveSubtree(GameObject go)
        {
            return Subtree(go).Where(g => g.m_InScene && g.activeInHierarchy).ToList();
        }

        internal static void SetInScene(GameObject go, bool inScene)
        {
            foreach (GameObject g in Subtree(go)) g.m_InScene = inScene;
        }

        internal static void ActivationChanged(List<GameObject> before, List<GameObject> after)
        {
            foreach (GameObject go in before.Except(after))
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                {
                    if (mb.m_Enabled) mb.CallMessage("OnDisable");
                    foreach (Coroutine c in coroutines) if (c.owner == mb) c.done = true;
                }
            foreach (GameObject go in after.Except(before))
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) mb.Activate();
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        // Message lookups are cached per type, since Update and the like are looked up every frame.
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (methods.TryGetValue((type, name, argCount), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == argCount) { found = m; break; }
            return methods[(type, name, argCount)] = found;
        }

        // SendMessage: calls the method on every MonoBehaviour of the object that has it. The host's
        // text is converted to a plain parameter type (int, float, bool) as the activity means it.
        internal static bool Deliver(GameObject go, string method, object value, bool fromHost)
        {
            bool found = false;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = FindMethod(mb.GetType(), method, 1) ?? FindMethod(mb.GetType(), method, 0);
                if (m == null) continue;
                found = true;
                ParameterInfo[] ps = m.GetParameters();
                object arg = value;
                // Text from the host is converted to an int, float or bool parameter in this stub,
                // whereas Unity does no such conversion and passes the message string as it is.
                if (ps.Length == 1 && fromHost && value is string s && ps[0].ParameterType != typeof(string))
                {
                    // A text that does not fit the parameter is logged and the method is not called.
                    try { arg = Convert.ChangeType(s.Trim(), ps[0].ParameterType, CultureInfo.InvariantCulture); }
                    catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
                    {
                        Debug.LogError("SendMessage " + method + ": '" + s + "' is not a " + ps[0].ParameterType.Name);
                        continue;
                    }
                }
                mb.CallMessage(method, ps.Length == 0 ? new object[0] : new[] { arg });
            }
            return found;
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in AllObjects())
                if (go.activeInHierarchy)
                    foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                        if (mb.m_Enabled) list.Add(mb);
            return list;
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
                if (mb && mb.m_Enabled && mb.gameObject.activeInHierarchy && mb.gameObject.m_InScene)
                {
                    mb.CallMessage(message);
                    context.Drain();
                }
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.Ready(endOfFrame))
                {
                    c.Step();
                    context.Drain();
                }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            foreach (MonoBehaviour mb in LiveBehaviours())
                if (!mb.m_Started && mb)
                {
                    mb.m_Started = true;
                    if (mb.CallMessage("Start") is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
                    context.Drain();
                }
            // No FixedUpdate or physics step runs in this stub, whereas Unity calls FixedUpdate
            // zero or more times each frame before Update.
            Each("Update");
            StepCoroutines(false);
            foreach (GameObject go in AllObjects())
                if (go.activeInHierarchy)
                    foreach (Behaviour b in go.GetComponents<Behaviour>())
                        if (b.m_Enabled) b.EngineTick(deltaTime);
            Each("LateUpdate");
            // OnGUI is called once per frame in this stub, whereas Unity calls it at least twice
            // per frame, once for each GUI event such as layout and repaint.
            Each("OnGUI");
            StepCoroutines(true);
            foreach (Object o in pendingDestroy.ToArray()) DestroyNow(o);
            pendingDestroy.Clear();
            UnityPlayer.GuiClick = null;
            Input.EndFrame();
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.m_InScene) ActivationChanged(ActiveSubtree(go), new List<GameObject>());
                if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
                else roots.Remove(go);
                foreach (GameObject g in Subtree(go))
                    foreach (Component c in g.m_Components.ToArray()) Kill(c);
                foreach (GameObject g in Subtree(go)) Kill(g);
            }
            else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.m_Enabled && c.gameObject.activeInHierarchy && c.gameObject.m_InScene)
                    mb.CallMessage("OnDisable");
                c.gameObject.m_Components.Remove(c);
                Kill(c);
            }
            else Kill(obj);
        }

        static void Kill(Object o)
        {
            if (o is MonoBehaviour mb)
            {
                if (mb.m_Awoken) mb.CallMessage("OnDestroy");
                foreach (Coroutine c in coroutines) if (c.owner == mb) c.done = true;
            }
            o.OnDestroyInternal();
            o.m_Destroyed = true;
        }

        internal static GameObject InstantiateTree(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(original, map);
            copy.name = original.name + "(Clone)";
            foreach (Object clone in map.Values) if (clone is Component c && !(c is Transform)) Remap(c, map);
            copy.m_Transform.localPosition = original.m_Transform.position;
            copy.m_Transform.localRotation = original.m_Transform.rotation;
            roots.Add(copy);
            SetInScene(copy, true);
            ActivationChanged(new List<GameObject>(), ActiveSubtree(copy));
            return copy;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false) { m_Active = src.m_Active, tag = src.tag, layer = src.layer };
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            go.m_Transform.localPosition = src.m_Transform.localPosition;
            go.m_Transform.localRotation = src.m_Transform.localRotation;
            go.m_Transform.localScale = src.m_Transform.localScale;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || !c) continue;
                var cc = (Component)c.CloneObject();
                cc.m_GameObject = go;
                go.m_Components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                GameObject cg = CloneTree(child.gameObject, map);
                cg.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cg.m_Transform);
            }
            return go;
        }

        // Points fields that refer into the copied tree at the copies.
        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v is Object o)
                    {
                        if (map.TryGetValue(o, out Object m)) f.SetValue(c, m);
                    }
                    else if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
                    {
                        var na = (Array)a.Clone();
                        for (int i = 0; i < na.Length; i++)
                            if (na.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) na.SetValue(m, i);
                        f.SetValue(c, na);
                    }
                    else if (v is System.Collections.IList list && v.GetType().IsGenericType
                        && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]))
                    {
                        var nl = (System.Collections.IList)Activator.CreateInstance(v.GetType());
                        foreach (object e in list) nl.Add(e is Object eo && map.TryGetValue(eo, out Object m) ? m : e);
                        f.SetValue(c, nl);
                    }
                }
        }

        // Continuations of async methods run on the frame's thread, in order.
        sealed class FrameContext : SynchronizationContext
        {
            readonly Queue<KeyValuePair<SendOrPostCallback, object>> queue = new Queue<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue) queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }

            public override void Send(SendOrPostCallback d, object state) { d(state); }

            internal void Drain()
            {
                while (true)
                {
                    KeyValuePair<SendOrPostCallback, object> item;
                    lock (queue)
                    {
                        if (queue.Count == 0) return;
                        item = queue.Dequeue();
                    }
                    try { item.Key(item.Value); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
