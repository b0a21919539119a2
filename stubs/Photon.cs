// Stand-in for Photon PUN 2, Realtime, Chat and ExitGames.Client.Photon: Photon's cloud is a game server that
// can't be had here. One client in this process, rooms in memory, RPCs and serialization delivered in-process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Fakes connecting, the lobby and joining rooms by flipping static flags and queuing
    /// callbacks. PhotonNetwork.Tick, an Engine frame hook, delivers those callbacks on the next
    /// frame to every enabled MonoBehaviourPunCallbacks. Every sendInterval seconds it also runs
    /// each PhotonView's serialization.
    /// </summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }
    }

    public enum ConnectionProtocol { Udp, Tcp, WebSocket, WebSocketSecure }
    public enum DebugLevel { OFF, ERROR, WARNING, INFO, ALL }
}

namespace Photon.Realtime
{
    using ExitGames.Client.Photon;

    public class Player
    {
        public string NickName = "";
        public bool IsLocal;
        public bool IsMasterClient => Pun.PhotonNetwork.CurrentRoom?.MasterClient == this;
        public override string ToString() => "#" + NickName;
    }

    public class RoomInfo
    {
        public string Name;
        public virtual int PlayerCount { get; set; }
    }

    public class Room : RoomInfo
    {
        public readonly List<Player> Players = new List<Player>();
        public Player MasterClient => Players.FirstOrDefault();
        public override int PlayerCount { get => Players.Count; set { } }
    }

    public class RoomOptions { }
    public class TypedLobby { }

    public class AppSettings
    {
        public string AppIdRealtime, AppIdChat, AppVersion, FixedRegion, Server, ProxyServer;
        public int Port;
        public bool UseNameServer = true, EnableProtocolFallback = true;
        public ConnectionProtocol Protocol;
        public DebugLevel NetworkLogging = DebugLevel.ERROR;
        public bool IsBestRegion => UseNameServer && string.IsNullOrEmpty(FixedRegion);
        public bool IsDefaultNameServer => UseNameServer && string.IsNullOrEmpty(Server);
    }
}

namespace Photon.Chat
{
    using ExitGames.Client.Photon;

    public class ChatAppSettings
    {
        public string AppIdChat, AppVersion, FixedRegion, Server, ProxyServer;
        public ushort Port;
        public bool EnableProtocolFallback;
        public ConnectionProtocol Protocol;
        public DebugLevel NetworkLogging;
    }
}

namespace Photon.Chat.Demo
{
    /// <summary>Stand-in for the demo chat window: shows the channel it is asked to show.</summary>
    public class ChatGui : MonoBehaviour
    {
        public UnityEngine.UI.Text CurrentChannelText;
        public string selectedChannelName;

        public void ShowChannel(string channelName)
        {
            selectedChannelName = channelName;
            CurrentChannelText.text = "Channel: " + channelName;
        }
    }
}

namespace Photon.Pun
{
    public enum RpcTarget { All, Others, MasterClient, AllBuffered, OthersBuffered }

    [AttributeUsage(AttributeTargets.Method)] public class PunRPC : Attribute { }

    public struct PhotonMessageInfo { public Player Sender; }

