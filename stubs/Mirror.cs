// Stand-in for Mirror networking: host mode in one process, with no transport. The host's copy of an object is the
// server's, so commands and ClientRpcs are plain calls; a remote client's command is delivered by calling it on its
// object. SyncVar hooks run once a frame for the fields that changed, as on a client receiving the update.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { public string hook; }
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientCallbackAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SceneAttribute : Attribute { }

    // A client's connection on the server: the host's own is local, the others are the remote players.
    public class NetworkConnection
    {
        public NetworkIdentity identity;
        public readonly string address;
        internal readonly bool isLocal;

        internal NetworkConnection(string address, bool isLocal)
        {
            this.address = address;
            this.isLocal = isLocal;
        }
    }

    public class NetworkIdentity : MonoBehaviour
    {
        internal NetworkConnection owner;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkConnection connectionToClient { get { return GetComponent<NetworkIdentity>()?.owner; } }
        public bool isServer { get { return NetworkServer.active; } }
        public bool isClient { get { return NetworkClient.active; } }
        public bool hasAuthority { get { return connectionToClient != null && connectionToClient.isLocal; } }
        public bool isLocalPlayer { get { return hasAuthority && connectionToClient.identity == GetComponent<NetworkIdentity>(); } }

        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnStartAuthority() { }
    }

    public class NetworkTransform : NetworkBehaviour { }

    public class NetworkAnimator : NetworkBehaviour
    {
        public void SetTrigger(string name) { GetComponent<Animator>().SetTrigger(name); }
    }

    public static class NetworkClient
    {
        public static bool active;
    }

    public static class NetworkTime
    {
        public static double localTime { get { return Time.timeAsDouble; } }
    }

    public static class NetworkServer
    {
        public static bool active;
        static readonly Dictionary<(NetworkBehaviour, FieldInfo), object> syncVars = new Dictionary<(NetworkBehaviour, FieldInfo), object>();

        static IEnumerable<FieldInfo> HookedFields(Type type)
        {
            for (; type != typeof(NetworkBehaviour); type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.GetCustomAttribute<SyncVarAttribute>()?.hook != null) { yield return f; }
                }
            }
        }

        // Every client sees the object: OnStartClient, then OnStartAuthority where the owner is the host's own connection.
        public static void Spawn(GameObject obj, NetworkConnection ownerConnection = null)
        {
            obj.GetComponent<NetworkIdentity>().owner = ownerConnection;
            var behaviours = obj.GetComponents<NetworkBehaviour>();
            foreach (var b in behaviours)
            {
                foreach (var f in HookedFields(b.GetType())) { syncVars[(b, f)] = f.GetValue(b); }
            }
            foreach (var b in behaviours) { b.OnStartClient(); }
            if (ownerConnection != null && ownerConnection.isLocal) { foreach (var b in behaviours) { b.OnStartAuthority(); } }
        }

        public static void AddPlayerForConnection(NetworkConnection conn, GameObject player)
        {
            conn.identity = player.GetComponent<NetworkIdentity>();
            Spawn(player, conn);
        }

        public static void ReplacePlayerForConnection(NetworkConnection conn, GameObject player, bool keepAuthority = false)
        {
            if (conn.identity != null && !keepAuthority) { conn.identity.owner = null; }
            AddPlayerForConnection(conn, player);
        }

        public static void Destroy(GameObject obj)
        {
            foreach (var b in obj.GetComponents<NetworkBehaviour>())
            {
                b.OnStopClient();
                foreach (var key in syncVars.Keys.Where(k => k.Item1 == b).ToList()) { syncVars.Remove(key); }
            }
            UnityEngine.Object.Destroy(obj);
        }

        internal static void UpdateSyncVars()
        {
            foreach (var pair in syncVars.ToList())
            {
                var (b, f) = pair.Key;
                object value = f.GetValue(b);
                if (b.gameObject.destroyed || Equals(value, pair.Value)) { continue; }
                syncVars[pair.Key] = value;
                // A hook runs here only when this pass finds a changed value, once per frame with
                // the old and new values. Mirror instead calls the hook on the host inside the
                // SyncVar setter, so a value changed and restored within one frame fires a hook
                // there but none here.
                Component.Method(b.GetType(), f.GetCustomAttribute<SyncVarAttribute>().hook).Invoke(b, new[] { pair.Value, value });
            }
        }

        internal static void Reset()
        {
            active = NetworkClient.active = false;
            syncVars.Clear();
            NetworkManager.singleton = null;
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public GameObject playerPrefab;

        void Awake()
        {
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        public void StartHost()
        {
            NetworkServer.active = NetworkClient.active = true;
            OnServerAddPlayer(new NetworkConnection("localhost", true));
        }

        // The transport's part: a remote client connects from its address, or drops.
        public NetworkConnection Connect(string address)
        {
            var conn = new NetworkConnection(address, false);
            OnServerAddPlayer(conn);
            return conn;
        }

        public void Disconnect(NetworkConnection conn) { OnServerDisconnect(conn); }

        public virtual void OnServerAddPlayer(NetworkConnection conn) { NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab)); }

        public virtual void OnServerDisconnect(NetworkConnection conn)
        {
            // Only the player object is destroyed here, whereas Mirror's default also destroys the
            // other objects the connection owns.
            if (conn.identity != null) { NetworkServer.Destroy(conn.identity.gameObject); }
        }

        public virtual void OnStopServer() { }

        /// <summary>
        /// Here the scene loads at once on the host alone, whereas Mirror's loads it asynchronously
        /// and tells every client to change scene.
        /// </summary>
        public virtual void ServerChangeScene(string newSceneName) { SceneManager.LoadScene(newSceneName); }
    }
}
