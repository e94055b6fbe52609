// Stand-in for PUN's PhotonNetwork and its PhotonServerSettings asset: the cloud in this process, with one room
// holding this client (actor 1, master) and the other clients that RemoteClients plays. What this client asks for
// (connect, join, leave, disconnect) happens a frame later, in Tick, and then the MonoBehaviourPunCallbacks
// overrides of the live scene components are called. The engine calls Tick at each frame's end, OnSceneLoaded after
// it builds a scene, and Reset from Engine.Reset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        /// <summary>The code OnJoinRandomFailed gets here: there is no room to join.</summary>
        const short NoRoomToJoin = 1;

        static readonly List<Action> pending = new List<Action>();
        static int localViewCount;
        static bool avatarsPending;
        static ServerSettings settings;

        public static bool IsConnected { get; private set; }
        public static Room CurrentRoom { get; private set; }
        public static Player LocalPlayer { get; private set; }
        public static bool AutomaticallySyncScene { get; set; }

        public static bool InRoom { get { return CurrentRoom != null; } }
        public static bool IsMasterClient { get { return InRoom; } }
        public static Player MasterClient { get { return InRoom ? LocalPlayer : null; } }
        /// <summary>Follows the frame clock.</summary>
        public static double Time { get { return Engine.TimeD; } }

        public static Player[] PlayerList
        {
            get { return InRoom ? CurrentRoom.Players.Values.OrderBy(p => p.ActorNumber).ToArray() : new Player[0]; }
        }
        public static Player[] PlayerListOthers { get { return PlayerList.Where(p => p != LocalPlayer).ToArray(); } }

        /// <summary>Every RPC this client sent, oldest first (each is also printed through Engine.Output).</summary>
        public static readonly List<SentRpc> SentRpcs = new List<SentRpc>();

        /// <summary>Read from PhotonServerSettings.json beside the program ({"AppIdChat": "..."}); no file: empty.</summary>
        public static ServerSettings PhotonServerSettings
        {
            get { return settings ?? (settings = ServerSettings.Load()); }
        }

        static PhotonNetwork() { Reset(); }

        // ---- what this client asks for: applied in Tick ----
        public static bool ConnectUsingSettings()
        {
            if (IsConnected) return false;
            pending.Add(() =>
            {
                if (IsConnected) return;
                IsConnected = true;
                Callbacks(c => c.OnConnectedToMaster());
            });
            return true;
        }

        /// <summary>The only room there is would be this client's own, so outside it this always fails.</summary>
        public static bool JoinRandomRoom()
        {
            if (!ReadyToJoin("JoinRandomRoom")) return false;
            pending.Add(() =>
            {
                if (IsConnected && !InRoom) Callbacks(c => c.OnJoinRandomFailed(NoRoomToJoin, "no open room"));
            });
            return true;
        }

        public static bool CreateRoom(string roomName)
        {
            if (!ReadyToJoin("CreateRoom")) return false;
            pending.Add(() =>
            {
                if (!IsConnected || InRoom) return;
                CurrentRoom = new Room(string.IsNullOrEmpty(roomName) ? "Room" : roomName);
                CurrentRoom.Players[LocalPlayer.ActorNumber] = LocalPlayer;
                Callbacks(c => c.OnJoinedRoom());
            });
            return true;
        }

        /// <summary>mayReturn is not kept: the room forgets this client either way.</summary>
        public static bool LeaveRoom(bool mayReturn)
        {
            if (!InRoom) return false;
            pending.Add(() => { if (InRoom) LeaveNow(); });
            return true;
        }

        public static void Disconnect()
        {
            if (!IsConnected) return;
            pending.Add(() =>
            {
                if (!IsConnected) return;
                if (InRoom) LeaveNow();
                IsConnected = false;
            });
        }

        public static void LoadLevel(string levelName) { SceneManager.LoadScene(levelName); }
        public static void LoadLevel(int levelNumber) { SceneManager.LoadScene(levelNumber); }

        static bool ReadyToJoin(string operation)
        {
            if (IsConnected && !InRoom) return true;
            Debug.LogWarning(operation + " failed: " + (InRoom ? "already in a room" : "not connected"));
            return false;
        }

        /// <summary>Leaving destroys every networked object (all but the scene views) and forgets the other players.</summary>
        static void LeaveNow()
        {
            foreach (PhotonView view in Engine.SceneComponents<PhotonView>())
                if (view.ownerActorNr != 0) UnityEngine.Object.Destroy(view.gameObject);
            RemoteClients.Clear();
            CurrentRoom = null;
        }

        // ---- networked objects ----
        /// <summary>Copies Engine.ResourcePrefabs[prefabName], owned by this client, its views numbered actor*1000+n.</summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
        {
            if (!InRoom)
            {
                Debug.LogError("PhotonNetwork.Instantiate " + prefabName + " failed: not in a room");
                return null;
            }
            int actor = LocalPlayer.ActorNumber;
            GameObject copy = Spawn(prefabName, position, rotation, actor, actor * 1000 + localViewCount + 1);
            if (copy) localViewCount += copy.GetComponentsInChildren<PhotonView>(true).Length;
            if (copy && prefabName == "player" && avatarsPending)
            {
                avatarsPending = false;
                RemoteClients.SpawnAvatars();
            }
            return copy;
        }

        public static void Destroy(PhotonView targetView) { if (targetView) UnityEngine.Object.Destroy(targetView.gameObject); }
        public static void Destroy(GameObject targetGo) { if (targetGo) UnityEngine.Object.Destroy(targetGo); }

        /// <summary>
        /// The prefab's views get the owner and ids just while it is copied, so the copy has them before its Awake.
        /// </summary>
        internal static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int actor, int firstViewId)
        {
            GameObject prefab;
            if (!Engine.ResourcePrefabs.TryGetValue(prefabName, out prefab) || !prefab)
            {
                Debug.LogError("No prefab named '" + prefabName + "' in Engine.ResourcePrefabs");
                return null;
            }
            PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>(true);
            int[] ids = views.Select(v => v.ViewID).ToArray();
            int[] owners = views.Select(v => v.ownerActorNr).ToArray();
            for (int i = 0; i < views.Length; i++)
            {
                views[i].ViewID = firstViewId + i;
                views[i].ownerActorNr = actor;
            }
            try { return UnityEngine.Object.Instantiate(prefab, position, rotation); }
            finally
            {
                for (int i = 0; i < views.Length; i++)
                {
                    views[i].ViewID = ids[i];
                    views[i].ownerActorNr = owners[i];
                }
            }
        }

        internal static Player FindPlayer(int actorNumber)
        {
            if (actorNumber == LocalPlayer.ActorNumber) return LocalPlayer;
            return InRoom ? CurrentRoom.GetPlayer(actorNumber) : null;
        }

        // ---- callbacks and the engine's hooks ----
        internal static void Callbacks(Action<MonoBehaviourPunCallbacks> call)
        {
            foreach (MonoBehaviourPunCallbacks target in Engine.SceneComponents<MonoBehaviourPunCallbacks>())
            {
                if (!target || !target.isActiveAndEnabled) continue;
                try { call(target); }
                catch (Exception e) { Engine.LogException(e); }
            }
        }


        /// <summary>Called by the engine at the end of every frame, before its destroys: what leaving destroys is gone
        /// before any script reads the client as disconnected.</summary>
        internal static void Tick()
        {
            Action[] batch = pending.ToArray();
            pending.Clear();
            foreach (Action action in batch) action();
        }

        /// <summary>Called by the engine after it built a new scene. The other clients run the same scene scripts, so
        /// their avatars spawn again when this client's "player" does (not before, as a remote avatar seen before the
        /// local one would be taken for a player to spectate).</summary>
        internal static void OnSceneLoaded() { avatarsPending = true; }

        /// <summary>Back to the fresh offline state (Engine.Reset calls this).</summary>
        public static void Reset()
        {
            IsConnected = false;
            CurrentRoom = null;
            LocalPlayer = new Player(1, "");
            AutomaticallySyncScene = false;
            pending.Clear();
            SentRpcs.Clear();
            localViewCount = 0;
            avatarsPending = false;
            settings = null;
            RemoteClients.Clear();
        }
    }

    /// <summary>PUN's ServerSettings asset; only AppSettings.AppIdChat is read.</summary>
    public class ServerSettings : UnityEngine.Object
    {
        public AppSettings AppSettings = new AppSettings();

        internal static ServerSettings Load()
        {
            ServerSettings loaded = new ServerSettings();
            loaded.name = "PhotonServerSettings";
            string path = Path.Combine(AppContext.BaseDirectory, "PhotonServerSettings.json");
            if (!File.Exists(path)) return loaded;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    JsonElement id;
                    if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("AppIdChat", out id)
                        && id.ValueKind == JsonValueKind.String)
                        loaded.AppSettings.AppIdChat = id.GetString();
                }
            }
            catch (JsonException e) { Debug.LogWarning("PhotonServerSettings.json: " + e.Message); }
            return loaded;
        }
    }
}
