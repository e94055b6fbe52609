// Stand-in for the other players' game clients in the room (the host's join/defeat/rpc commands and the tests play
// them). Public API:
//   Player RemoteClients.Join(string nickName)   a player joins (actor 2, 3, ...; READY and remaining true), its
//                                                avatar spawns (Resources "player", IsMine false, ViewID actor*1000+1)
//                                                near (5*actor, 1, 0)
//   bool Defeat(string nickName)                 its remaining turns false and its avatar is destroyed
//   bool ReceiveRpc(int viewId, string method, params object[] args)
//                                                an RPC from that view's owner runs on that view here; arguments
//                                                are converted (strings too: "x,y,z", "a,b,c", "-", true, enum names)
//   Player Find(string nickName), GameObject Avatar(string nickName)
// After a scene load the avatars of the remote players still in the game (remaining not false) spawn again when this
// client's own "player" spawns there.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public static class RemoteClients
    {
        static readonly Dictionary<int, GameObject> avatars = new Dictionary<int, GameObject>();

        public static Player Join(string nickName)
        {
            Room room = PhotonNetwork.CurrentRoom;
            if (room == null) { Debug.LogWarning("join " + nickName + ": this client is not in a room"); return null; }
            if (Find(nickName) != null) { Debug.LogWarning("join " + nickName + ": already in the room"); return Find(nickName); }
            Player player = new Player(room.nextActorNumber++, nickName);
            player.CustomProperties["READY"] = true;
            player.CustomProperties["remaining"] = true;
            room.Players[player.ActorNumber] = player;
            SpawnAvatar(player);
            return player;
        }

        public static bool Defeat(string nickName)
        {
            Player player = Known(nickName, "defeat");
            if (player == null) return false;
            player.SetCustomProperties(new Hashtable { { "remaining", false } });
            GameObject avatar;
            if (avatars.TryGetValue(player.ActorNumber, out avatar) && avatar) Object.Destroy(avatar);
            avatars.Remove(player.ActorNumber);
            return true;
        }


        public static bool ReceiveRpc(int viewId, string method, params object[] args)
        {
            if (!PhotonNetwork.InRoom) { Debug.LogWarning("rpc " + method + ": this client is not in a room"); return false; }
            PhotonView view = PhotonView.Find(viewId);
            if (!view) { Debug.LogWarning("rpc " + method + ": no view " + viewId); return false; }
            return view.Execute(method, args ?? new object[] { null });
        }

        /// <summary>A remote player in the room by nick name, or null.</summary>
        public static Player Find(string nickName)
        {
            return PhotonNetwork.PlayerListOthers.FirstOrDefault(p => p.NickName == nickName);
        }

        /// <summary>That player's live avatar, or null.</summary>
        public static GameObject Avatar(string nickName)
        {
            Player player = Find(nickName);
            GameObject avatar;
            return player != null && avatars.TryGetValue(player.ActorNumber, out avatar) && avatar ? avatar : null;
        }

        static Player Known(string nickName, string command)
        {
            Player player = Find(nickName);
            if (player == null) Debug.LogWarning(command + ": no player " + nickName + " in the room");
            return player;
        }

        static void SpawnAvatar(Player player)
        {
            GameObject avatar;
            if (avatars.TryGetValue(player.ActorNumber, out avatar) && avatar) return;
            avatar = PhotonNetwork.Spawn("player", new Vector3(5f * player.ActorNumber, 1f, 0f), Quaternion.identity,
                player.ActorNumber, player.ActorNumber * 1000 + 1);
            if (avatar) avatars[player.ActorNumber] = avatar;
        }

        internal static void SpawnAvatars()
        {
            foreach (Player player in PhotonNetwork.PlayerListOthers)
                if (!(player.CustomProperties["remaining"] is bool) || (bool)player.CustomProperties["remaining"])
                    SpawnAvatar(player);
        }

        internal static void Clear() { avatars.Clear(); }
    }
}
