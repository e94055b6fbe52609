// The start: does Unity's part. Loads a scene as the editor would, then reads one command a line from
// standard input and prints what the player would see. `dotnet run --project host -- [Scene] [--edit]`
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = args.FirstOrDefault(a => !a.StartsWith("--")) ?? "Launcher";
            Start(scene, args.Contains("--edit"));
            string line;
            while ((line = Console.In.ReadLine()) != null)
                Commands.Run(line);
            return 0;
        }

        /// <summary>A fresh engine and network, the assets loaded and the scene opened (play, or the editor).</summary>
        public static void Start(string scene, bool edit)
        {
            UnityEngine.Engine.Reset();
            ResetStatics();
            Assets.Load();
            UnityEngine.Engine.SceneBuilder = Scenes.Build;
            UnityEngine.Engine.EditMode = edit;
            if (Array.IndexOf(UnityEngine.Engine.ScenesInBuild, scene) < 0)
            {
                Console.WriteLine("No scene named " + scene + "; scenes: " + string.Join(", ", UnityEngine.Engine.ScenesInBuild));
                scene = "Launcher";
            }
            UnityEngine.Engine.LoadSceneNow(scene);
        }

        static Dictionary<FieldInfo, object> statics;

        /// <summary>The scripts' static fields as a new run of the game has them (kept from the first start).</summary>
        static void ResetStatics()
        {
            IEnumerable<FieldInfo> fields = typeof(PlayerBase).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && !f.IsInitOnly);
            if (statics == null) statics = fields.ToDictionary(f => f, f => f.GetValue(null));
            else foreach (KeyValuePair<FieldInfo, object> kv in statics) kv.Key.SetValue(null, kv.Value);
        }
    }
}
