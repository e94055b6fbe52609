// Stand-in for the Unity editor API (UnityEditor.AssetDatabase over the host's asset list, EditorApplication.delayCall) and for Unity's Terrain, TerrainData, SplatPrototype.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    /// <summary>The project's assets by path ("Assets/Levels/Level 1.prefab"), filled by the host.</summary>
    public static class AssetDatabase
    {
        public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        /// <summary>Host: adds (or replaces) an asset; like Unity, its name becomes the file name.</summary>
        public static void Add(string path, Object asset)
        {
            asset.name = FileName(path);
            Assets[path] = asset;
        }

        public static void CreateAsset(Object asset, string path) { Add(path, asset); }

        /// <summary>
        /// "t:Type" keeps assets of that type or a subclass ("t:Prefab" = a GameObject); other words
        /// must appear in the file name. With folders, only paths under one of them count.
        /// </summary>
        public static string[] FindAssets(string filter, string[] searchInFolders = null)
        {
            string[] words = (filter ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> found = new List<string>();
            foreach (var kv in Assets)
            {
                if (kv.Value == null) continue;
                if (searchInFolders != null && !searchInFolders.Any(f => kv.Key.StartsWith(f.TrimEnd('/') + "/", StringComparison.Ordinal))) continue;
                bool match = true;
                foreach (string w in words)
                {
                    if (w.StartsWith("t:", StringComparison.OrdinalIgnoreCase)) match &= IsOfType(kv.Value, w.Substring(2));
                    else match &= FileName(kv.Key).IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0;
                }
                if (match) found.Add(kv.Key);
            }
            found.Sort(StringComparer.Ordinal);
            return found.Select(Guid).ToArray();
        }

        public static string GUIDToAssetPath(string guid)
        {
            foreach (string path in Assets.Keys)
                if (Guid(path) == guid) return path;
            return "";
        }

        public static T LoadAssetAtPath<T>(string assetPath) where T : Object
        {
            Object asset;
            return assetPath != null && Assets.TryGetValue(assetPath, out asset) ? asset as T : null;
        }

        static bool IsOfType(Object asset, string typeName)
        {
            if (typeName.Equals("Prefab", StringComparison.OrdinalIgnoreCase)) return asset is GameObject;
            for (Type t = asset.GetType(); t != null; t = t.BaseType)
                if (t.Name.Equals(typeName, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        static string FileName(string path)
        {
            string file = path.Substring(path.LastIndexOf('/') + 1);
            int dot = file.LastIndexOf('.');
            return dot > 0 ? file.Substring(0, dot) : file;
        }

        // A stable 32-hex-digit id per path.
        static string Guid(string path)
        {
            // The id is the MD5 of the path, so one path always gives the same id. Unity keeps an
            // asset's GUID in its .meta file, apart from the path, so there the id survives a
            // move.
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(path));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }
    }

    public static class EditorApplication
    {
        public delegate void CallbackFunction();

        /// <summary>Runs once, after the current editor step.</summary>
        public static CallbackFunction delayCall;

        /// <summary>Engine: after each editor step, runs what is queued now; calls queued meanwhile wait for the next step.</summary>
        public static void RunDelayCalls()
        {
            CallbackFunction calls = delayCall;
            delayCall = null;
            if (calls != null) calls();
        }
    }
}

namespace UnityEngine
{
    public class TerrainData : Object
    {
        float[,] heights = new float[0, 0];
        SplatPrototype[] splats = new SplatPrototype[0];

        public Vector3 size;
        public int baseMapResolution;
        public int detailResolution { get; private set; }
        public int detailResolutionPerPatch { get; private set; }

        public int heightmapResolution
        {
            get { return heights.GetLength(0); }
            // Allocates exactly value by value samples. Unity instead rounds the resolution to a
            // power of two plus one within a fixed range.
            set { heights = new float[value, value]; }
        }

        public int heightmapWidth { get { return heights.GetLength(1); } }
        public int heightmapHeight { get { return heights.GetLength(0); } }

        public SplatPrototype[] splatPrototypes
        {
            get { return (SplatPrototype[])splats.Clone(); }
            set { splats = value == null ? new SplatPrototype[0] : (SplatPrototype[])value.Clone(); }
        }

        public void SetDetailResolution(int detailResolution, int resolutionPerPatch)
        {
            this.detailResolution = detailResolution;
            detailResolutionPerPatch = resolutionPerPatch;
        }

        /// <summary>Heights 0..1 of a block, indexed [y, x].</summary>
        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            float[,] result = new float[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    result[y, x] = heights[yBase + y, xBase + x];
            return result;
        }

        public void SetHeights(int xBase, int yBase, float[,] values)
        {
            for (int y = 0; y < values.GetLength(0); y++)
                for (int x = 0; x < values.GetLength(1); x++)
                    heights[yBase + y, xBase + x] = Mathf.Clamp01(values[y, x]);
        }
    }

    public class SplatPrototype
    {
        public Texture2D texture;
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData;

        public static GameObject CreateTerrainGameObject(TerrainData data)
        {
            GameObject go = new GameObject("Terrain");
            // Adds only a Terrain. Unity's CreateTerrainGameObject also adds a TerrainCollider
            // that uses the same data.
            go.AddComponent<Terrain>().terrainData = data;
            return go;
        }
    }
}
