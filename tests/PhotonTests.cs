// The orbit lobby over the Photon stand-in (J12) and the failures it rests on. The relay runs in
// this process on a free port; the other player is a raw client speaking the relay's protocol.
using System;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using Xunit;

public class PhotonTests : WithRelay
{
    /// <summary>Player A at Main, gone to planet 1's orbit.</summary>
    static Run Orbit()
    {
        var run = new Run("Main");
        run.Exec("click Bridge", "frames 2", "click Planet 1", "frames 60");
        return run;
    }

    /// <summary>Runs frames until the condition on the game or its output holds (the relay answers in its own time).</summary>
    static void Until(Run run, Func<string, bool> done)
    {
        string output = "";
        for (int i = 0; i < 300 && !done(output); i++)
        {
            output += run.Exec("frames 1");
            Thread.Sleep(2);
        }
        Assert.True(done(output));
    }

    static string Screen(Run run) => run.Exec("frames 1", "screen");

    [Fact]
    public void J12_OrbitLobbyCountsOpenRoomsPerLeagueAndGrabJoinsTheOpenRoom()
    {
        var run = Orbit();
        // Close, then the planet again: a fresh orbit screen, not the old "Code" left behind
        Assert.DoesNotContain("Exception", run.Exec("click Close", "frames 2", "click Bridge", "frames 2", "click Planet 1", "frames 60"));
        Assert.Equal(PeerState.JoinedLobby, PhotonNetwork.connectionStateDetailed);
        string screen = Screen(run);
        Assert.Contains("\"Choose a league and a track.\"", screen);
        Assert.Equal(3, screen.Split('\n').Count(l => l.Contains("\"(0)\"")));

        var b = new Peer(relay.Address);
        b.Send("{'op':'create','room':'P01_01_S5','name':'Bob','props':{}}");
        b.Next("joined");
        Until(run, _ => PhotonNetwork.GetRoomList().Length == 1);
        run.Exec("click Speed", "frames 15");
        Assert.Contains("Label \"(1)\"", Screen(run));
        run.Exec("click Demolition", "frames 15");
        Assert.DoesNotContain("\"(1)\"", Screen(run));

        run.Exec("click Speed", "frames 2", "click 01", "frames 2", "click Grab the race!", "frames 2");
        Assert.Equal("P01_01_S5", PhotonNetwork.room.name);
        Assert.Equal("Bob", PhotonNetwork.masterClient.name);
        Assert.Equal(2, b.Next("entered")["player"]["id"].GetValue<int>());

        int code = Run.Find("Code").GetComponent<PhotonView>().viewID?.ID ?? 0;
        b.Send("{'op':'rpc','view':" + code + ",'method':'start','args':['P01_01'],'to':2}");
        Until(run, output => output.Contains("P01_01"));
    }

    [Fact]
    public void GrabWithNoOpenRoomCreatesOneWhoseMasterSendsTheJoinerToTheTrack()
    {
        var run = Orbit();
        var b = new Peer(relay.Address);
        b.Next("lobby");
        run.Exec("click Speed", "frames 2", "click 01", "frames 2", "click Grab the race!", "frames 2");
        string name = (string)b.Next("lobby", m => m["rooms"].AsArray().Count == 1)["rooms"][0]["name"];
        Assert.Matches("^P01_01_S[0-9]+$", name);
        Assert.True(PhotonNetwork.player.isMasterClient);

        b.Send("{'op':'join','room':'" + name + "','name':'Bob','props':{}}");
        Assert.Equal(2, b.Next("joined")["id"].GetValue<int>());
        Until(run, _ => PhotonNetwork.room.playerCount == 2);
        var start = b.Next("rpc", m => m["to"] != null);
        Assert.Equal("start", (string)start["method"]);
        Assert.Equal("P01_01", (string)start["args"][0]);
    }

    class Heard : MonoBehaviour
    {
        public bool createFailed;
        void OnPhotonCreateRoomFailed() => createFailed = true;
    }

    [Fact]
    public void CreateOnATakenNameAndJoinOfAClosedRoomFailBackToTheLobby()
    {
        var run = Orbit();
        var heard = Run.Find("PlanetOrbit").AddComponent<Heard>();
        var b = new Peer(relay.Address);
        b.Send("{'op':'create','room':'P01_01_S5','name':'Bob','props':{}}");
        b.Next("joined");
        Until(run, _ => PhotonNetwork.GetRoomList().Length == 1);

        PhotonNetwork.CreateRoom("P01_01_S5");
        run.Exec("frames 1");
        Assert.True(heard.createFailed);
        Assert.Equal(PeerState.JoinedLobby, PhotonNetwork.connectionStateDetailed);

        // B closes the room; a lobby watcher sees it closed before A, on its stale list, tries it
        var watcher = new Peer(relay.Address);
        b.Send("{'op':'open','open':false}");
        watcher.Next("lobby", m => m["rooms"].AsArray().Any(r => !(bool)r["open"]));
        var hrnet = Run.Find("Code").GetComponent<HRNetwork>();
        (hrnet.trackName, hrnet.Mode) = ("01", 0);
        hrnet.ConnectToRace();
        run.Exec("frames 1");
        Assert.Null(PhotonNetwork.room);
        Assert.Equal(PeerState.JoinedLobby, PhotonNetwork.connectionStateDetailed);
        // OnPhotonJoinRoomFailed freed HRNetwork to try again: now it creates a room of its own
        hrnet.ConnectToRace();
        run.Exec("frames 1");
        Assert.Matches("^P01_01_S[0-9]+$", PhotonNetwork.room.name);
        Assert.NotEqual("P01_01_S5", PhotonNetwork.room.name);
    }

    [Fact]
    public void WithNoServerTheOrbitRetriesEveryThreeSecondsAndCloseReturnsToMain()
    {
        relay.Stop();
        var run = Orbit();
        Assert.Equal(PeerState.Disconnected, PhotonNetwork.connectionStateDetailed);
        string tries = run.Exec("frames 300");
        Assert.Equal(2, tries.Split('\n').Count(l => l.Contains("no server answers")));
        string screen = Screen(run);
        Assert.Contains("\"Choose a league and a track.\"", screen);
        Assert.Contains("\"(0)\"", screen);
        Assert.Contains("level Main loaded", run.Exec("click Close", "frames 2"));
    }
}
