// Stand-in of the Photon Unity Networking client (PUN), the types the game's scripts use, in
// the global namespace as PUN has them. It talks to the relay in stubs/PhotonServer (the stand-in
// of Photon's cloud) over TCP, a line of JSON a message, and handles what arrived once a frame,
// before the scripts run (Engine.BeforeFrame). A request (connect, create, join) is answered by
// the next frame: that frame waits for its reply.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using UnityEngine;

public enum PeerState { Uninitialized, Connecting, Connected, Disconnecting, Disconnected, JoinedLobby, Joining, Joined, Leaving }
public enum PhotonTargets { All, Others, MasterClient }

public class PhotonViewID
{
    public int ID { get; }
    public PhotonPlayer owner { get; }
    public PhotonViewID(int id, PhotonPlayer owner) { ID = id; this.owner = owner; }
}

public class PhotonPlayer
{
    public int ID { get; internal set; }
    public string name { get; internal set; }
    public bool isLocal { get; }
    public Hashtable customProperties { get; } = new Hashtable();
    public bool isMasterClient => PhotonNetwork.masterClient == this;
    public PhotonPlayer(int id, string name, bool isLocal) { ID = id; this.name = name; this.isLocal = isLocal; }
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        foreach (DictionaryEntry e in propertiesToSet) customProperties[e.Key] = e.Value;
        if (isLocal && PhotonNetwork.room != null)
            PhotonNetwork.Send(new JsonObject { ["op"] = "props", ["props"] = Wire.Table(propertiesToSet) });
    }
}

public class PhotonMessageInfo
{
    public PhotonPlayer sender;
    public PhotonMessageInfo(PhotonPlayer sender) { this.sender = sender; }
}

public class PhotonStream
{
    internal readonly List<object> values;
    int next;
    public bool isWriting { get; }
    internal PhotonStream(bool writing, List<object> values) { isWriting = writing; this.values = values; }
    public void SendNext(object obj) => values.Add(obj);
    public object ReceiveNext() => next < values.Count ? values[next++] : null;
}

public class RoomInfo
{
    public string name { get; protected set; }
    public bool open { get; protected internal set; }
    internal RoomInfo(string name, bool open) { this.name = name; this.open = open; }
}

public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal Room(string name, bool open) : base(name, open) { }
    public new bool open
    {
        get => base.open;
        set
        {
            if (base.open != value) PhotonNetwork.Send(new JsonObject { ["op"] = "open", ["open"] = value });
            base.open = value;
        }
    }
    public int playerCount => players.Count;
}

public class PhotonView : MonoBehaviour
{
    public Component observed;
    /// <summary>Given by Instantiate; a scene's views keep the one their scene gives them.</summary>
    public PhotonViewID viewID { get; set; }
    internal int group;
    public PhotonPlayer owner => viewID?.owner;
    public bool isMine => owner == null || owner == PhotonNetwork.player;
    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters) =>
        PhotonNetwork.RPC(this, methodName, targetPlayer, parameters);
}

public static class PhotonNetwork
{
    /// <summary>One connection to the relay: its socket, and the messages its reader thread queued.</summary>
    class Link
    {
        public readonly TcpClient tcp = new TcpClient();
        public StreamWriter writer;
        public readonly BlockingCollection<JsonObject> inbox = new BlockingCollection<JsonObject>();
    }

    static Link link;
    static PeerState state = PeerState.Disconnected;
    static int awaiting;
    static RoomInfo[] rooms = new RoomInfo[0];
    static Room current;
    static int lastView;
    static readonly HashSet<int> muted = new HashSet<int>();

    public static bool connected => state == PeerState.JoinedLobby || state == PeerState.Joining || state == PeerState.Joined;
    public static PeerState connectionStateDetailed => state;
    public static PhotonPlayer player { get; } = new PhotonPlayer(-1, "", true);
    public static PhotonPlayer masterClient => current?.players.OrderBy(p => p.ID).FirstOrDefault();
    public static PhotonPlayer[] playerList => current?.players.ToArray() ?? new PhotonPlayer[0];
    public static string playerName { get => player.name; set => player.name = value; }
    public static Room room => current;
    public static int sendRate { get; set; }
    public static int sendRateOnSerialize { get; set; }

