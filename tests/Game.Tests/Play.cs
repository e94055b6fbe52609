// Test helpers: each test starts the host fresh (engine, network and the scripts' statics), then types the
// host's commands and reads what it printed and what the scenes hold.
using System.Collections.Generic;
using System.Linq;
using Host;
using Photon.Pun;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public abstract class Play
    {
        protected readonly List<string> Lines = new List<string>();

        protected void Start(string scene = "Launcher", bool edit = false)
        {
            Program.Start(scene, edit);
            Engine.Output = Lines.Add;
        }

        protected void Run(params string[] commands)
        {
            foreach (string command in commands) Commands.Run(command);
        }

        /// <summary>From the Launcher: join a room, Bob joins, Start, and the drop 20 s later has landed.</summary>
        protected void StartMatchWithBob()
        {
            Start();
            Run("click Join", "frames 5", "join Bob", "click Start", "frames 3", "wait 26");
        }

        protected static GameObject Find(string name) { return (GameObject)Commands.FindObject(name); }

        /// <summary>This client's player.</summary>
        protected static PlayerBase Me
        {
            get
            {
                return GameObject.FindGameObjectsWithTag("Player").Select(p => p.GetComponent<PlayerBase>())
                    .FirstOrDefault(p => !PhotonNetwork.InRoom || p.photonView.IsMine);
            }
        }

        protected int Count(string text) { return Lines.Count(l => l.Contains(text)); }
    }
}
