// Stand-in for the Unity player loop: scenes, frames, the lifecycle messages, coroutines, Instantiate's deep copy
// with Unity's serialization defaults, destruction, and the editor's messages. The host drives it frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        public const float DeltaTime = 1f / 60f;
        public static double TimeD;
        public static float Time { get { return (float)TimeD; } }
        public static int FrameCount;
        public static bool EditMode;
        public static GameObject Selected;
        public static string[] ScenesInBuild = { "Launcher", "GameIsland", "Tutorial Island" };
        public static Action<string> SceneBuilder;
        public static Dictionary<string, GameObject> ResourcePrefabs = new Dictionary<string, GameObject>();
        public static Action<string> Output = Console.WriteLine;
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static string ActiveScene = "";
        internal static bool BuildingAssets;

        static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Component owner, double at, Action action)> invokes = new List<(Component, double, Action)>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static string pendingScene;
        static bool loading;

        public static void Reset()
        {
            foreach (GameObject g in all.ToArray()) g.destroyed = true;
            all.Clear(); found.Clear(); Version++; coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear(); Exceptions.Clear();
            TimeD = 0; FrameCount = 0; EditMode = false; Selected = null; pendingScene = null; loading = false;
            ActiveScene = ""; ResourcePrefabs.Clear(); Output = Console.WriteLine;
            Input.Reset();
            UnityEditor.EditorApplication.delayCall = null;
            Physics.Reset();
            Photon.Pun.PhotonNetwork.Reset();
        }

        /// <summary>Everything created inside the block is an asset (a prefab): outside the scene, no messages.</summary>
        public static void BuildAssets(Action build)
        {
            bool was = BuildingAssets;
            BuildingAssets = true;
            try { build(); } finally { BuildingAssets = was; }
        }

        /// <summary>Bumped whenever objects, components, parents, activity or enabled states change: the finds' lists are kept until then.</summary>
        internal static int Version;
        static readonly Dictionary<Type, (int version, object list)> found = new Dictionary<Type, (int, object)>();

        internal static void Register(GameObject g) { all.Add(g); Version++; }
        internal static void MoveToEnd(GameObject g) { if (all.Remove(g)) all.Add(g); Version++; }

        internal static List<GameObject> SceneObjects()
        {
            return Kept(() => all.Where(g => g.InScene).ToList());
        }

        static List<T> Kept<T>(Func<List<T>> make)
        {
            if (found.TryGetValue(typeof(T), out var kept) && kept.version == Version) return (List<T>)kept.list;
            List<T> list = make();
            found[typeof(T)] = (Version, list);
            return list;
        }
        internal static IEnumerable<GameObject> AssetObjects() { return all.Where(g => !g.destroyed && g.Root.isAsset).ToList(); }

        public static List<T> SceneComponents<T>()
        {
            return Kept(() => SceneObjects().SelectMany(g => g.components.ToArray()).Where(c => !c.destroyed).OfType<T>().ToList());
        }

        public static void Invoke(Component owner, float delaySeconds, Action action) { invokes.Add((owner, TimeD + delaySeconds, action)); }

        // ---- scenes ----
        public static void LoadScene(string name) { pendingScene = name; }

        public static void LoadSceneNow(string name)
        {
            pendingScene = null;
            foreach (GameObject g in SceneObjects().Where(g => g.transform.parent == null)) DestroyNow(g);
            ActiveScene = name;
            loading = true;
            try { SceneBuilder(name); } finally { loading = false; }
            foreach (GameObject g in SceneObjects())
                foreach (Component c in g.components.ToArray())
                    if (c is Behaviour b && g.activeInHierarchy && Live(b)) Wake(b);
            Output("Scene " + name + (EditMode ? " (editor)" : "") + " loaded");
            if (EditMode) ValidateAll();
            else Photon.Pun.PhotonNetwork.OnSceneLoaded();
        }

        public static void EnterPlayMode()
        {
            EditMode = false;
            foreach (Behaviour b in SceneComponents<Behaviour>())
                if (b.gameObject.activeInHierarchy) Wake(b);
        }

        public static void ValidateAll()
        {
            foreach (MonoBehaviour m in SceneComponents<MonoBehaviour>()) if (!m.destroyed) Call(m, "OnValidate", null);
        }

        public static void Validate(Object obj)
        {
            GameObject g = obj as GameObject ?? ((Component)obj).gameObject;
            foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToArray())
                if (!m.destroyed && (obj == g || obj == m)) Call(m, "OnValidate", null);
        }

        // ---- the frame ----
        public static void Step()
        {
            FrameCount++;
            TimeD += DeltaTime;
            Input.BeginFrame();
            if (EditMode)
            {
                RunBehaviours("Start", "Update");
                foreach (MonoBehaviour m in SceneComponents<MonoBehaviour>()) if (!m.destroyed) Call(m, "OnDrawGizmos", null);
                if (Selected)
                    foreach (MonoBehaviour m in Selected.GetComponents<MonoBehaviour>()) Call(m, "OnDrawGizmosSelected", null);
                FlushDestroy();
                UnityEditor.EditorApplication.RunDelayCalls();
                return;
            }
            RunBehaviours("Start", null);
            Physics.Simulate();
            RunBehaviours(null, "Update");
            RunCoroutines();
            RunInvokes();
            RunBehaviours(null, "LateUpdate");
            Photon.Pun.PhotonNetwork.Tick();
            FlushDestroy();
            if (pendingScene != null) LoadSceneNow(pendingScene);
        }

        static bool Live(Behaviour b) { return !EditMode || b.GetType().IsDefined(typeof(ExecuteInEditMode), true); }

        static void RunBehaviours(string startMessage, string message)
        {
            foreach (MonoBehaviour m in SceneComponents<MonoBehaviour>())
            {
                if (m.destroyed || !m.awoken || !m.isActiveAndEnabled || !Live(m)) continue;
                if (startMessage != null && !m.started) { m.started = true; Call(m, startMessage, null); }
                if (message != null && m.started) Call(m, message, null);
            }
        }

        internal static void Added(Component c)
        {
            if (c is Behaviour b && !loading && c.gameObject.InScene && c.gameObject.activeInHierarchy && Live(b)) Wake(b);
        }

        static void Wake(Behaviour b)
        {
            if (!b.awoken) { b.awoken = true; if (b is MonoBehaviour m) Call(m, "Awake", null); }
            if (b.enabled && !b.enableCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enableCalled = true;
                if (b is MonoBehaviour m2) Call(m2, "OnEnable", null);
            }
        }

        static void Sleep(Behaviour b)
        {
            if (!b.enableCalled) return;
            b.enableCalled = false;
            if (b is MonoBehaviour m) Call(m, "OnDisable", null);
        }

        internal static void ActivationChanged(GameObject g, List<Behaviour> before)
        {
            Version++;
            foreach (Behaviour b in g.AllBehaviours().ToList())
            {
                bool now = b.gameObject.activeInHierarchy;
                if (before.Contains(b) && !now) { Sleep(b); StopOwnCoroutines(b); }
                else if (!before.Contains(b) && now && g.InScene && !loading && Live(b)) Wake(b);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            Version++;
            if (!b.enabled) Sleep(b);
            else if (b.gameObject.activeInHierarchy && b.gameObject.InScene && !loading && Live(b)) Wake(b);
        }

        /// <summary>Sends a message the way Unity does: found by name on the class and its bases, any visibility.</summary>
        public static object Call(MonoBehaviour m, string name, object[] args)
        {
            MethodInfo method = FindMethod(m.GetType(), name);
            if (method == null) return null;
            object[] callArgs = method.GetParameters().Length == 0 ? null : args;
            if (method.GetParameters().Length > 0 && (args == null || args.Length != method.GetParameters().Length)) return null;
            try
            {
                object result = method.Invoke(m, callArgs);
                if (result is IEnumerator routine && (name == "Start" || name == "Awake" || name == "OnEnable")) StartCoroutine(m, routine);
                return result;
            }
            catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name);
                if (found != null) break;
            }
            methods[(type, name)] = found;
            return found;
        }

        public static void LogException(Exception e)
        {
            Exceptions.Add(e);
            string at = (e.StackTrace ?? "").Split('\n').FirstOrDefault()?.Trim();
            Output(e.GetType().Name + ": " + e.Message + " " + at);
        }

        // ---- coroutines and timers ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("StartCoroutine on " + owner.name + ": the object is not active, so the routine does not run");
                co.done = true;
                return co;
            }
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void StopOwnCoroutines(Behaviour b)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == b) co.done = true;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.done = true; return; }
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitFor = y;
                co.yieldedFrame = FrameCount;
                if (y is WaitForSeconds w) co.resumeAt = TimeD + w.seconds;
                else if (y is WaitForSecondsRealtime r) co.resumeAt = TimeD + r.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            if (co.waitFor is WaitForSeconds || co.waitFor is WaitForSecondsRealtime) return TimeD >= co.resumeAt - 1e-6;
            if (co.waitFor is Coroutine other) return other.done;
            return FrameCount > co.yieldedFrame;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (Ready(co)) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.Where(i => TimeD >= i.at - 1e-6).ToList())
            {
                invokes.Remove(inv);
                if (inv.owner == null || inv.owner) { try { inv.action(); } catch (Exception e) { LogException(e); } }
            }
        }

        // ---- destruction ----
        internal static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            if (t > 0) invokes.Add((null, TimeD + t, () => DestroyNow(obj)));
            else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        static void FlushDestroy()
        {
            while (pendingDestroy.Count > 0)
            {
                Object o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            Version++;
            if (obj is GameObject g)
            {
                List<GameObject> tree = new List<GameObject>();
                Flatten(g, tree);
                foreach (GameObject x in tree)
                    foreach (Component c in x.components.ToArray()) if (c is Behaviour b) Sleep(b);
                foreach (GameObject x in tree)
                    foreach (Component c in x.components.ToArray()) if (c is MonoBehaviour m && m.awoken) Call(m, "OnDestroy", null);
                if (g.transform.parent != null) g.transform.parent.Children.Remove(g.transform);
                foreach (GameObject x in tree)
                {
                    foreach (Component c in x.components) { c.destroyed = true; if (!(c is Transform)) c.OnRemoved(); }
                    x.destroyed = true;
                    all.Remove(x);
                }
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is Behaviour b) Sleep(b);
                if (c is MonoBehaviour m && m.awoken) Call(m, "OnDestroy", null);
                c.destroyed = true;
                c.OnRemoved();
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Flatten(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (Transform t in g.transform.Children) Flatten(t.gameObject, into);
        }

        // ---- Instantiate: the deep copy ----
        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            bool wasLoading = loading, wasAssets = BuildingAssets;
            loading = true;
            BuildingAssets = parent == null ? wasAssets : parent.gameObject.Root.isAsset;
            GameObject copy;
            try
            {
                copy = CopyTree(source, map);
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                    if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
                copy.name = source.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, false);
                if (placed)
                {
                    copy.transform.position = position;
                    copy.transform.rotation = rotation;
                }
                foreach (Component c in map.Values.OfType<Component>())
                {
                    FillSerializedDefaults(c);
                    c.OnCreated();
                }
            }
            finally { loading = wasLoading; BuildingAssets = wasAssets; Version++; }
            if (!loading && copy.InScene)
                foreach (Behaviour b in copy.AllBehaviours().ToList())
                    if (b.gameObject.activeInHierarchy && Live(b)) Wake(b);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.hideFlags = source.hideFlags;
            if (!source.activeSelf) copy.SetActive(false);
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.owner = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.Children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static bool IsStub(Type t) { return t.Assembly == typeof(Engine).Assembly; }

        static IEnumerable<FieldInfo> Fields(Type type, Type stopAt)
        {
            for (Type t = type; t != null && t != stopAt && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && (IsStub(t) || IsSerialized(f))) yield return f;
        }

        static bool IsSerialized(FieldInfo f)
        {
            return (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && SerializableType(f.FieldType);
        }

        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !IsCollection(t.GetElementType()) && SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return !IsCollection(t.GetGenericArguments()[0]) && SerializableType(t.GetGenericArguments()[0]);
            if (t.IsValueType) return IsStub(t) || t.IsDefined(typeof(SerializableAttribute), false);
            return !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        static bool IsCollection(Type t) { return t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)); }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType(), typeof(Component)))
                f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type t = v.GetType();
            if (t.IsValueType || v is string || depth > 8 || v is Delegate) return v;
            if (v is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) list.Add(CopyValue(item, map, depth + 1));
                return list;
            }
            if (!t.IsDefined(typeof(SerializableAttribute), false)) return v;
            object inst = RuntimeHelpers.GetUninitializedObject(t);
            foreach (FieldInfo f in Fields(t, typeof(object)))
                f.SetValue(inst, CopyValue(f.GetValue(v), map, depth + 1));
            return inst;
        }

        /// <summary>Unity's serializer never leaves a serialized List, array or [Serializable] class field null.</summary>
        internal static void FillSerializedDefaults(object target, int depth = 0)
        {
            if (depth > 6) return;
            Type type = target.GetType();
            if (IsStub(type) && target is Component) return;
            foreach (FieldInfo f in Fields(type, target is Component ? typeof(Component) : typeof(object)))
            {
                if (IsStub(f.DeclaringType) || f.FieldType.IsValueType || f.FieldType == typeof(string) || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                object value = f.GetValue(target);
                if (value == null)
                {
                    Type ft = f.FieldType;
                    if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.GetConstructor(Type.EmptyTypes) != null) value = Activator.CreateInstance(ft);
                    else value = RuntimeHelpers.GetUninitializedObject(ft);
                    f.SetValue(target, value);
                }
                if (!IsCollection(f.FieldType)) FillSerializedDefaults(value, depth + 1);
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Always the fixed 1/60 second step, unlike Unity, where deltaTime is measured anew each
        /// frame and scaled by Time.timeScale.
        /// </summary>
        public static float deltaTime { get { return Engine.DeltaTime; } }
        /// <summary>
        /// Fixed at the same 1/60 second and read-only in this stub, unlike Unity, where
        /// fixedDeltaTime defaults to 0.02 seconds and can be set.
        /// </summary>
        public static float fixedDeltaTime { get { return Engine.DeltaTime; } }
        /// <summary>
        /// Counts only the simulated steps (FrameCount times 1/60). It does not follow a clock as
        /// Unity's Time.time does.
        /// </summary>
        public static float time { get { return Engine.Time; } }
        /// <summary>
        /// Has no Time.timeScale to ignore, so it always equals time here, unlike Unity, where
        /// unscaledTime and time part when timeScale is not 1.
        /// </summary>
        public static float unscaledTime { get { return Engine.Time; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Output(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Engine.Output("Warning: " + message); }
        public static void LogError(object message) { Engine.Output("Error: " + message); }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        /// <summary>
        /// Plain fields with no effect in this stub, unlike Unity, where setting Cursor.visible or
        /// Cursor.lockState shows, hides or locks the system cursor.
        /// </summary>
        public static bool visible = true;
        public static CursorLockMode lockState = CursorLockMode.None;
    }

    public struct LayerMask
    {
        /// <summary>
        /// Layer names come from this fixed table, unlike Unity, which reads them from the
        /// project's tag and layer settings, so a layer added in a project is unknown here and
        /// gives -1.
        /// </summary>
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Environment", "Level Editor" };
        public int value;
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName) is int i && i >= 0 && layerName != "" ? i : -1; }
    }

    public static class Resources
    {
        /// <summary>Scene objects first (inactive ones too), then the loaded assets.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Engine.SceneObjects().Concat(Engine.AssetObjects()).SelectMany(g => g.components).Where(c => !c.destroyed).OfType<T>().ToArray();
        }
    }

    public static class Gizmos
    {
        public static Color color;
        /// <summary>
        /// An empty body: nothing is drawn, unlike Unity, which draws a wire sphere in the Scene
        /// view while gizmos are being drawn.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public bool IsValid() { return name != null; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.ActiveScene };
        }

        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(Engine.ScenesInBuild[sceneBuildIndex]); }
    }
}