    /// <summary>The relay's address: environment PHOTON_SERVER as host:port, by default 127.0.0.1:5055.</summary>
    public static IPEndPoint ServerAddress => IPEndPoint.Parse(Environment.GetEnvironmentVariable("PHOTON_SERVER") ?? "127.0.0.1:5055");

    public static void ConnectUsingSettings(string gameVersion)
    {
        Disconnect();
        var l = link = new Link();
        IPEndPoint at = ServerAddress;
        state = PeerState.Connecting;
        awaiting = 1;
        Engine.BeforeFrame -= Service;
        Engine.BeforeFrame += Service;
        Task.Run(() =>
        {
            try
            {
                l.tcp.Connect(at);
                l.writer = new StreamWriter(l.tcp.GetStream()) { AutoFlush = true };
                var reader = new StreamReader(l.tcp.GetStream());
                for (string line; (line = reader.ReadLine()) != null;) l.inbox.Add(JsonNode.Parse(line).AsObject());
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) { }
            l.inbox.Add(new JsonObject { ["op"] = "closed" });
        });
    }

    public static void Disconnect()
    {
        link?.tcp.Close();
        link = null;
        current = null;
        rooms = new RoomInfo[0];
        awaiting = 0;
        state = PeerState.Disconnected;
        player.ID = -1;
    }

    public static RoomInfo[] GetRoomList() => rooms;
    public static void CreateRoom(string roomName) => Enter("create", roomName);
    public static void JoinRoom(RoomInfo listedRoom) => Enter("join", listedRoom.name);

    static void Enter(string op, string roomName)
    {
        if (state != PeerState.JoinedLobby) return;
        state = PeerState.Joining;
        awaiting++;
        Send(new JsonObject { ["op"] = op, ["room"] = roomName, ["name"] = player.name, ["props"] = Wire.Table(player.customProperties) });
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        var ids = new JsonArray();
        GameObject go = Spawn(prefabName, position, rotation, group, player, i =>
        {
            do lastView = lastView % 999 + 1; while (View(player.ID * 1000 + lastView) != null);
            ids.Add(player.ID * 1000 + lastView);
            return player.ID * 1000 + lastView;
        });
        if (go != null && !muted.Contains(group))
            Send(new JsonObject { ["op"] = "inst", ["prefab"] = prefabName, ["pos"] = Wire.Encode(position), ["rot"] = Wire.Encode(rotation), ["group"] = group, ["views"] = ids });
        return go;
    }

