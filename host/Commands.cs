// The host's input commands (README lists them): frames and time, keys and axes, pointer events on the UI,
// the other clients, scenes and the editor, and `show` for what the player sees.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Photon.Pun;
using UnityEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Run splits each input line into words and Execute dispatches on the first word: stepping
    /// frames, driving input, sending pointer events, acting as other clients, loading scenes,
    /// setting members, selecting and printing what is on screen. Set and select both find their
    /// target through FindObject, and Set reaches members by reflection through Member, with Parse
    /// turning the trailing text into the member's type. Inspect, Properties, Private and Format
    /// together build the printed inspector view of the selection. Bad arguments that throw one of
    /// the caught exception types are reported as output, so the read loop in Program keeps going.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// Numbers are parsed and printed with the invariant culture, so "0.5" reads the same
        /// whatever the machine's locale is.
        /// </summary>
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static void Run(string line)
        {
            // Words split at spaces; "a name with spaces" in double quotes is one word.
            string[] w = System.Text.RegularExpressions.Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
            // An empty line gives no words, and a first word starting with # marks a comment line,
            // so "# now jump" does nothing.
            if (w.Length == 0 || w[0].StartsWith("#")) return;
            try
            {
                // Execute returns false only for an unknown first word; known commands return true
                // even when they print their own "No ..." message.
                if (!Execute(w)) Engine.Output("Unknown command: " + line.Trim());
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is MissingMemberException)
            {
                // Only these exception types are caught here. A missing argument, such as "frames"
                // with no count, throws IndexOutOfRangeException on w[1] and is reported here. Any
                // other exception propagates out of Run.
                Engine.Output("Cannot do '" + line.Trim() + "': " + e.Message);
            }
        }

        static bool Execute(string[] w)
        {
            switch (w[0])
            {
                case "frames": Frames(int.Parse(w[1])); return true;
                // Seconds are turned into whole frames at the engine's step. With a DeltaTime of
                // 0.02, "wait 0.05" gives 2.5, which Math.Round rounds to the even value, 2.
                case "wait": Frames((int)Math.Round(float.Parse(w[1], Inv) / Engine.DeltaTime)); return true;
                case "press": Input.Press(Key(w[1])); return true;
                case "hold": Input.Hold(Key(w[1])); return true;
                case "release": Input.Release(Key(w[1])); return true;
                // The axis name is every word between the command and the last word, and the last
                // word is the value. For example, "axis Mouse X 0.5" sets "Mouse X" to 0.5.
                case "axis": Input.SetAxis(string.Join(" ", w.Skip(1).Take(w.Length - 2)), float.Parse(w[w.Length - 1], Inv)); return true;
                case "mouse": Input.mousePosition = new Vector3(float.Parse(w[1], Inv), float.Parse(w[2], Inv), 0); return true;
                case "click": return Pointer(w, ExecuteEvents.Click);
                case "enter": return Pointer(w, ExecuteEvents.Enter);
                case "exit": return Pointer(w, ExecuteEvents.Exit);
                case "join": RemoteClients.Join(Rest(w, 1)); return true;
                case "defeat": if (!RemoteClients.Defeat(Rest(w, 1))) Engine.Output("No player named " + Rest(w, 1)); return true;
                // The arguments after the view id and method name are passed on as raw strings,
                // with no conversion.
                case "rpc": RemoteClients.ReceiveRpc(int.Parse(w[1]), w[2], w.Skip(3).Cast<object>().ToArray()); return true;
                case "scene": Engine.LoadSceneNow(Rest(w, 1)); return true;
                case "edit": Engine.EditMode = true; Engine.LoadSceneNow(Engine.ActiveScene); return true;
                case "play": Engine.EnterPlayMode(); Engine.Output("Play mode"); return true;
                case "set": Set(w); return true;
                // The as cast gives null when the name resolves to an asset that isn't a
                // GameObject, so Inspect then prints "Selected nothing".
                case "select": Engine.Selected = FindObject(w[1]) as GameObject; Inspect(Engine.Selected); return true;
                case "show": Show(); return true;
                default: return false;
            }
        }

        /// <summary>
        /// A count of zero or less steps nothing.
        /// </summary>
        static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(); }

        static string Rest(string[] w, int from) { return string.Join(" ", w.Skip(from)); }

        /// <summary>
        /// Key names are matched ignoring case, so "space" gives KeyCode.Space. An unknown name
        /// throws ArgumentException, which Run reports.
        /// </summary>
        static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

        static bool Pointer(string[] w, Func<GameObject, bool> send)
        {
            string name = Rest(w, 1);
            // Unlike FindObject, inactive objects are skipped here, and the first active object
            // with that exact name gets the event.
            GameObject target = Engine.SceneComponents<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name && g.activeInHierarchy);
            if (!target) Engine.Output("No active UI object named " + name);
            else send(target);
            return true;
        }

        /// <summary>A scene object by name (inactive ones too), else an asset by path or by file name.</summary>
        public static UnityEngine.Object FindObject(string name)
        {
            // A scene object wins over an asset with the same name, and inactive scene objects
            // count too.
            GameObject g = Engine.SceneComponents<Transform>().Select(t => t.gameObject).FirstOrDefault(x => x.name == name);
            if (g) return g;
            // An asset matches by its full path or by its file name without the extension, so
            // "Llama" finds "Assets/Prefabs/Llama.prefab". If several assets share a name, the
            // first in enumeration order wins.
            foreach (KeyValuePair<string, UnityEngine.Object> a in AssetDatabase.Assets)
                if (a.Key == name || System.IO.Path.GetFileNameWithoutExtension(a.Key) == name) return a.Value;
            return null;
        }

        static void Set(string[] w)
        {
            UnityEngine.Object obj = FindObject(w[1]);
            if (obj == null) { Engine.Output("No object named " + w[1]); return; }
            object target = obj;
            // For a GameObject, w[2] is a component's short type name and w[3] is a dotted member
            // path. For example, "set player PlayerBase refreshRate 3" sets that field. For an
            // asset, w[2] and w[3] are joined into the path.
            string path = w[3];
            if (obj is GameObject g)
            {
                target = g.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == w[2]);
                if (target == null) { Engine.Output(w[1] + " has no " + w[2]); return; }
            }
            else path = w[2] + "." + w[3];
            string[] parts = path.Split('.');
            object holder = target;
            // Each part but the last is read to reach the object that holds the final member.
            for (int i = 0; i < parts.Length - 1; i++) holder = Member(holder, parts[i]).Get();
            var member = Member(holder, parts[parts.Length - 1]);
            // The value is every word from the fifth on, joined by spaces.
            member.Set(Parse(Rest(w, 4), member.Type));
            // Only components are revalidated after the change; for assets this step is skipped.
            if (target is Component c) Engine.Validate(c);
            Engine.Output(w[1] + " " + w[2] + " " + w[3] + " = " + Rest(w, 4));
        }

        /// <summary>
        /// Fields are tried before properties, public or not. With these flags, private members
        /// declared on a base class are not found.
        /// </summary>
        static (Func<object> Get, Action<object> Set, Type Type) Member(object holder, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            FieldInfo f = holder.GetType().GetField(name, flags);
            if (f != null) return (() => f.GetValue(holder), v => f.SetValue(holder, v), f.FieldType);
            PropertyInfo p = holder.GetType().GetProperty(name, flags);
            if (p != null) return (() => p.GetValue(holder), v => p.SetValue(holder, v), p.PropertyType);
            throw new MissingMemberException(holder.GetType().Name + " has no " + name);
        }

        public static object Parse(string text, Type type)
        {
            // The local function splits a comma list into numbers, so "1,2,3" becomes Vector3(1,
            // 2, 3). Too few numbers throws IndexOutOfRangeException, which Run reports.
            float[] n() { return text.Split(',').Select(s => float.Parse(s, Inv)).ToArray(); }
            if (type == typeof(string)) return text;
            if (type == typeof(bool)) return bool.Parse(text);
            if (type == typeof(int)) return int.Parse(text);
            if (type == typeof(float)) return float.Parse(text, Inv);
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(Vector3)) { float[] v = n(); return new Vector3(v[0], v[1], v[2]); }
            if (type == typeof(Vector2)) { float[] v = n(); return new Vector2(v[0], v[1]); }
            // A Color given three numbers gets an alpha of 1.
            if (type == typeof(Color)) { float[] v = n(); return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1f); }
            // Object references are looked up by name through FindObject. A miss returns null,
            // which then gets assigned.
            if (typeof(UnityEngine.Object).IsAssignableFrom(type)) return FindObject(text);
            throw new ArgumentException("cannot set a " + type.Name);
        }

        /// <summary>The inspector of the selection: its transform, then each component's serialized fields.</summary>
        static void Inspect(GameObject g)
        {
            if (!g) { Engine.Output("Selected nothing"); return; }
            Transform t = g.transform;
            Engine.Output("Selected " + g.name + (g.activeSelf ? "" : " (inactive)") + ": position " + t.position + ", rotation " + t.eulerAngles + ", scale " + t.localScale
                + ", children [" + string.Join(", ", t.Cast<Transform>().Select(c => c.name)) + "]");
            foreach (Component c in g.GetComponents<Component>().Where(c => !(c is Transform)))
            {
                // Only public fields or fields marked [SerializeField] are listed, skipping
                // hideFlags.
                List<string> values = c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.Name != "hideFlags").Select(f => f.Name + " " + Format(f.GetValue(c), 0)).ToList();
                if (c is Graphic graphic) values.Add("color " + graphic.color);
                if (c is Animator anim)
                    values.Add("parameters {" + string.Join(", ", new[] { "floats", "ints", "bools" }.Select(n => (IDictionary)Private(anim, n))
                        .SelectMany(d => d.Keys.Cast<object>().Select(k => k + " " + Format(d[k], 0)))) + "}");
                if (c is Terrain terrain && terrain.terrainData != null)
                {
                    TerrainData d = terrain.terrainData;
                    // The heightmap is flattened so that only its lowest and highest heights are
                    // printed.
                    float[] heights = d.GetHeights(0, 0, d.heightmapWidth, d.heightmapHeight).Cast<float>().ToArray();
                    values.Add("heightmap " + d.heightmapWidth + " x " + d.heightmapHeight + ", heights " + heights.Min().ToString(Inv) + " to " + heights.Max().ToString(Inv)
                        + ", textures " + Format(d.splatPrototypes.Select(s => s.texture), 0));
                }
                if (c is Renderer r)
                {
                    values.Add("materials [" + string.Join(", ", r.sharedMaterials.Select(Properties)) + "]");
                    for (int i = 0; i < r.sharedMaterials.Length; i++)
                    {
                        MaterialPropertyBlock block = new MaterialPropertyBlock();
                        r.GetPropertyBlock(block, i);
                        // Property blocks are reported only when they are not empty, and only
                        // their _Color.
                        if (!block.isEmpty) values.Add("block " + i + " _Color " + block.GetColor("_Color"));
                    }
                }
                Engine.Output("  " + c.GetType().Name + ": " + string.Join(", ", values));
            }
        }

        /// <summary>A material as its inspector shows it: its name, then each property set on it.</summary>
        static string Properties(Material m)
        {
            if (!m) return "None";
            object store = Private(m, "props");
            // The names and values lists run in parallel, so names[i] is the name of values[i].
            IList names = (IList)Private(store, "names"), values = (IList)Private(store, "values");
            return m.name + " {" + string.Join(", ", Enumerable.Range(0, names.Count).Select(i => names[i] + " " + Format(values[i], 0))) + "}";
        }

        /// <summary>State a stand-in keeps to itself that Unity's inspector shows (animator parameters, material properties).</summary>
        static object Private(object holder, string field)
        {
            return holder.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(holder);
        }

        static string Format(object v, int depth)
        {
            // A destroyed Unity object compares as false and prints as None, just like null.
            if (v == null || (v is UnityEngine.Object o && !o)) return "None";
            if (v is UnityEngine.Object named) return named.name;
            // Strings and all value types, including Vector3 and Color, print through
            // Convert.ToString. Because strings are handled here, the IEnumerable case below never
            // splits a string into its characters.
            if (v is string || v.GetType().IsPrimitive || v.GetType().IsEnum || v.GetType().IsValueType) return Convert.ToString(v, Inv);
            if (v is IEnumerable list) return "[" + string.Join(", ", list.Cast<object>().Select(x => Format(x, depth + 1))) + "]";
            // Objects are expanded into their public fields at depths 0 and 1 only; deeper ones
            // print just their type name.
            if (depth > 1) return v.GetType().Name;
            return "{" + string.Join(", ", v.GetType().GetFields().Select(f => f.Name + " " + Format(f.GetValue(v), depth + 1))) + "}";
        }

        static void Show()
        {
            foreach (GameObject g in Engine.SceneComponents<Transform>().Select(t => t.gameObject).Where(x => x.activeInHierarchy))
            {
                // Only enabled texts that are not empty, on objects active in the hierarchy, are
                // printed.
                foreach (Text t in g.GetComponents<Text>()) if (t.enabled && t.text != "") Engine.Output(g.name + ": " + t.text);
                foreach (TMPro.TMP_Text t in g.GetComponents<TMPro.TMP_Text>()) if (t.enabled && t.text != "") Engine.Output(g.name + ": " + t.text);
            }
            foreach (GameObject p in GameObject.FindGameObjectsWithTag("Player"))
            {
                PhotonView view = p.GetComponent<PhotonView>();
                // The owner suffix appears only inside a room, for a view that has an owner; the
                // local player's own view prints as "me".
                string owner = PhotonNetwork.InRoom && view && view.Owner != null ? " (" + (view.IsMine ? "me" : view.Owner.NickName) + ")" : "";
                Engine.Output("Player " + p.name + owner + " at " + p.transform.position);
            }
        }
    }
}
