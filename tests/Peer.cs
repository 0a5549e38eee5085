// Test helpers for network play: a relay in this process on a free port for each test, and the
// other player, a raw client of the relay: lines of JSON to it, and what it passes on, read as it comes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;

/// <summary>A test with its own relay; the game's hosts find it through PHOTON_SERVER.</summary>
public abstract class WithRelay : IDisposable
{
    protected readonly Relay relay = new Relay(new IPEndPoint(IPAddress.Loopback, 0));

    protected WithRelay() => Environment.SetEnvironmentVariable("PHOTON_SERVER", relay.Address.ToString());

    public void Dispose()
    {
        PhotonNetwork.Disconnect();
        relay.Stop();
        Environment.SetEnvironmentVariable("PHOTON_SERVER", null);
    }
}

class Peer
{
    readonly StreamWriter writer;
    readonly BlockingCollection<JsonObject> inbox = new BlockingCollection<JsonObject>();
    /// <summary>Every message taken so far, skipped ones included.</summary>
    public readonly List<JsonObject> read = new List<JsonObject>();

    public Peer(IPEndPoint at)
    {
        var tcp = new TcpClient();
        tcp.Connect(at);
        writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
        var reader = new StreamReader(tcp.GetStream());
        new Thread(() => { try { for (string l; (l = reader.ReadLine()) != null;) inbox.Add(JsonNode.Parse(l).AsObject()); } catch (IOException) { } }) { IsBackground = true }.Start();
    }

    public void Send(JsonObject m) => writer.WriteLine(m.ToJsonString());
    public void Send(string json) => Send(JsonNode.Parse(json.Replace('\'', '"')).AsObject());

    /// <summary>The next message of that kind, skipping others; null when none came within the wait.</summary>
    public JsonObject Next(string op, Func<JsonObject, bool> where = null, int wait = 3000)
    {
        while (inbox.TryTake(out JsonObject m, wait))
        {
            read.Add(m);
            if ((string)m["op"] == op && (where == null || where(m))) return m;
        }
        return null;
    }
}