    public interface IPunObservable { void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info); }

    public class PhotonStream
    {
        readonly List<object> data = new List<object>();
        int next;
        public bool IsWriting { get; internal set; }
        public void SendNext(object value) => data.Add(value);
        public object ReceiveNext() => data[next++];
    }

    public class ServerSettings { public AppSettings AppSettings = new AppSettings(); }

    public class PhotonView : MonoBehaviour
    {
        public Player Owner;
        public Player Controller => Owner;
        public bool IsMine => Owner == PhotonNetwork.LocalPlayer;

        /// <summary>
        /// The target is ignored and the method runs at once on this client, even for Others or
        /// MasterClient, unlike PUN, where Others never runs on the sender.
        /// </summary>
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            foreach (var script in GetComponents())
            {
                var method = script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == methodName && m.IsDefined(typeof(PunRPC)));
                if (method != null) method.Invoke(script, parameters);
            }
        }

        IEnumerable<MonoBehaviour> GetComponents() => gameObject.GetComponentsInChildren<MonoBehaviour>().Where(m => m.GetComponent<PhotonView>() == this);

        /// <summary>One send tick: the owner's copy writes; a copy that another player owns reads what was written.</summary>
        internal void Serialize()
        {
            foreach (var observed in GetComponents().OfType<IPunObservable>())
            {
                var stream = new PhotonStream { IsWriting = true };
                observed.OnPhotonSerializeView(stream, new PhotonMessageInfo { Sender = Owner });
                if (IsMine) continue;
                // A view owned by someone else reads back the values its own scripts have just
                // written, unlike PUN, where such a copy reads what the owner's client sent.
                stream.IsWriting = false;
                observed.OnPhotonSerializeView(stream, new PhotonMessageInfo { Sender = Owner });
            }
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        public PhotonView photonView => GetComponentInParent<PhotonView>();
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
    }

    public static class PhotonNetwork
    {
        public static Player LocalPlayer = new Player { IsLocal = true };
        public static ServerSettings PhotonServerSettings = new ServerSettings();
        public static bool AutomaticallySyncScene;
        public static bool IsConnected { get; private set; }
        public static bool InLobby { get; private set; }
        public static Room CurrentRoom { get; private set; }
        public static bool IsMasterClient => LocalPlayer.IsMasterClient;
        public static Player[] PlayerList => CurrentRoom?.Players.ToArray() ?? new Player[0];
        public static readonly List<Room> rooms = new List<Room>();
        public static float sendInterval = 0.1f;
        static readonly List<Action<MonoBehaviourPunCallbacks>> pending = new List<Action<MonoBehaviourPunCallbacks>>();
        static float nextSend;

        static PhotonNetwork() => Engine.frameHooks.Add(Tick);

        static void Callback(Action<MonoBehaviourPunCallbacks> callback) => pending.Add(callback);

        static void Tick()
        {
            var callbacks = pending.ToList();
            pending.Clear();
            foreach (var callback in callbacks)
                foreach (var target in UnityEngine.Object.FindObjectsOfType<MonoBehaviourPunCallbacks>())
                    if (target.enabled) Engine.Guard(() => callback(target));
            if (Time.time < nextSend) return;
            nextSend = Time.time + sendInterval;
            foreach (var view in UnityEngine.Object.FindObjectsOfType<PhotonView>()) Engine.Guard(view.Serialize);
        }

        /// <summary>Back to a new process's state: the host's and tests' reset.</summary>
        public static void Reset()
        {
            LocalPlayer = new Player { IsLocal = true };
            IsConnected = InLobby = AutomaticallySyncScene = false;
            CurrentRoom = null;
            rooms.Clear();
            pending.Clear();
            nextSend = 0;
        }

        public static bool ConnectUsingSettings()
        {
            if (IsConnected) return false;
            IsConnected = true;
            Callback(c => c.OnConnectedToMaster());
            return true;
        }

        public static bool JoinLobby()
        {
            if (!IsConnected) return false;
            InLobby = true;
            Callback(c => c.OnJoinedLobby());
            Callback(c => c.OnRoomListUpdate(rooms.Cast<RoomInfo>().ToList()));
            return true;
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null, string[] expectedUsers = null)
        {
            if (!IsConnected || CurrentRoom != null || rooms.Any(r => r.Name == roomName)) return false;
            // An empty name becomes Room plus a count, unlike Photon, where the server makes up a
            // unique name.
            var room = new Room { Name = string.IsNullOrEmpty(roomName) ? "Room" + (rooms.Count + 1) : roomName };
            rooms.Add(room);
            Enter(room);
            return true;
        }

        public static bool JoinRoom(string roomName, string[] expectedUsers = null)
        {
            var room = rooms.FirstOrDefault(r => r.Name == roomName);
            if (!IsConnected || CurrentRoom != null || room == null) return false;
            Enter(room);
            return true;
        }

        public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers = null) =>
            JoinRoom(roomName) || CreateRoom(roomName, roomOptions, typedLobby);

        static void Enter(Room room)
        {
            InLobby = false;
            room.Players.Add(LocalPlayer);
            CurrentRoom = room;
            Callback(c => c.OnJoinedRoom());
        }

        /// <summary>For the host: a room of other players, as the lobby would list it.</summary>
        public static Room AddRoom(string roomName, int playerCount)
        {
            var room = new Room { Name = roomName };
            for (int i = 0; i < playerCount; i++) room.Players.Add(new Player { NickName = roomName + "-player" + (i + 1) });
            rooms.Add(room);
            if (InLobby) Callback(c => c.OnRoomListUpdate(rooms.Cast<RoomInfo>().ToList()));
            return room;
        }

        /// <summary>For the host: another player joins the current room.</summary>
        public static Player AddRemotePlayer(string nickName)
        {
            var player = new Player { NickName = nickName };
            CurrentRoom.Players.Add(player);
            return player;
        }

        /// <summary>
        /// group and data are ignored, so data given here never reaches the new object, unlike PUN,
        /// where it can be read from the view's InstantiationData.
        /// </summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null) =>
            InstantiateFor(LocalPlayer, prefabName, position, rotation);

        /// <summary>Instantiate as the given player's client does: the new views belong to that player.</summary>
        public static GameObject InstantiateFor(Player owner, string prefabName, Vector3 position, Quaternion rotation)
        {
            var prefab = Resources.Load<GameObject>(prefabName);
            var views = prefab.GetComponentsInChildren<PhotonView>().ToList();
            foreach (var view in views) view.Owner = owner; // the clone's views are born with their owner
            var clone = UnityEngine.Object.Instantiate(prefab, position, rotation);
            foreach (var view in views) view.Owner = null;
            return clone;
        }

        public static void Destroy(GameObject targetGo) => UnityEngine.Object.Destroy(targetGo);
    }
}
