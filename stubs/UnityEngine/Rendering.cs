// Stand-in for Unity's rendering types (no drawing, real state): Renderer kinds, Material, Shader, MaterialPropertyBlock, textures, Light, Camera, ParticleSystem, Animator.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Named shader properties shared by Material and MaterialPropertyBlock (lists, so a copied material gets its own).
    [Serializable]
    internal class PropertyStore
    {
        List<string> names = new List<string>();
        List<object> values = new List<object>();

        public T Get<T>(string name, T fallback) { int i = names.IndexOf(name); return i >= 0 && values[i] is T ? (T)values[i] : fallback; }
        public void Set(string name, object value) { int i = names.IndexOf(name); if (i >= 0) values[i] = value; else { names.Add(name); values.Add(value); } }
        public void Clear() { names.Clear(); values.Clear(); }
        public int Count { get { return names.Count; } }
        public void CopyFrom(PropertyStore other) { names = new List<string>(other.names); values = new List<object>(other.values); }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> registered = new Dictionary<string, Shader>();
        readonly List<string> properties = new List<string>();

        static Shader()
        {
            Register("Standard", "_Color", "_MainTex", "_Glossiness", "_Metallic", "_EmissionColor");
        }

        Shader(string name) { this.name = name; }

        /// <summary>Host: makes a shader known to Find, with the properties its materials have.</summary>
        public static Shader Register(string name, params string[] properties)
        {
            Shader s;
            if (!registered.TryGetValue(name, out s)) { s = new Shader(name); registered[name] = s; }
            s.properties.Clear();
            s.properties.AddRange(properties);
            return s;
        }

        /// <summary>
        /// Finds only names passed to Register, with "Standard" known from the start; Unity looks
        /// among all shaders the project makes available.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader s;
            return name != null && registered.TryGetValue(name, out s) ? s : null;
        }

        public bool HasProperty(string property) { return properties.Contains(property); }
    }

    public class Material : Object
    {
        internal readonly PropertyStore props = new PropertyStore();
        public Shader shader;

        /// <summary>
        /// Only _Color gets a starting value; every other property reads as 0, clear black or null
        /// until it is set, where Unity gives the shader's defaults.
        /// </summary>
        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
            if (shader != null && shader.HasProperty("_Color")) props.Set("_Color", Color.white);
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            props.CopyFrom(source.props);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public bool HasProperty(string name) { return shader != null && shader.HasProperty(name); }
        public float GetFloat(string name) { return props.Get(name, 0f); }
        public void SetFloat(string name, float value) { props.Set(name, value); }
        public Color GetColor(string name) { return props.Get(name, new Color(0, 0, 0, 0)); }
        public void SetColor(string name, Color value) { props.Set(name, value); }
        public Vector4 GetVector(string name) { return props.Get(name, new Vector4(0, 0, 0, 0)); }
        public void SetVector(string name, Vector4 value) { props.Set(name, value); }
        public Texture GetTexture(string name) { return props.Get<Texture>(name, null); }
        public void SetTexture(string name, Texture value) { props.Set(name, value); }
    }

    public class MaterialPropertyBlock
    {
        internal readonly PropertyStore props = new PropertyStore();

        public bool isEmpty { get { return props.Count == 0; } }
        public void Clear() { props.Clear(); }
        public Color GetColor(string name) { return props.Get(name, new Color(0, 0, 0, 0)); }
        public void SetColor(string name, Color value) { props.Set(name, value); }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class RenderTexture : Texture
    {
        public int depth;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] slots = new Material[0];
        [NonSerialized] bool[] owned = new bool[0];  // slot holds this renderer's own copy
        [NonSerialized] Dictionary<int, MaterialPropertyBlock> blocks = new Dictionary<int, MaterialPropertyBlock>();

        public Material sharedMaterial
        {
            get { return slots.Length > 0 ? slots[0] : null; }
            set { if (slots.Length == 0) sharedMaterials = new[] { value }; else { slots[0] = value; Owned()[0] = false; } }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])slots.Clone(); }
            set { slots = value == null ? new Material[0] : (Material[])value.Clone(); owned = new bool[slots.Length]; }
        }

        public Material material
        {
            get { return slots.Length > 0 ? OwnCopy(0) : null; }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get { for (int i = 0; i < slots.Length; i++) OwnCopy(i); return (Material[])slots.Clone(); }
            set { sharedMaterials = value; }
        }

        bool[] Owned()
        {
            if (owned.Length != slots.Length) Array.Resize(ref owned, slots.Length);
            return owned;
        }

        Material OwnCopy(int i)
        {
            if (slots[i] != null && !Owned()[i])
            {
                Material copy = new Material(slots[i]);
                copy.name = slots[i].name + " (Instance)";
                slots[i] = copy;
                owned[i] = true;
            }
            return slots[i];
        }

        /// <summary>World-space box around the mesh (every mesh here is a unit cube) under this transform.</summary>
        public Bounds bounds
        {
            // Sprite, line and skinned renderers get the same cube-shaped box here; Unity measures
            // each one's own geometry.
            get
            {
                Vector3 min = Vector3.zero, max = Vector3.zero;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 p = transform.TransformPoint(new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f));
                    if (i == 0) { min = p; max = p; continue; }
                    min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                    max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock block) { GetPropertyBlock(block, -1); }
        public void SetPropertyBlock(MaterialPropertyBlock block) { SetPropertyBlock(block, -1); }

        /// <summary>Fills block with what was last set for that material index (empty if nothing).</summary>
        public void GetPropertyBlock(MaterialPropertyBlock block, int materialIndex)
        {
            MaterialPropertyBlock kept;
            if (blocks.TryGetValue(materialIndex, out kept)) block.props.CopyFrom(kept.props);
            else block.Clear();
        }

        public void SetPropertyBlock(MaterialPropertyBlock block, int materialIndex)
        {
            if (block == null) { blocks.Remove(materialIndex); return; }
            MaterialPropertyBlock kept = new MaterialPropertyBlock();
            kept.props.CopyFrom(block.props);
            blocks[materialIndex] = kept;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        /// <summary>
        /// Always two points, with no way to change the count; Unity's LineRenderer also starts
        /// with two, but positionCount can change that.
        /// </summary>
        Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length) { Debug.LogError("LineRenderer on " + name + " has no point " + index); return; }
            positions[index] = position;
        }

    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float range = 10f;
    }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public RenderTexture targetTexture;

        /// <summary>The first enabled camera tagged MainCamera on an active scene object.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Engine.SceneComponents<Camera>())
                    if (c && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        /// <summary>
        /// Without a target texture the size is fixed at 1920 by 1080; Unity reports the current
        /// screen's size.
        /// </summary>
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : 1920; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : 1080; } }

        public float aspect { get { return (float)pixelWidth / Math.Max(1, pixelHeight); } }

        /// <summary>A ray from the near plane through a viewport point (0..1 each way).</summary>
        public Ray ViewportPointToRay(Vector3 pos)
        {
            float sx = pos.x * 2f - 1f, sy = pos.y * 2f - 1f;
            Quaternion rot = transform.rotation;
            if (orthographic)
            {
                Vector3 local = new Vector3(sx * orthographicSize * aspect, sy * orthographicSize, nearClipPlane);
                return new Ray(transform.position + rot * local, rot * Vector3.forward);
            }
            float halfH = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 dir = new Vector3(sx * halfH * aspect, sy * halfH, 1f);
            return new Ray(transform.position + rot * (dir * nearClipPlane), rot * dir);
        }
    }

    public class ParticleSystem : Component
    {
        MinMaxGradient startColor = Color.white;

        public MainModule main { get { return new MainModule(this); } }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public MinMaxGradient startColor { get { return system.startColor; } set { system.startColor = value; } }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }
    }

    /// <summary>
    /// Keeps parameters and layer weights. Stands in for the clips' animation events: each entry of
    /// events says "after trigger X, send message M to this object D seconds later".
    /// </summary>
    public class Animator : Behaviour
    {
        [Serializable]
        public class TriggerEvent
        {
            public string trigger;
            public string message;
            public float delay;
        }

        public List<TriggerEvent> events = new List<TriggerEvent>();
        public bool applyRootMotion;
        [NonSerialized] Dictionary<string, float> floats = new Dictionary<string, float>();
        [NonSerialized] Dictionary<string, int> ints = new Dictionary<string, int>();
        [NonSerialized] Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        [NonSerialized] List<string> triggersSet = new List<string>();
        [NonSerialized] HashSet<string> unused = new HashSet<string>();

        /// <summary>Every trigger set so far, in order.</summary>
        public IReadOnlyList<string> TriggersSet { get { return triggersSet; } }

        /// <summary>Host: on a prefab, "after trigger X, send message M after delay seconds"; X may also be "Bool=false"
        /// (or =true): the clip that plays when that bool changes to that value.</summary>
        public void AddEvent(string trigger, string message, float delay = 0.2f)
        {
            events.Add(new TriggerEvent { trigger = trigger, message = message, delay = delay });
        }

        /// <summary>A trigger set again before the frame's animation step uses it is still one trigger.</summary>
        public void SetTrigger(string name)
        {
            triggersSet.Add(name);
            if (!unused.Add(name)) return;
            Engine.Invoke(this, 0f, () => unused.Remove(name));
            SendEvents(name);
        }

        void SendEvents(string name)
        {
            if (!enabled || !gameObject.activeInHierarchy) return;
            foreach (TriggerEvent e in events)
            {
                if (e.trigger != name) continue;
                string message = e.message;
                Engine.Invoke(this, e.delay, () => { if (enabled && gameObject.activeInHierarchy) gameObject.SendMessage(message); });
            }
        }

        public void SetBool(string name, bool value)
        {
            bool changed = GetBool(name) != value;
            bools[name] = value;
            if (changed) SendEvents(name + "=" + (value ? "true" : "false"));
        }
        public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetInteger(string name, int value) { ints[name] = value; }
        public int GetInteger(string name) { int v; return ints.TryGetValue(name, out v) ? v : 0; }

        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }
        /// <summary>
        /// An unset layer reads 1 for layer 0 and 0 for any other. Layer 0 also keeps whatever
        /// weight is set here; in Unity the base layer's weight stays at 1.
        /// </summary>
        public float GetLayerWeight(int layerIndex) { float w; return layerWeights.TryGetValue(layerIndex, out w) ? w : (layerIndex == 0 ? 1f : 0f); }
    }
}