    /// <summary>Clones a prefab from Resources; its views get their IDs and owner before its Awake.</summary>
    static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int group, PhotonPlayer owner, Func<int, int> viewID)
    {
        UnityEngine.Object prefab = Resources.Load(prefabName);
        if (prefab == null)
        {
            Debug.Log("PhotonNetwork: no prefab named " + prefabName + " in Resources");
            return null;
        }
        var go = (GameObject)Engine.Clone(prefab, position, rotation, root =>
        {
            PhotonView[] views = root.GetComponentsInChildren<PhotonView>();
            for (int i = 0; i < views.Length; i++)
            {
                views[i].viewID = new PhotonViewID(viewID(i), owner);
                views[i].group = group;
            }
        });
        var info = new PhotonMessageInfo(owner);
        foreach (var mb in go.GetComponents<MonoBehaviour>()) Engine.Call(mb, "OnPhotonInstantiate", info);
        return go;
    }

    public static void Destroy(GameObject go)
    {
        PhotonView view = go.GetComponent<PhotonView>();
        if (view?.viewID != null) Send(new JsonObject { ["op"] = "destroy", ["view"] = view.viewID.ID });
        UnityEngine.Object.Destroy(go);
    }

    public static void DestroyPlayerObjects(PhotonPlayer player)
    {
        Send(new JsonObject { ["op"] = "destroyPlayer", ["id"] = player.ID });
        DestroyOwned(player);
    }

    static void DestroyOwned(PhotonPlayer owner)
    {
        foreach (var view in Views().Where(v => v.owner != null && v.owner == owner)) UnityEngine.Object.Destroy(view.gameObject);
    }

    /// <summary>All runs the method here at once and on the others; a player: on that player's client.</summary>
    public static void RPC(PhotonView view, string methodName, PhotonTargets target, params object[] parameters)
    {
        SendRPC(view, methodName, null, parameters);
        Invoke(view, methodName, parameters);
    }

    public static void RPC(PhotonView view, string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (targetPlayer == player) Invoke(view, methodName, parameters);
        else SendRPC(view, methodName, targetPlayer, parameters);
    }

    static void SendRPC(PhotonView view, string method, PhotonPlayer to, object[] args)
    {
        if (muted.Contains(view.group)) return;
        var m = new JsonObject { ["op"] = "rpc", ["view"] = view.viewID?.ID ?? 0, ["method"] = method, ["args"] = new JsonArray(args.Select(Wire.Encode).ToArray()) };
        if (to != null) m["to"] = to.ID;
        Send(m);
    }

    /// <summary>Runs the method on the view's scripts that mark it [RPC] (not VehicleController's plain GotHit beside NetworkVehicle's).</summary>
    static void Invoke(PhotonView view, string method, object[] args)
    {
        foreach (var mb in view.GetComponents<MonoBehaviour>())
            if (mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Any(m => m.Name == method && m.IsDefined(typeof(UnityEngine.RPC), true)))
                Engine.Call(mb, method, args);
    }

    public static void SetSendingEnabled(int group, bool enabled)
    {
        if (enabled) muted.Remove(group);
        else muted.Add(group);
    }

    internal static void Send(JsonObject message)
    {
        try { link?.writer?.WriteLine(message.ToJsonString()); }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
    }

    static IEnumerable<PhotonView> Views() => Engine.Objects.SelectMany(g => g.GetComponents<PhotonView>());
    static PhotonView View(int id) => Views().FirstOrDefault(v => (v.viewID?.ID ?? 0) == id);
    internal static PhotonPlayer Player(int id) => current?.players.FirstOrDefault(p => p.ID == id);

    // ---- once a frame: what arrived, then the owner's observed components to the others

    static void Service()
    {
        Link l = link;
        DateTime until = DateTime.UtcNow.AddSeconds(2);
        while (l != null && link == l && l.inbox.TryTake(out JsonObject m, awaiting > 0 ? Math.Max(0, (int)(until - DateTime.UtcNow).TotalMilliseconds) : 0))
            Handle(m);
        if (state != PeerState.Joined) return;
        foreach (var view in Views().Where(v => v.observed != null && v.owner == player && !muted.Contains(v.group)).ToList())
        {
            var stream = new PhotonStream(true, new List<object>());
            Engine.Call(view.observed, "OnPhotonSerializeView", stream, new PhotonMessageInfo(player));
            if (stream.values.Count > 0)
                Send(new JsonObject { ["op"] = "ser", ["view"] = view.viewID.ID, ["values"] = new JsonArray(stream.values.Select(Wire.Encode).ToArray()) });
        }
    }

    static void Handle(JsonObject m)
    {
        PhotonPlayer from = Player((int?)m["from"] ?? 0);
        PhotonView view = m["view"] == null ? null : View((int)m["view"]);
        switch ((string)m["op"])
        {
            case "lobby":
                rooms = m["rooms"].AsArray().Select(r => new RoomInfo((string)r["name"], (bool)r["open"])).ToArray();
                if (state == PeerState.Connecting) { state = PeerState.JoinedLobby; awaiting--; }
                break;
            case "joined":
                current = new Room((string)m["room"], (bool)m["open"]);
                player.ID = (int)m["id"];
                foreach (var p in m["players"].AsArray()) AddPlayer(p);
                state = PeerState.Joined;
                awaiting--;
                break;
            case "failed":
                state = PeerState.JoinedLobby;
                awaiting--;
                Engine.Broadcast((string)m["what"] == "create" ? "OnPhotonCreateRoomFailed" : "OnPhotonJoinRoomFailed");
                break;
            case "entered": Engine.Broadcast("OnPhotonPlayerConnected", AddPlayer(m["player"])); break;
            case "left": current.players.Remove(from); break;
            case "props": Wire.Merge(from?.customProperties, m["props"]); break;
            case "open": ((RoomInfo)current).open = (bool)m["open"]; break;
            case "inst":
                var ids = m["views"].AsArray();
                Spawn((string)m["prefab"], (Vector3)Wire.Decode(m["pos"]), (Quaternion)Wire.Decode(m["rot"]), (int)m["group"], from, i => (int)ids[i]);
                break;
            case "destroy": if (view != null) UnityEngine.Object.Destroy(view.gameObject); break;
            case "destroyPlayer": DestroyOwned(Player((int)m["id"])); break;
            case "rpc": if (view != null) Invoke(view, (string)m["method"], m["args"].AsArray().Select(Wire.Decode).ToArray()); break;
            case "ser":
                if (view?.observed != null)
                    Engine.Call(view.observed, "OnPhotonSerializeView", new PhotonStream(false, m["values"].AsArray().Select(Wire.Decode).ToList()), new PhotonMessageInfo(from));
                break;
            case "closed":
                bool trying = state == PeerState.Connecting;
                Disconnect();
                if (trying) Debug.Log("PhotonNetwork: no server answers at " + ServerAddress);
                break;
        }
    }

    static PhotonPlayer AddPlayer(JsonNode p)
    {
        int id = (int)p["id"];
        PhotonPlayer added = id == player.ID ? player : new PhotonPlayer(id, (string)p["name"], false);
        if (added != player) Wire.Merge(added.customProperties, p["props"]);
        current.players.Add(added);
        return added;
    }
}

