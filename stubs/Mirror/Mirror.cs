// Stand-in for the Mirror networking library: one process that is host, server and local client at once, no sockets.
// With no weaver, calling a Command or ClientRpc runs its body at once, which is what a host does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Mirror
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        /// <summary>
        /// Stored but never read here, whereas Mirror refuses a command from a client without
        /// authority over the object unless this is false.
        /// </summary>
        public bool requiresAuthority = true;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientAttribute : Attribute
    {
    }

    /// <summary>
    /// Only a marker here: Mirror's weaver makes a [Server] method return early with a warning when
    /// no server is active, and this stub checks nothing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ServerAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientCallbackAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    public class NetworkConnectionToClient
    {
        public readonly HashSet<GameObject> clientOwnedObjects = new HashSet<GameObject>();
    }

    public static class NetworkClient
    {
        public static bool active { get; internal set; }
    }

    public static class NetworkTime
    {
        public static double time => Time.time;
    }

    public static class NetworkServer
    {
        public static bool active { get; internal set; }
        internal static NetworkConnectionToClient localConnection;

        internal static List<NetworkBehaviour> Behaviours(GameObject obj) => obj.Tree().SelectMany(g => g.components.OfType<NetworkBehaviour>()).ToList();

        // The object's behaviours become spawned on server and client, with authority when a connection owns them.
        public static void Spawn(GameObject obj, NetworkConnectionToClient ownerConnection = null)
        {
            var behaviours = Behaviours(obj);
            foreach (var b in behaviours)
            {
                b.spawned = true;
                b.connectionToClient = ownerConnection;
                b.synced = b.SyncVars().Select(f => f.GetValue(b)).ToArray();
            }
            ownerConnection?.clientOwnedObjects.Add(obj);
            behaviours.ForEach(b => b.OnStartServer());
            if (ownerConnection != null)
            {
                behaviours.ForEach(b => b.OnStartAuthority());
            }
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        internal bool spawned, localPlayer;
        internal object[] synced;

        public bool isServer => spawned && NetworkServer.active;
        public bool isClient => spawned && NetworkClient.active;
        public bool isLocalPlayer => localPlayer;
        public bool hasAuthority => connectionToClient != null;
        public NetworkConnectionToClient connectionToClient { get; internal set; }

        public virtual void OnStartServer()
        {
        }

        public virtual void OnStartAuthority()
        {
        }

        public virtual void OnStartLocalPlayer()
        {
        }

        public virtual void OnStopClient()
        {
        }

        internal FieldInfo[] SyncVars() => GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => f.IsDefined(typeof(SyncVarAttribute))).ToArray();

        // After each frame's updates, a changed [SyncVar] calls its hook with the old and the new value.
        internal override void AfterUpdate()
        {
            if (!spawned)
            {
                return;
            }
            var fields = SyncVars();
            for (int i = 0; i < fields.Length; i++)
            {
                var (old, now) = (synced[i], fields[i].GetValue(this));
                if (!Equals(old, now))
                {
                    synced[i] = now;
                    var hook = fields[i].GetCustomAttribute<SyncVarAttribute>().hook;
                    if (hook != null)
                    {
                        Engine.Send(this, hook, old, now);
                    }
                }
            }
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public GameObject playerPrefab;
        GameObject player;

        // Spawns the network objects already in the scene, then the host's player.
        public void StartHost()
        {
            NetworkServer.active = NetworkClient.active = true;
            NetworkServer.localConnection = new NetworkConnectionToClient();
            foreach (var go in Engine.objects.Where(g => g.transform.parent == null && NetworkServer.Behaviours(g).Any()).ToList())
            {
                NetworkServer.Spawn(go);
            }
            player = Instantiate(playerPrefab, playerPrefab.transform.position, playerPrefab.transform.rotation);
            var behaviours = NetworkServer.Behaviours(player);
            behaviours.ForEach(b => b.localPlayer = true);
            NetworkServer.Spawn(player, NetworkServer.localConnection);
            behaviours.ForEach(b => b.OnStartLocalPlayer());
        }

        public void StopHost()
        {
            foreach (var b in Engine.objects.SelectMany(g => g.components.OfType<NetworkBehaviour>()).Where(b => b.spawned).ToList())
            {
                b.OnStopClient();
            }
            Engine.DestroyNow(player);
            NetworkServer.active = NetworkClient.active = false;
        }
    }
}
