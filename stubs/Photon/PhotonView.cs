// Stand-in for PUN's networked-object pieces: PhotonView (ViewID, Owner, IsMine, Find, RPC), RpcTarget, the PunRPC
// attribute, MonoBehaviourPun, MonoBehaviourPunCallbacks and GetPhotonView(). RPCs run here by reflection, their
// arguments converted to the method's parameter types.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    /// <summary>
    /// Runs RPCs within this process: RPC records and prints each call, then for the All targets
    /// finds the [PunRPC] method of that name by reflection on the view's object, converts the
    /// arguments to its parameter types and calls it. This RpcTarget holds only four of PUN's
    /// targets; PUN's All, Others-free MasterClient, AllViaServer and their kin are absent here, so
    /// code naming them will not compile.
    /// </summary>
    public enum RpcTarget { Others, AllBuffered, OthersBuffered, AllBufferedViaServer }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PunRPC : Attribute { }

    /// <summary>One RPC this client sent (PhotonNetwork.SentRpcs).</summary>
    public sealed class SentRpc
    {
        public readonly int ViewId;
        public readonly string Method;
        public readonly RpcTarget Target;
        public readonly object[] Args;

        public SentRpc(int viewId, string method, RpcTarget target, object[] args)
        {
            ViewId = viewId; Method = method; Target = target; Args = args;
        }

        /// <summary>e.g. `RPC SetRandomSeed -> OthersBuffered (1234) [view 1]`</summary>
        public override string ToString()
        {
            return "RPC " + Method + " -> " + Target + " (" + string.Join(", ", Args.Select(RpcArguments.Format)) + ") [view " + ViewId + "]";
        }
    }

    public class PhotonView : MonoBehaviour
    {
        /// <summary>Scene views are numbered by the host; PhotonNetwork.Instantiate gives actor*1000+n.</summary>
        public int ViewID;
        /// <summary>0 for a scene view (owned by the master client while in a room).</summary>
        internal int ownerActorNr;

        public Player Owner
        {
            get { return ownerActorNr == 0 ? PhotonNetwork.MasterClient : PhotonNetwork.FindPlayer(ownerActorNr); }
        }

        public int OwnerActorNr
        {
            get { Player owner = Owner; return ownerActorNr != 0 ? ownerActorNr : owner == null ? 0 : owner.ActorNumber; }
        }

        /// <summary>True outside a room; in one, when this client owns the view (the master owns scene views).</summary>
        public bool IsMine
        {
            get
            {
                if (!PhotonNetwork.InRoom) return true;
                return ownerActorNr == 0 ? PhotonNetwork.IsMasterClient : ownerActorNr == PhotonNetwork.LocalPlayer.ActorNumber;
            }
        }

        public static PhotonView Find(int viewID)
        {
            return Engine.SceneComponents<PhotonView>().FirstOrDefault(v => v && v.ViewID == viewID);
        }

        /// <summary>Records and prints the RPC; the All... targets run it here too. Outside a room it goes nowhere.</summary>
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (parameters == null) parameters = new object[] { null };
            if (!PhotonNetwork.InRoom)
            {
                Debug.LogWarning("RPC " + methodName + " not sent: not in a room");
                return;
            }
            SentRpc sent = new SentRpc(ViewID, methodName, target, parameters);
            PhotonNetwork.SentRpcs.Add(sent);
            Engine.Output(sent.ToString());
            // Others and OthersBuffered are only recorded and printed here, and no other client's
            // copy of the view runs them. In PUN they reach the other clients in the room.
            bool runsHere = target == RpcTarget.AllBuffered || target == RpcTarget.AllBufferedViaServer;
            if (runsHere) Execute(methodName, parameters);
        }

        /// <summary>Runs the [PunRPC] method of that name on every MonoBehaviour of this object; false if none ran.</summary>
        internal bool Execute(string methodName, object[] args)
        {
            bool found = false, ran = false;
            foreach (MonoBehaviour target in gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo method = RpcArguments.FindRpc(target.GetType(), methodName, args.Length);
                if (method == null) continue;
                found = true;
                object[] converted;
                try { converted = RpcArguments.Convert(method, args); }
                catch (Exception e)
                {
                    Debug.LogError("RPC " + methodName + " [view " + ViewID + "]: " + e.Message);
                    continue;
                }
                ran = true;
                try
                {
                    System.Collections.IEnumerator routine = method.Invoke(target, converted) as System.Collections.IEnumerator;
                    if (routine != null) target.StartCoroutine(routine);
                }
                catch (TargetInvocationException e) { Engine.LogException(e.InnerException); }
            }
            if (!found) Debug.LogError("RPC method '" + methodName + "' not found on " + gameObject.name + " [view " + ViewID + "]");
            return ran;
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        [NonSerialized] private PhotonView cachedView;

        public PhotonView photonView
        {
            get
            {
                if (cachedView == null) cachedView = GetComponent<PhotonView>();
                return cachedView;
            }
        }
    }

    /// <summary>PhotonNetwork calls these on enabled components of active scene objects.</summary>
    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        /// <summary>
        /// Only these three callbacks exist in this stub. PUN's class has many more, such as
        /// OnJoinedLobby, OnPlayerEnteredRoom and OnDisconnected, and it registers itself for them
        /// in OnEnable. Here PhotonNetwork.Callbacks calls these three on the live scene components
        /// instead.
        /// </summary>
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRandomFailed(short returnCode, string message) { }
    }

    public static class PhotonViewExtensions
    {
        public static PhotonView GetPhotonView(this GameObject gameObject) { return gameObject.GetComponent<PhotonView>(); }
        public static PhotonView GetPhotonView(this Component component) { return component.GetComponent<PhotonView>(); }
    }

    /// <summary>Finding RPC methods, converting their arguments, printing them.</summary>
    internal static class RpcArguments
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>A [PunRPC] method of that name on the class or its bases, any visibility; one taking argCount first.</summary>
        internal static MethodInfo FindRpc(Type type, string name, int argCount)
        {
            List<MethodInfo> found = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.IsDefined(typeof(PunRPC), true)));
            return found.FirstOrDefault(m => m.GetParameters().Length == argCount) ?? found.FirstOrDefault();
        }

        /// <summary>
        /// Unlike PUN, which calls an RPC only when the sent arguments already match the parameter
        /// types, this stub converts them. Strings are parsed, numbers and enums are converted to
        /// each other, Vector2 and Vector3 become each other, and arrays are converted element by
        /// element. A call PUN would refuse can therefore run here.
        /// </summary>
        internal static object[] Convert(MethodInfo method, object[] args)
        {
            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length != args.Length)
                throw new ArgumentException(method.Name + " takes " + parameters.Length + " arguments, got " + args.Length);
            object[] converted = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                try { converted[i] = To(args[i], parameters[i].ParameterType); }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is OverflowException)
                {
                    throw new ArgumentException("argument " + (i + 1) + " (" + parameters[i].Name + "): cannot make a "
                        + parameters[i].ParameterType.Name + " of '" + Format(args[i]) + "'");
                }
            }
            return converted;
        }

        /// <summary>An enum passes as its number, numbers convert to each other, Vector2/Vector3 to each other, arrays element-wise.</summary>
        internal static object To(object value, Type type)
        {
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            if (value is string) return Parse(((string)value).Trim(), type);
            if (value is Enum) value = System.Convert.ToInt64(value, Inv);
            if (type.IsEnum) return Enum.ToObject(type, System.Convert.ToInt64(value, Inv));
            if (type.IsArray && value is Array)
            {
                Array source = (Array)value;
                Array result = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++) result.SetValue(To(source.GetValue(i), type.GetElementType()), i);
                return result;
            }
            if (type == typeof(Vector3) && value is Vector2) { Vector2 v = (Vector2)value; return new Vector3(v.x, v.y, 0f); }
            if (type == typeof(Vector2) && value is Vector3) { Vector3 v = (Vector3)value; return new Vector2(v.x, v.y); }
            return System.Convert.ChangeType(value, type, Inv);
        }

        /// <summary>The host's words: "x,y,z" a vector, "a,b,c" an array ("-" an empty one), true/false, enums by name or number.</summary>
        static object Parse(string text, Type type)
        {
            if (type == typeof(string) || type == typeof(object)) return text;
            if (type.IsArray)
            {
                string[] parts = text == "-" || text == "" ? new string[0] : text.Split(',');
                Array result = Array.CreateInstance(type.GetElementType(), parts.Length);
                for (int i = 0; i < parts.Length; i++) result.SetValue(Parse(parts[i].Trim(), type.GetElementType()), i);
                return result;
            }
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(bool)) return bool.Parse(text);
            if (type == typeof(Vector3) || type == typeof(Vector2))
            {
                float[] f = text.Trim('(', ')').Split(',').Select(p => float.Parse(p.Trim(), Inv)).ToArray();
                if (f.Length < 2 || f.Length > 3) throw new FormatException();
                if (type == typeof(Vector2)) return new Vector2(f[0], f[1]);
                return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0f);
            }
            return System.Convert.ChangeType(text, type, Inv);
        }

        internal static string Format(object value)
        {
            if (value == null) return "null";
            if (value is string) return (string)value;
            if (value is Array) return "[" + string.Join(", ", ((Array)value).Cast<object>().Select(Format)) + "]";
            if (value is float) return ((float)value).ToString("0.###", Inv);
            if (value is double) return ((double)value).ToString("0.###", Inv);
            if (value is IFormattable) return ((IFormattable)value).ToString(null, Inv);
            return value.ToString();
        }
    }
}