/// <summary>Values on the wire: int, bool and string as JSON has them; float, Vector3, Quaternion,
/// PhotonPlayer (by ID) and Hashtable as an object with one tagged member.</summary>
static class Wire
{
    public static JsonNode Encode(object v) => v switch
    {
        null => null,
        int i => i,
        bool b => b,
        string s => s,
        float f => new JsonObject { ["f"] = f },
        Vector3 a => new JsonObject { ["v"] = new JsonArray(a.x, a.y, a.z) },
        Quaternion q => new JsonObject { ["q"] = new JsonArray(q.x, q.y, q.z, q.w) },
        PhotonPlayer p => new JsonObject { ["p"] = p.ID },
        Hashtable h => new JsonObject { ["h"] = Table(h) },
        _ => throw new ArgumentException("PhotonNetwork cannot send a " + v.GetType().Name),
    };

    public static JsonObject Table(Hashtable h)
    {
        var o = new JsonObject();
        foreach (DictionaryEntry e in h) o[e.Key.ToString()] = Encode(e.Value);
        return o;
    }

    public static object Decode(JsonNode n)
    {
        if (n is JsonValue v)
        {
            if (v.TryGetValue(out bool b)) return b;
            if (v.TryGetValue(out string s)) return s;
            return (int)v;
        }
        if (n is not JsonObject o) return null;
        float[] a = (o["v"] ?? o["q"])?.AsArray().Select(x => (float)x).ToArray();
        if (o["f"] != null) return (float)o["f"];
        if (o["v"] != null) return new Vector3(a[0], a[1], a[2]);
        if (o["q"] != null) return new Quaternion(a[0], a[1], a[2], a[3]);
        if (o["p"] != null) return PhotonNetwork.Player((int)o["p"]);
        var h = new Hashtable();
        Merge(h, o["h"]);
        return h;
    }

    public static void Merge(Hashtable into, JsonNode table)
    {
        if (into == null || table == null) return;
        foreach (var e in table.AsObject()) into[e.Key] = Decode(e.Value);
    }
}
