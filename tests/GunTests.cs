// Two players in a Demolition race (J18, J19): player A runs here; player B is a raw client of the
// relay that sends what B's host would (its craft, its stream, its RPCs) and reads what A sends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class GunTests : WithRelay
{
    Run run;
    Peer b;
    GameObject mine, remote;
    VehicleController vc;

    /// <summary>Runs A's frames until the condition holds (the relay passes messages in its own time).</summary>
    void Until(Func<bool> done)
    {
        for (int i = 0; !done(); i++)
        {
            Assert.True(i < 2000, "not within 2000 frames");
            run.Exec("frames 1");
        }
    }

    /// <summary>What A sends next of that kind, running A's frames until it comes.</summary>
    JsonObject Heard(string op, Func<JsonObject, bool> where = null)
    {
        JsonObject m = null;
        Until(() => (m = b.Next(op, where, 0)) != null);
        return m;
    }

    static JsonNode V(Vector3 v) => new JsonObject { ["v"] = new JsonArray(v.x, v.y, v.z) };
    static JsonNode F(float f) => new JsonObject { ["f"] = f };

    /// <summary>A and B race in Demolition on P01_01; B's craft (SF02, view 2001) comes to life ahead of A's.</summary>
    void Race()
    {
        run = new Run("Main");
        run.Exec("click Bridge", "frames 2", "click Planet 1", "frames 60", "click Demolition", "frames 2", "click 01", "frames 2", "click Grab the race!", "frames 2");
        b = new Peer(relay.Address);
        b.Send("{'op':'join','room':'" + PhotonNetwork.room.name + "','name':'Bob','props':{'READY':true,'COUNTDOWN':0}}");
        Heard("joined");
        Run.Find("Code").GetComponent<HRNetwork>().startWaitTime = 1;
        Until(() => (mine = Run.Find("SF01(Clone)")) != null);
        vc = mine.GetComponent<VehicleController>();
        Transform t = mine.transform;
        b.Send(new JsonObject { ["op"] = "inst", ["prefab"] = "SF02", ["pos"] = V(t.position + t.forward * 40), ["group"] = 1, ["views"] = new JsonArray(2001),
            ["rot"] = new JsonObject { ["q"] = new JsonArray(t.rotation.x, t.rotation.y, t.rotation.z, t.rotation.w) } });
        Until(() => (remote = Run.Find("SF02(Clone)Remote")) != null);
    }

    /// <summary>B's packet: the next of A's, sent back as B's, standing still, with the values changed at their places in the stream.</summary>
    JsonObject Packet(params (int at, JsonNode value)[] changes)
    {
        JsonObject m = b.Next("ser");
        m.Remove("from");
        (m["view"], m["values"][1]) = (2001, V(Vector3.zero));
        foreach (var (at, value) in changes) m["values"][at] = value;
        b.Send(m);
        return m;
    }

    /// <summary>An RPC of B's to A's craft.</summary>
    void ToA(string method, string args) =>
        b.Send("{'op':'rpc','view':" + mine.GetComponent<PhotonView>().viewID.ID + ",'method':'" + method + "','args':[" + args + "],'to':1}");

    void HitA(int damage, int sender = 2) => ToA("GotHit", damage + ",{'p':" + sender + "}");

    [Fact]
    public void J18_TheOtherCraftFollowsItsStreamWithPaintGunsEffectsAndInvulnerability()
    {
        Race();
        Vector3 at = mine.transform.position + mine.transform.forward * 30;
        Packet((0, V(at)), (11, true), (15, F(0.3f)), (16, F(0.6f)), (17, 4), (18, 1), (19, true));
        Until(() => remote.GetComponent<NetworkVehicle>().Invunerable);
        run.Exec("frames 40");
        Assert.True((remote.transform.position - at).magnitude < 0.5f);
        Assert.True(!remote.GetComponent<VehicleController>().enabled && remote.GetComponent<EngineAnimations>().BoosterOn && remote.GetComponent<NetworkVehicle>().boosterSound.isPlaying);
        MeshRenderer modell = remote.transform.FindChild("modell").GetComponent<MeshRenderer>();
        Assert.Equal(0.6f, remote.transform.FindChild("Shield").GetComponent<MeshRenderer>().material.GetColor("_Color").a);
        Assert.Equal("SF05TEX", modell.material.GetTexture("_MainTex").name);
        Assert.NotNull(remote.transform.FindChild("GUN02").FindChild("GM02"));
        Assert.Equal(Color.green, modell.material.GetColor("_Color"));
        Assert.False(modell.GetComponent<MeshCollider>().enabled || remote.transform.FindChild("Shield").GetComponent<MeshCollider>().enabled);

        // later packets move it and end the invulnerability, but keep the first paint and guns
        Packet((0, V(at + Vector3.up)), (17, 6), (18, 5), (19, false));
        Until(() => !remote.GetComponent<NetworkVehicle>().Invunerable && mine.rigidbody.constraints == RigidbodyConstraints.None);
        Vector3 before = mine.transform.position;
        run.Exec("key UpArrow+LeftArrow 60");
        Assert.True((remote.transform.position - at - Vector3.up).magnitude < 0.5f);
        Assert.True((mine.transform.position - before).magnitude > 1);
        Assert.True(modell.material.GetTexture("_MainTex").name == "SF05TEX" && remote.transform.FindChild("GUN01").FindChild("GM06") == null);
        Assert.Equal(Color.white, modell.material.GetColor("_Color"));
        Assert.True(modell.GetComponent<MeshCollider>().enabled);
    }

    [Fact]
    public void TheStreamIsReadInTheOrderItIsWritten()
    {
        Race();
        // each value marked by its place in A's stream
        int[] floats = { 4, 5, 6, 7, 8, 9, 12, 13, 14, 15, 16 };
        Packet(floats.Select(i => (i, F(i))).Concat(new (int, JsonNode)[] { (10, true), (11, false), (17, 3), (18, 2), (19, false), (20, true) }).ToArray());
        NetworkVehicle theirs = remote.GetComponent<NetworkVehicle>();
        Until(() => theirs.SelectedTexture == 3);
        Assert.Equal(floats.Select(i => (float)i), new[] { theirs.TrailAlpha, theirs.HoverEmission1, theirs.HoverEmission2, theirs.HoverEmission3, theirs.HoverEmission4,
            theirs.Propulsion, theirs.Progress, theirs.Pitch, theirs.Volume, theirs.boosterSound.volume, theirs.ShieldAlpha });
        Assert.Equal((true, false, 3, 2, false, true), (theirs.engines.EnginesOn, theirs.engines.BoosterOn, theirs.SelectedTexture, theirs.SelectedWeapon, theirs.Invunerable, theirs.DeathAnimOn));
    }

    [Fact]
    public void J19_SpaceFiresTheGunsInTurnAtTheLockedCraftAheadAndAKillCountsForTheShooter()
    {
        Race();
        Until(() => vc.WeaponEnergy > 1);
        Assert.Contains("Label \"\" [style28]\nLabel \"0\" [style26]\nLabel \"0\" [style26]", run.Exec("screen"));
        // B stands still ahead: the lead is reckoned all the same, toward B
        Vector3 at = remote.transform.position;
        for (int i = 0; i < 120; i++) { Packet((0, V(at))); run.Exec("frames 1"); }
        string screen = run.Exec("screen");
        Assert.Contains("Box <TargetRectLock>", screen);
        Assert.Contains("Label \"100.0\" [style30]", screen);
        Assert.Equal(12, screen.Split('\n').Count(l => l.StartsWith("Box <DotLocked>")));

        vc.WeaponEnergy = 10;
        Vector3[] muzzles = new[] { "GUN01", "GUN02" }.Select(g => mine.transform.FindChild(g).FindChild("Projectile").position).ToArray();
        var shots = new List<StandardBullet>();
        for (int i = 0; i < 12; i++)
        {
            run.Exec("key Space");
            shots.AddRange(Engine.Objects.Select(g => g.GetComponent<StandardBullet>()).Where(s => s != null && !shots.Contains(s)));
        }
        Assert.Equal(2, shots.Count);
        Assert.True((shots[0].start - muzzles[0]).magnitude < 0.5f && (shots[1].start - muzzles[1]).magnitude < 0.5f);
        Assert.InRange(vc.WeaponEnergy, 6, 7); // 10 less two shots, and what the generator gave meanwhile
        Assert.Equal("Projectile01", (string)Heard("inst")["prefab"]);
        JsonObject hit = Heard("rpc", m => (string)m["method"] == "GotHit");
        Assert.Equal((2001, 2, 5, 1), ((int)hit["view"], (int)hit["to"], (int)hit["args"][0], (int)hit["args"][1]["p"]));
        run.Exec("key Space 100");
        Assert.True(vc.WeaponEnergy < 2.1f); // short of a shot's drain (2), but for what the generator gave since the last one

        // B's craft went down: B's client tells A's, and A's HUD counts it
        ToA("KilledIt", "");
        Until(() => vc.Kills == 1);
        Assert.Contains("Label \"0\" [style26]\nLabel \"1\" [style26]\nLabel \"\" [style61]", run.Exec("screen"));
    }

    [Fact]
    public void AHitTakesTheShieldThenTheHullAndAKillCountsOnlyOnTheShootersClientAndRespawns()
    {
        Race();
        HitA(60);
        Until(() => vc.ShieldEnergy < vc.MaxShieldPoints);
        Assert.Equal((vc.MaxShieldPoints - 60f, 100), (vc.ShieldEnergy, vc.HullPoints));
        HitA(vc.MaxShieldPoints - 40);
        Until(() => vc.HullPoints < 100);
        Assert.Equal((0f, 80), (vc.ShieldEnergy, vc.HullPoints));
        Vector3 down = mine.transform.position;
        HitA(200);
        Until(() => vc.DeathAnimOn);
        Assert.Equal((0, 100, (float)vc.MaxShieldPoints), (vc.Kills, vc.HullPoints, vc.ShieldEnergy));
        JsonObject killed = Heard("rpc", m => (string)m["method"] == "KilledIt");
        Assert.Equal((2001, 2), ((int)killed["view"], (int)killed["to"]));
        Until(() => !vc.DeathAnimOn);
        Assert.True(mine.GetComponent<NetworkVehicle>().Invunerable);
        Assert.NotEqual(down, mine.transform.position);
    }

    [Fact]
    public void ACraftNeverDamagesItselfNorCountsItsOwnKill()
    {
        Race();
        Transform t = mine.transform;
        PhotonNetwork.Instantiate("Projectile01", t.position - t.forward * 20, t.rotation, 1);
        run.Exec("frames 10");
        Assert.DoesNotContain(Engine.Objects, g => g.name == "Projectile01(Clone)");
        Assert.Equal((float)vc.MaxShieldPoints, vc.ShieldEnergy);

        HitA(300, sender: 1);
        Until(() => vc.DeathAnimOn);
        Assert.Equal(0, vc.Kills);
        Assert.Equal(0, vc.ShieldEnergy);
    }
}
