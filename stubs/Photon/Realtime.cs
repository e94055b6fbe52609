// Stand-in for Photon Realtime's room model and ExitGames' Hashtable: Player, Room, AppSettings, Hashtable.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's property table: a missing key reads null; Add throws on a key already there.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object value; return TryGetValue(key, out value) ? value : null; }
            set { base[key] = value; }
        }
    }
}

namespace Photon.Realtime
{
    public class Player
    {
        public int ActorNumber { get; private set; }
        public string NickName { get; set; }
        public Hashtable CustomProperties { get; set; }

        internal Player(int actorNumber, string nickName)
        {
            ActorNumber = actorNumber;
            NickName = nickName;
            CustomProperties = new Hashtable();
        }

        /// <summary>Merges the given properties into CustomProperties (a null value removes the key).</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null) return false;
            Merge(CustomProperties, propertiesToSet);
            return true;
        }

        internal static Hashtable Merge(Hashtable into, Hashtable changes)
        {
            Hashtable changed = new Hashtable();
            foreach (KeyValuePair<object, object> pair in changes.ToList())   // changes may be `into` itself
            {
                if (pair.Value == null) into.Remove(pair.Key);
                else into[pair.Key] = pair.Value;
                changed[pair.Key] = pair.Value;
            }
            return changed;
        }

        public override string ToString() { return "#" + ActorNumber + " '" + NickName + "'"; }
    }

    public class Room
    {
        internal int nextActorNumber = 2;

        public string Name { get; private set; }
        public Dictionary<int, Player> Players { get; private set; }
        public Hashtable CustomProperties { get; set; }

        internal Room(string name)
        {
            Name = name;
            Players = new Dictionary<int, Player>();
            CustomProperties = new Hashtable();
        }

        public Player GetPlayer(int actorNumber)
        {
            Player player;
            return Players.TryGetValue(actorNumber, out player) ? player : null;
        }

        /// <summary>Merges the given properties into CustomProperties (a null value removes the key).</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null) return false;
            Player.Merge(CustomProperties, propertiesToSet);
            return true;
        }
    }

    [Serializable]
    public class AppSettings
    {
        public string AppIdChat = "";
    }
}
