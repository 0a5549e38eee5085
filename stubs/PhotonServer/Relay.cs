// Stand-in of Photon's cloud: a relay on loopback (environment PHOTON_SERVER as host:port, by
// default 127.0.0.1:5055). It keeps rooms (open, players in join order with IDs from 1, their
// custom properties), tells the clients in the lobby the room list, passes a room's messages on
// between its clients (to one player where the message names it), adding the sender's ID as
// "from", and caches a room's instantiations for those who join later. A message is a line of
// JSON on TCP; the relay reads only what it keeps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;

public class Relay
{
    class Client
    {
        public TcpClient tcp;
        public StreamWriter writer;
        public Room room;
        public int id;
        public JsonObject info;
    }

    class Room
    {
        public string name;
        public bool open = true;
        public int nextId = 1;
        public readonly List<Client> players = new List<Client>();
        public readonly List<JsonObject> instantiated = new List<JsonObject>();
    }

    readonly TcpListener listener;
    readonly List<Client> clients = new List<Client>();
    readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
    readonly TextWriter log;

    public static void Main()
    {
        var relay = new Relay(IPEndPoint.Parse(Environment.GetEnvironmentVariable("PHOTON_SERVER") ?? "127.0.0.1:5055"), Console.Out);
        Console.WriteLine("Photon relay listening on " + relay.Address);
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>Starts listening; who enters and leaves which room goes to log, where one is given.</summary>
    public Relay(IPEndPoint at, TextWriter log = null)
    {
        this.log = log ?? TextWriter.Null;
        listener = new TcpListener(at);
        listener.Start();
        new Thread(Accept) { IsBackground = true }.Start();
    }

    public IPEndPoint Address => (IPEndPoint)listener.LocalEndpoint;

    public void Stop()
    {
        listener.Stop();
        lock (this) foreach (var c in clients) c.tcp.Close();
    }

    void Accept()
    {
        try
        {
            while (true)
            {
                TcpClient tcp = listener.AcceptTcpClient();
                new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
            }
        }
        catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { }
    }

    void Serve(TcpClient tcp)
    {
        var c = new Client { tcp = tcp, writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true } };
        lock (this)
        {
            clients.Add(c);
            Send(c, Lobby());
        }
        try
        {
            var reader = new StreamReader(tcp.GetStream());
            for (string line; (line = reader.ReadLine()) != null;)
                lock (this) Handle(c, JsonNode.Parse(line).AsObject());
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
        lock (this)
        {
            clients.Remove(c);
            Leave(c);
        }
        tcp.Close();
    }

    void Handle(Client c, JsonObject m)
    {
        string op = (string)m["op"];
        if (op == "create" || op == "join")
        {
            if (c.room != null) return;
            rooms.TryGetValue((string)m["room"], out Room r);
            if (op == "create" ? r != null : r == null || !r.open)
            {
                Send(c, new JsonObject { ["op"] = "failed", ["what"] = op });
                return;
            }
            if (r == null) rooms[(string)m["room"]] = r = new Room { name = (string)m["room"] };
            c.room = r;
            c.id = r.nextId++;
            c.info = new JsonObject { ["id"] = c.id, ["name"] = (string)m["name"], ["props"] = m["props"]?.DeepClone() ?? new JsonObject() };
            foreach (var p in r.players) Send(p, new JsonObject { ["op"] = "entered", ["player"] = c.info.DeepClone() });
            r.players.Add(c);
            Send(c, new JsonObject { ["op"] = "joined", ["room"] = r.name, ["open"] = r.open, ["id"] = c.id, ["players"] = new JsonArray(r.players.Select(p => p.info.DeepClone()).ToArray()) });
            foreach (var inst in r.instantiated) Send(c, inst);
            log.WriteLine("room " + r.name + ": " + (string)m["name"] + " in as player " + c.id);
            LobbyChanged();
            return;
        }
        Room room = c.room;
        if (room == null) return;
        m["from"] = c.id;
        switch (op)
        {
            case "props":
                foreach (var e in m["props"].AsObject()) c.info["props"][e.Key] = e.Value?.DeepClone();
                break;
            case "open":
                room.open = (bool)m["open"];
                LobbyChanged();
                break;
            case "inst": room.instantiated.Add(m); break;
            case "destroy": room.instantiated.RemoveAll(i => i["views"].AsArray().Any(v => (int)v == (int)m["view"])); break;
            case "destroyPlayer": room.instantiated.RemoveAll(i => (int)i["from"] == (int)m["id"]); break;
        }
        int? to = (int?)m["to"];
        foreach (var p in room.players)
            if (p != c && (to == null || p.id == to)) Send(p, m);
    }

    void Leave(Client c)
    {
        Room r = c.room;
        if (r == null) return;
        r.players.Remove(c);
        log.WriteLine("room " + r.name + ": player " + c.id + " left");
        r.instantiated.RemoveAll(i => (int)i["from"] == c.id);
        if (r.players.Count == 0) rooms.Remove(r.name);
        foreach (var p in r.players) Send(p, new JsonObject { ["op"] = "left", ["from"] = c.id });
        LobbyChanged();
    }

    JsonObject Lobby() => new JsonObject
    {
        ["op"] = "lobby",
        ["rooms"] = new JsonArray(rooms.Values.Select(r => (JsonNode)new JsonObject { ["name"] = r.name, ["open"] = r.open }).ToArray()),
    };

    void LobbyChanged()
    {
        JsonObject lobby = Lobby();
        foreach (var c in clients.Where(c => c.room == null)) Send(c, lobby);
    }

    static void Send(Client c, JsonObject m)
    {
        try { c.writer.WriteLine(m.ToJsonString()); }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
    }
}
