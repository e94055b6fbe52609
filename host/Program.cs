// The start: does Unity's part. Loads a scene as the editor would, then reads one command a line from
// standard input and prints what the player would see. `dotnet run --project host -- [Scene] [--edit]`
using System;
using System.IO;
using System.Linq;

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
            Assets.Load();
            UnityEngine.Engine.SceneBuilder = Scenes.Build;
            UnityEngine.Engine.EditMode = edit;
            if (Array.IndexOf(UnityEngine.Engine.ScenesInBuild, scene) < 0)
            {
                Console.WriteLine("No scene named " + scene + "; scenes: " + string.Join(", ", UnityEngine.Engine.ScenesInBuild));
                scene = "Launcher";
            }
            UnityEngine.Engine.LoadSceneNow(scene);
            UnityEngine.Engine.Output("Scene " + scene + (edit ? " (editor)" : "") + " loaded");
        }
    }
}
