// Equipment in a race (J20) and the rules it rests on. The relay runs in this process; the other
// player, Bob, is a raw client in the room: his craft goes where a case needs it, and he reads what
// the game sends him (hits, streamed bodies, explosions).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public partial class EquipmentTests : WithRelay
{
    Run run;
    VehicleController vc;
    Peer bob;

    Dictionary<int, int> Hits() => bob.read.Where(m => (string)m["op"] == "rpc" && (string)m["method"] == "GotHit")
        .ToDictionary(m => (int)m["view"], m => (int)m["args"][0]);

    void Until(Func<bool> done)
    {
        for (int i = 0; i < 2000 && !done(); i++) run.Exec("frames 1");
        Assert.True(done());
    }

    /// <summary>A race with the equipment at that index chosen in the hangar (all bought), run until
    /// all systems are online; Bob joins the room first where a case needs another craft.</summary>
    void Race(int equip, bool withBob = false)
    {
        run = new Run("level_splash_test");
        File.WriteAllText(run.Prefs, "uE=63\nselectedEquip=" + equip);
        run.Exec("click Play", "frames 2", "click Bridge", "frames 2", "click Planet 1", "frames 60",
            "click Speed", "frames 2", "click 01", "frames 2", "click Grab the race!", "frames 2");
        if (withBob)
        {
            bob = new Peer(relay.Address);
            string room = (string)bob.Next("lobby", m => m["rooms"].AsArray().Count == 1)["rooms"][0]["name"];
            bob.Send("{'op':'join','room':'" + room + "','name':'Bob','props':{'READY':true}}");
            Until(() => PhotonNetwork.room.playerCount == 2);
        }
        Run.Find("Code").GetComponent<HRNetwork>().startWaitTime = 2;
        Until(() => (vc = Run.Find("SF01(Clone)")?.GetComponent<VehicleController>()) != null);
        run.Exec("frames 1");
        Until(() => vc.SecondaryWait == 0);
    }

    static string F(float v) => v.ToString(CultureInfo.InvariantCulture);

    static Vector3 V(JsonNode n) => new Vector3((float)n["v"][0], (float)n["v"][1], (float)n["v"][2]);

    static GameObject View(int id) => Engine.Objects.FirstOrDefault(g => g.GetComponent<PhotonView>()?.viewID?.ID == id);

    /// <summary>What Bob instantiates (view id), as the game shows it: PREFAB(Clone)Remote. Crafts wait
    /// aside until a case puts them in place (the relay takes its time).</summary>
    GameObject Bobs(string prefab, int view, Vector3 at = default)
    {
        bob.Send("{'op':'inst','prefab':'" + prefab + "','pos':{'v':[" + F(at.x) + "," + F(at.y) + "," + F(at.z)
            + "]},'rot':{'q':[0,0,0,1]},'group':1,'views':[" + view + "]}");
        Until(() => View(view) != null);
        return View(view);
    }

    string Played() => vc.GetComponents<AudioSource>().Last().lastOneShot;

    [Fact]
    public void J20_SuperBoostPushesTheCraftForAboutThreeSeconds()
    {
        Race(0);
        float speed = vc.rigidbody.velocity.magnitude;
        run.Exec("key E", "frames 10");
        Assert.Equal("SuperBoostSound", Played());
        Assert.True(vc.rigidbody.velocity.magnitude > speed + 30);
        // (30000 on a mass of 100 throws it off the road at the first bend; it is put back and locked a while)
        run.Exec("frames 138");
        Assert.True(vc.engines.BoosterOn);
        Until(() => vc.rigidbody.constraints == RigidbodyConstraints.None);
        run.Exec("frames 1");
        Assert.False(vc.engines.BoosterOn);
    }

    [Fact]
    public void J20_MegaShieldKeepsTheShieldFullForThreeSeconds()
    {
        Race(1);
        run.Exec("key E");
        Assert.Equal("MegaShieldSound", Played());
        vc.GotHit(70);
        run.Exec("frames 1");
        Assert.Equal(vc.MaxShieldPoints, vc.ShieldEnergy);
        run.Exec("frames 150");
        vc.GotHit(70);
        run.Exec("frames 1");
        Assert.InRange(vc.ShieldEnergy, 30, 40);
    }

    [Fact]
    public void J20_HoverJumpLiftsTheCraftAndHoverReturnsAndEWaitsForRate()
    {
        Race(2);
        run.Exec("key E");
        Assert.Equal("HoverJumpSound", Played());
        Assert.False(vc.HoverActive);
        Assert.InRange(vc.rigidbody.velocity.y, 20, 26);
        run.Exec("frames 99");
        Assert.False(vc.HoverActive);
        run.Exec("frames 2");
        Assert.True(vc.HoverActive);
        // E again before Rate (10 s) has passed does nothing; after it, E works again
        run.Exec("key E");
        Assert.True(vc.HoverActive);
        run.Exec("frames 400", "key E");
        Assert.False(vc.HoverActive);
    }

    [Fact]
    public void J20_BarrelBombMovesWithTheCraftExplodesWithDamageFallingToZeroAtRangeAndGoes()
    {
        Race(3, withBob: true);
        var crafts = new[] { 2001, 2002, 2003 }.Select(view => Bobs("SF02", view)).ToArray();
        run.Exec("key UpArrow 100", "key UpArrow+E");
        var bomb = Run.Find("BarrelBomb(Clone)");
        Assert.Equal("DropSound", Played());
        Assert.True(Vector3.Distance(bomb.rigidbody.velocity, vc.rigidbody.velocity) < 1 && bomb.rigidbody.velocity.magnitude > 8);
        // Bob sees it move: its owner streams the body
        int id = bomb.GetComponent<PhotonView>().viewID.ID;
        Assert.Equal("BarrelBomb", (string)bob.Next("inst", m => (int)m["views"][0] == id)["prefab"]);
        run.Exec("frames 2");
        var first = V(bob.Next("ser", m => (int)m["view"] == id)["values"][0]);
        Assert.True(Vector3.Distance(first, V(bob.Next("ser", m => (int)m["view"] == id)["values"][0])) > 0.1f);

        // Range 30, Damage 80: half the range takes 40, just inside it 0, beyond it nothing
        bomb.rigidbody.velocity = Vector3.zero;
        Vector3 at = bomb.transform.position;
        foreach (var (craft, distance) in crafts.Zip(new[] { 15f, 29.9f, 31f }))
            craft.transform.position = at + Vector3.left * distance;
        Until(() => Run.Find("BarrelExplosion(Clone)") != null);
        Assert.Null(Run.Find("BarrelBomb(Clone)"));
        int blast = Run.Find("BarrelExplosion(Clone)").GetComponent<PhotonView>().viewID.ID;
        bob.Next("inst", m => (string)m["prefab"] == "BarrelExplosion");
        Assert.Equal(new Dictionary<int, int> { [2001] = 40, [2002] = 0 }, Hits());

        // the explosion goes after its delay (2 s), for Bob too
        run.Exec("frames 99");
        Assert.NotNull(Run.Find("BarrelExplosion(Clone)"));
        run.Exec("frames 2");
        Assert.Null(Run.Find("BarrelExplosion(Clone)"));
        bob.Next("destroy", m => (int)m["view"] == blast);
    }

    [Fact]
    public void J20_TrapMinesHarmlessBeforeActivationThenExplodeOnEntryOrByTimer()
    {
        Race(4, withBob: true);
        var craft = Bobs("SF02", 2001);
        var far = Bobs("SF02", 2002);
        run.Exec("key E");
        var mines = Engine.Objects.Where(g => g.name == "TrapMine(Clone)").ToList();
        Assert.Equal(3, mines.Count);
        Assert.Equal("DropSound", Played());
        // the craft moves on from the mines it dropped right behind it, so that its own hover cannot touch them
        vc.transform.position += vc.transform.forward * 6;
        Vector3 right = mines[0].transform.position, side = vc.transform.right;
        Assert.Equal(2, Vector3.Distance(right, mines[1].transform.position), 2);

        // Bob's craft drives into the right mine from the side: before its activation time (1 s) nothing happens
        void Cross()
        {
            (craft.transform.position, craft.transform.rotation) = (right + side * 1.5f, vc.transform.rotation);
            craft.rigidbody.velocity = -side * 50;
            run.Exec("frames 1");
            craft.rigidbody.velocity = Vector3.zero;
        }
        Cross();
        Assert.Null(Run.Find("TrapMineExplosion(Clone)"));
        run.Exec("frames 50");
        Cross();
        Assert.NotNull(Run.Find("TrapMineExplosion(Clone)"));
        bob.Next("inst", m => (string)m["prefab"] == "TrapMineExplosion");
        // it went off where the craft entered, 0.5 in: damage 50 * (1 - 0.5 / 20)
        Assert.Equal(48, Hits()[2001]);
        Assert.True(vc.ShieldEnergy < vc.MaxShieldPoints);

        // the two left alone explode by MineTimer (10 s) and hit craft within 100 by 100 - distance
        bob.read.Clear();
        craft.transform.position = right + Vector3.left * 60;
        far.transform.position = right + Vector3.left * 120;
        int[] expect = mines.Skip(1).Select(m => 100 - (int)(m.transform.position - craft.transform.position).magnitude).ToArray();
        Until(() => Run.Find("MineExplosion(Clone)") != null);
        Assert.Equal(2, Engine.Objects.Count(g => g.name == "MineExplosion(Clone)"));
        bob.Next("inst", m => (string)m["prefab"] == "MineExplosion");
        bob.Next("inst", m => (string)m["prefab"] == "MineExplosion");
        var hits = bob.read.Where(m => (string)m["method"] == "GotHit").Select(m => ((int)m["view"], (int)m["args"][0])).ToArray();
        Assert.Equal(expect.Select(d => (2001, d)), hits);
    }

    [Fact]
    public void BobsMineMovesOnThisHostByWhatHisHostStreams()
    {
        Race(4, withBob: true);
        Vector3 at = vc.transform.position + Vector3.left * 20;
        var mine = Bobs("TrapMine", 2001, at);
        Assert.Equal("TrapMine(Clone)Remote", mine.name);
        Assert.False(mine.GetComponent<TrapMineBehavior>().enabled);
        bob.Send("{'op':'ser','view':2001,'values':[{'v':[" + F(at.x) + "," + F(at.y) + "," + F(at.z + 4) + "]},{'v':[0,0,5]},{'q':[0,0,0,1]},{'v':[0,0,0]}]}");
        Until(() => mine.transform.position.z > at.z + 3);
        Assert.InRange(mine.rigidbody.velocity.z, 4.8f, 5);
    }

    [Fact]
    public void J20_SlowDownBarrierGrowsSlowsOnlyTheLocalCraftAndGoes()
    {
        Race(5, withBob: true);
        var craft = Bobs("SF02", 2001);
        run.Exec("key E");
        Assert.Equal("DropSound", Played());
        bob.Next("inst", m => (string)m["prefab"] == "SlowDownBarrier");
        var field = Run.Find("Field").transform;
        Assert.Equal(1, field.localScale.x);
        run.Exec("frames 100");
        Assert.InRange(field.localScale.x, 8, 12);

        // Bob's craft (a remote copy here) drives through it: not slowed
        (craft.transform.position, craft.transform.rotation) = (field.position - field.forward * 3 + field.right * 8, field.rotation);
        craft.rigidbody.velocity = field.forward * 50;
        run.Exec("frames 6");
        craft.rigidbody.velocity = Vector3.zero;
        Assert.False(craft.GetComponent<VehicleController>().slowDown);

        // the local craft backs into it: ten times the drag for the step after it entered
        vc.rigidbody.velocity = -vc.transform.forward * 10;
        var drags = new List<float>();
        for (int i = 0; i < 30; i++) { run.Exec("frames 1"); drags.Add(vc.rigidbody.drag); }
        Assert.Equal(1, drags.Count(d => d > 4));

        run.Exec("frames 300");
        Assert.Null(Run.Find("SlowDownBarrier(Clone)"));
    }
}
