// The race (J14-J17, J21, J22) and the rules it rests on: from Main through the orbit to track 1
// over a relay in this process; a second player is a raw relay client as in PhotonTests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Deriving from WithRelay gives every test its own relay on a free port and PHOTON_SERVER set to
/// it. Dispose disconnects Photon and stops that relay, so rooms from one test do not appear in the
/// next.
/// </summary>
public class RaceTests : WithRelay
{
    /// <summary>Main, planet 1, Speed, track 01, Grab the race!, until the track is loaded.</summary>
    static Run Grab(string login = null)
    {
        var run = new Run("Main");
        // A login is sent to the KongregateAPI object only when one is given, before leaving Main.
        // J16_J17 uses it so that the reward is submitted as stats.
        if (login != null) run.Exec("send KongregateAPI OnKongregateAPILoaded " + login);
        // The 60 frames after Planet 1 let the orbit screen reach the lobby before Speed and track
        // 01 are chosen. PhotonTests sees JoinedLobby after the same wait.
        run.Exec("click Bridge", "frames 2", "click Planet 1", "frames 60", "click Speed", "frames 2", "click 01", "frames 2", "click Grab the race!");
        // The test waits on the loaded level rather than a fixed count, because the room and the
        // start message travel through the relay.
        Until(run, () => Application.loadedLevelName == "P01_01");
        return run;
    }

    /// <summary>Runs frames until done; over the network each frame leaves the relay a moment.</summary>
    static int Until(Run run, Func<bool> done, int max = 2000, bool network = false)
    {
        // n counts the frames actually run, so callers can time events. J14 adds it to the 101
        // frames it has already run.
        int n = 0;
        for (; n < max && !done(); n++)
        {
            run.Exec("frames 1");
            // Only network waits sleep, giving the relay thread time to answer between frames.
            // Local waits run at full speed.
            if (network) System.Threading.Thread.Sleep(2);
        }
        // If max frames pass without done holding, the test fails here instead of going on with a
        // half-ready scene.
        Assert.True(done());
        return n;
    }

    /// <summary>A race alone with a short wait, until the craft is spawned (the countdown starts).</summary>
    static VehicleController Spawned(Run run)
    {
        // startWaitTime is cut to 1, so the craft spawns soon after loading. With the default
        // wait, J14 measures 440 to 510 frames.
        Run.Find("Code").GetComponent<HRNetwork>().startWaitTime = 1;
        Until(run, () => Run.Find("SF01(Clone)") != null);
        return Run.Find("SF01(Clone)").GetComponent<VehicleController>();
    }

    /// <summary>Spawned, then past GO!: the craft is free.</summary>
    static VehicleController Going(Run run)
    {
        VehicleController vc = Spawned(run);
        // 151 frames are the 1 + 50 + 50 + 50 frames J15 steps through for 3, 2, 1 and GO!, so the
        // countdown is over and input moves the craft.
        run.Exec("frames 151");
        return vc;
    }

    static string Screen(Run run) => run.Exec("frames 1", "screen");

    /// <summary>
    /// This is the distance down the craft's own up axis to a collider named Track, within 100
    /// units. Any other collider hit first, or nothing at all, gives -1, which tests read as off
    /// the road.
    /// </summary>
    static float Height(VehicleController vc) =>
        Physics.Raycast(new Ray(vc.transform.position, -vc.transform.up), out RaycastHit hit, 100) && hit.collider.name == "Track" ? hit.distance : -1;

    /// <summary>
    /// The field must be private and of the instance. GetField with these flags does not return a
    /// public field.
    /// </summary>
    static void Set(object o, string field, object value) => o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);

    [Fact]
    public void J14_TheTrackCountsDownThenTheCraftSpawnsAtItsSlotWithCameraAndHud()
    {
        var run = Grab();
        string screen = Screen(run);
        Assert.Contains("Label \"Starting race in\" [style48]", screen);
        Assert.Contains("Label \"10\" [style48]", screen);
        Assert.Contains("Label \"8\" [style48]", run.Exec("frames 100", "screen"));
        // 101 is the one frame run by Screen plus the 100 before the 8 label, so the sum counts
        // every frame from loading to the spawn.
        Assert.InRange(101 + Until(run, () => Run.Find("SF01(Clone)") != null), 440, 510);
        GameObject craft = Run.Find("SF01(Clone)");
        // The slot name is StartPosition followed by the player's ID plus one.
        Assert.Equal(Run.Find("StartPosition" + (PhotonNetwork.player.ID + 1)).transform.position, craft.transform.position);
        Assert.Same(craft.transform, Run.Find("Main Camera").GetComponent<CameraController>().target);
        Assert.True(Run.Find("IngameGUI").GetComponent<IngameGUI>().show);
        screen = Screen(run);
        // After the spawn, the countdown moves from style48 to style47, starting at 3.
        Assert.Contains("Label \"3\" [style47]", screen);
        Assert.DoesNotContain("Starting race in", screen);
    }

    [Fact]
    public void J14_ASecondPlayerJoinsSeesTheMastersCountdownAndTheRaceStartsWhenBothAreReady()
    {
        var run = Grab();
        var bob = new Peer(relay.Address);
        // Bob joins with READY false, so the master has to hold the start until Bob changes it.
        bob.Send("{'op':'join','room':'" + PhotonNetwork.room.name + "','name':'Bob','props':{'READY':false}}");
        bob.Next("joined");
        Until(run, () => PhotonNetwork.room.playerCount == 2, 300, true);
        run.Exec("frames 20");
        Assert.Equal("P01_01", (string)bob.Next("rpc", m => (string)m["method"] == "start")["args"][0]);
        // The master tells Bob the track through the start RPC, then publishes a COUNTDOWN room
        // property. The first positive value Bob reads must lie between 5 and 10.
        Assert.InRange((int)bob.Next("props", m => (int?)m["props"]["COUNTDOWN"] > 0)["props"]["COUNTDOWN"], 5, 10);

        // After 500 frames the countdown is over and the room is closed to new joiners, yet no
        // craft spawns while Bob is not ready.
        run.Exec("frames 500");
        Assert.False(PhotonNetwork.room.open);
        Assert.Null(Run.Find("SF01(Clone)"));
        // READY true lets the master start: Bob then sees the startRace RPC and an inst message
        // for the SF01 prefab.
        bob.Send("{'op':'props','props':{'READY':true}}");
        Until(run, () => Run.Find("SF01(Clone)") != null, 300, true);
        bob.Next("rpc", m => (string)m["method"] == "startRace");
        Assert.Equal("SF01", (string)bob.Next("inst")["prefab"]);
    }

    [Fact]
    public void J15_ThreeTwoOneGoThenTheCraftHoversDrivesBoostsAndThePauseMenuLeavesOnYes()
    {
        var run = Grab();
        VehicleController vc = Spawned(run);
        // Each pair is the frames to run and the label expected: 3 after one frame, then 2, 1 and
        // GO! 50 frames apart.
        foreach (var (frames, label) in new[] { (1, "3"), (50, "2"), (50, "1"), (50, "GO!") })
            Assert.Contains("Label \"" + label + "\" [style47]", run.Exec("frames " + frames, "screen"));
        Assert.InRange(Height(vc), 2.5f, 3.5f);

        string screen = run.Exec("key UpArrow 100", "screen");
        Assert.InRange(vc.KMH, 60, 200);
        // Speed digits are separate labels. For 137 km/h, KMH / 100 gives 1 and KMH % 100 / 10
        // gives 3.
        Assert.Contains($"Label \"\" [style32]\nLabel \"{(int)(vc.KMH / 100)}\" [style26]\nLabel \"{(int)(vc.KMH % 100 / 10)}\"", screen);
        Assert.InRange(Height(vc), 2.5f, 3.5f);
        float speed = vc.KMH;
        run.Exec("key UpArrow+Q 20");
        // Q is the booster. Twenty frames of it must add over 50 km/h to the cruising speed, draw
        // booster energy below 95 and leave the booster on.
        Assert.True(vc.KMH > speed + 50 && vc.BoosterEnergy < 95 && vc.engines.BoosterOn);
        // With only 0.4 energy left, a single Q frame does not keep the booster on.
        vc.BoosterEnergy = 0.4f;
        run.Exec("key UpArrow+Q");
        Assert.False(vc.engines.BoosterOn);

        Assert.Contains("Label \"\" [style50]", run.Exec("key D", "screen"));
        run.Exec("key W", "frames 50");
        // W raises hover to level 2, about one unit higher. S brings it back to level 1.
        Assert.Equal(2, vc.HoverLevel);
        Assert.InRange(Height(vc), 3.5f, 4.5f);
        run.Exec("key S");
        Assert.Equal(1, vc.HoverLevel);

        // The lines of GUI.Screen are joined as Screen prints them, and the test waits up to 300
        // frames for the "All systems online" message.
        Until(run, () => string.Join("\n", GUI.Screen).Contains("All systems online"), 300);
        run.Exec("key Return");
        // After Return the craft stands still, with position X and Z and rotation Y frozen.
        Assert.Equal(Vector3.zero, vc.rigidbody.velocity);
        Assert.Equal(RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationY, vc.rigidbody.constraints);

        run.Exec("key P");
        Assert.Contains("Button \"RESUME\"", Screen(run));
        Assert.DoesNotContain("RESUME", run.Exec("click RESUME", "frames 2", "screen"));
        Assert.Contains("Button \"NO\"", run.Exec("key P", "click EXIT", "frames 2", "screen"));
        // NO closes the pause menu entirely, so P must be pressed again before EXIT and YES load
        // Main.
        Assert.DoesNotContain("EXIT", run.Exec("click NO", "frames 2", "screen"));
        Assert.Contains("level Main loaded", run.Exec("key P", "click EXIT", "frames 2", "click YES", "frames 2"));
        // The orbit must open again from Main without exceptions and with all three counts at
        // zero, showing that the race room was left.
        Assert.DoesNotContain("Exception", run.Exec("click Bridge", "frames 2", "click Planet 1", "frames 60"));
        screen = Screen(run);
        Assert.Contains("\"Choose a league and a track.\"", screen);
        Assert.Equal(3, screen.Split('\n').Count(l => l.Contains("\"(0)\"")));
    }

    [Fact]
    public void OffTheRoadTheCraftIsPutBackOnTheTrackAfterFiveSecondsInTheAirOrAtOnceFarAway()
    {
        var run = Grab();
        VehicleController vc = Going(run);
        vc.transform.position += vc.transform.right * 40;
        // At 40 units sideways Height stays -1 for 240 frames, and by 255 the craft is back, one
        // unit higher than after the instant reset below.
        run.Exec("frames 240");
        Assert.Equal(-1, Height(vc));
        run.Exec("frames 15");
        Assert.InRange(Height(vc), 3.5f, 4.5f);
        // Moving 300 units away triggers the reset on the very next frame, with no wait.
        vc.transform.position += vc.transform.right * 300;
        run.Exec("frames 1");
        Assert.InRange(Height(vc), 2.5f, 3.5f);
    }

    [Fact]
    public void J16_J17_TheCraftLapsThroughTheGatesInOrderThenTheKiDrivesOnAndTheRewardIsSaved()
    {
        // "1|Alice|token" is the login that makes the reward reach kongregate.stats.
        var run = Grab("1|Alice|token");
        VehicleController vc = Going(run);
        // With the private KI field set, the craft keeps driving with no key input, so the loop
        // only runs frames.
        Set(vc, "KI", true);
        var order = new List<int> { vc.nextWaypoint };
        string output = "", hud = null;
        for (int n = 0; n < 1500 && vc.lap <= vc.laps; n++)
        {
            output += run.Exec("frames 1");
            // Each change of nextWaypoint is recorded. With three checkpoints the expected 0, 1,
            // 2, 0, 1 is one lap and then the next target.
            if (order.Last() != vc.nextWaypoint) order.Add(vc.nextWaypoint);
            // Just after the first checkpoint is passed, Gate0 is red and Gate1 green, while
            // Checkpoint0 and Checkpoint1 show the reverse colours at quarter alpha.
            if (order.Count == 2 && hud == null)
            {
                Assert.Equal(Color.red, Run.Find("Gate0").renderer.materials[1].color);
                Assert.Equal(Color.green, Run.Find("Gate1").renderer.materials[1].color);
                Assert.Equal(new Color(0, 1, 0, 0.25f), Run.Find("Checkpoint0").renderer.material.color);
                Assert.Equal(new Color(1, 0, 0, 0.25f), Run.Find("Checkpoint1").renderer.material.color);
            }
            // The HUD is captured once, past 10 seconds of lap time, so the lap counter reads 1/1
            // and the time starts with the labels 1, 0 and a colon.
            if (vc.actLapTime > 10 && hud == null) hud = string.Join("\n", GUI.Screen);
        }
        Assert.Equal(new[] { 0, 1, 2, 0, 1 }, order);
        Assert.Contains("Label \"\" [style27]\nLabel \"1\" [style26]\nLabel \"/\" [style26]\nLabel \"1\" [style26]", hud);
        Assert.Contains("Label \"1\" [style30]\nLabel \"0\" [style30]\nLabel \":\" [style31]", hud);

        string reward = Screen(run);
        Assert.Contains("Box \"Position: 1\" [style48]", reward);
        // Alone, the player is position 1. Credits are XP divided by ten with the remainder
        // dropped: 512 gives 51.
        Assert.Contains("Box \"Gained XP: 512\"", reward);
        Assert.Contains("Box \"Gained Credits: 51\"", reward);
        Assert.Contains("Fastest lap: " + vc.bestLapTime, reward);
        // The reward is saved to this run's own prefs file.
        string prefs = File.ReadAllText(run.Prefs);
        Assert.Contains("xp=512\n", prefs);
        Assert.Contains("credits=51\n", prefs);
        // One more frame lets the page calls come out, with the best lap in whole milliseconds.
        output += run.Exec("frames 1");
        Assert.Contains("page: call kongregate.stats.submit(\"Experience\", 512)", output);
        Assert.Contains("page: call kongregate.stats.submit(\"P01_01_BestLapTime\", " + (int)(vc.bestLapTime * 1000) + ")", output);

        Vector3 finish = vc.transform.position;
        run.Exec("frames 50");
        // After the finish the craft drives on: 50 frames later it is over 50 km/h and more than
        // 20 units from the line.
        Assert.True(vc.KMH > 50 && (vc.transform.position - finish).magnitude > 20);
        Assert.Contains("level Main loaded", run.Exec("click EXIT", "frames 2"));
    }

    [Fact]
    public void OnlyTheNextCheckpointCountsAndTheStartLineCountsTheLap()
    {
        var run = Grab();
        VehicleController vc = Going(run);
        var steps = new List<(int, int)>();
        // Each step puts the craft 1.5 units before a checkpoint, heading through it at 50, and
        // records (lap, nextWaypoint) two frames later. Passing 1 first changes nothing, and 0
        // then counts lap 1 with 1 next. Passing 2 is ignored, then 1 and 2 advance the target,
        // and 0 makes lap 2.
        foreach (int n in new[] { 1, 0, 2, 1, 2, 0 })
        {
            Transform gate = Run.Find("Checkpoint" + n).transform;
            vc.transform.position = gate.position - gate.forward * 1.5f;
            vc.transform.rotation = gate.rotation;
            vc.rigidbody.velocity = gate.forward * 50;
            run.Exec("frames 2");
            steps.Add((vc.lap, vc.nextWaypoint));
        }
        Assert.Equal(new[] { (0, 0), (1, 1), (1, 1), (1, 2), (1, 0), (2, 1) }, steps);
        // lap reads 2, but only the one lap closed at the start line is finished, and its time is
        // also the best.
        Assert.Equal(1, vc.character.LapsFinished);
        Assert.Equal(vc.lastLapTime, vc.bestLapTime);
    }

    [Fact]
    public void RewardsAreWorthPositionPlayersAndKillsAndAreSavedToTheProfile()
    {
        var run = new Run("Main");
        var profile = Run.Find("Code").GetComponent<CharacterProfile>();
        // The x values 2050, 2040 and 2000 add up to the xp=6090 saved below, and the y values to
        // credits=609, so each call also adds its result to the profile. A zero third argument
        // yields nothing.
        Assert.Equal(new Vector2(2050, 205), profile.CalcCreditsAndXP(4, 1, 3, 0));
        Assert.Equal(new Vector2(2040, 204), profile.CalcCreditsAndXP(8, 2, 3, 1));
        Assert.Equal(new Vector2(2000, 200), profile.CalcCreditsAndXP(4, 5, 12, 1));
        Assert.Equal(new Vector2(0, 0), profile.CalcCreditsAndXP(4, 5, 0, 0));
        string prefs = File.ReadAllText(run.Prefs);
        Assert.Contains("xp=6090\n", prefs);
        Assert.Contains("credits=609\n", prefs);
    }

    [Fact]
    public void AHitTakesTheShieldFirstThenTheHullAndAHullBelowZeroIsAKill()
    {
        var run = Grab();
        VehicleController vc = Going(run);
        // The shield takes hits first: 30 leaves 70, 70 empties it, and 10 then comes off the
        // hull, 100 to 90.
        Assert.False(vc.GotHit(30));
        Assert.Equal((70f, 100), (vc.ShieldEnergy, vc.HullPoints));
        vc.GotHit(70);
        Assert.Equal((0f, 100), (vc.ShieldEnergy, vc.HullPoints));
        vc.GotHit(10);
        Assert.Equal((0f, 90), (vc.ShieldEnergy, vc.HullPoints));
        // With shieldDown set, 50 goes straight to the hull, leaving 40. A hit of 41 drives it
        // below zero, which returns true as a kill and resets the hull to 100.
        vc.shieldDown = true;
        vc.GotHit(50);
        Assert.Equal(40, vc.HullPoints);
        Assert.True(vc.GotHit(41));
        Assert.Equal(100, vc.HullPoints);
        Assert.True(vc.DeathAnimOn && !vc.HoverActive);
        // During the death animation a hit does not count as a kill. After 102 frames hover is
        // back on.
        Assert.False(vc.GotHit(500));
        run.Exec("frames 102");
        Assert.True(!vc.DeathAnimOn && vc.HoverActive);
    }

    [Fact]
    public void J21_AnImpactOverFiftyTakesTheShieldDownAndDamagesTheHull()
    {
        var run = Grab();
        VehicleController vc = Going(run);
        // One crate per pass stands 2.8 units ahead. Only the faster pass counts as an impact,
        // taking 33 hull and setting shieldDown while ShieldEnergy stays at 100.
        foreach (float speed in new[] { 0.4f, 1 })
        {
            var crate = new GameObject("Crate");
            crate.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
            crate.transform.position = vc.transform.position + vc.transform.forward * 2.8f;
            vc.rigidbody.velocity = vc.transform.forward * speed;
            run.Exec("frames 1");
            // The crate is removed at once, so the second pass meets only its own crate.
            UnityEngine.Object.DestroyImmediate(crate);
        }
        Assert.Equal(100 - 33, vc.HullPoints);
        Assert.Equal(100f, vc.ShieldEnergy);
        Assert.True(vc.shieldDown);
    }

    [Fact]
    public void EnergySplitStepsWithADAndSkipsTheWeaponInSpeedButNotInDemolition()
    {
        var run = Grab();
        VehicleController vc = Spawned(run);
        run.Exec("frames 20");
        // In Speed, D steps the split 2, 3, 0 and A steps back 3, 2, 0, never landing on 1.
        Assert.Equal(new[] { 2, 3, 0, 3, 2, 0 }, new[] { "D", "D", "D", "A", "A", "A" }.Select(k =>
        {
            run.Exec("key " + k, "frames 1");
            return vc.selectedDistibution;
        }).ToArray());
        // In Mode 1, D from 0 lands on 1.
        vc.Mode = 1;
        run.Exec("key D");
        Assert.Equal(1, vc.selectedDistibution);
        // Lifted 20 units into the air, the craft's split moves to 2 on its own within two frames.
        vc.transform.position += Vector3.up * 20;
        run.Exec("frames 2");
        Assert.Equal(2, vc.selectedDistibution);
    }

    [Fact]
    public void J22_EnginesBoosterHoverEmissionAndTrailFollowTheDriving()
    {
        var run = Grab();
        VehicleController vc = Going(run);
        var hover = vc.GetComponent<HoverAnimations>();
        var trail = vc.GetComponent<Trails>();
        Assert.Equal(0, vc.engines.Engines[0].startLifetime);
        Assert.Equal(0, vc.engines.Booster[0].startLifetime);
        Assert.InRange(hover.HoverSystems[2].emissionRate, 10, 30);
        Assert.Equal(hover.Emission[2], hover.HoverSystems[2].emissionRate);

        run.Exec("key UpArrow+Q 20");
        Assert.Equal(0.4f, vc.engines.Engines[1].startLifetime, 2);
        Assert.Equal(0.8f, vc.engines.Booster[0].startLifetime, 2);
        // Input.Hold keeps both keys down across the frames Until runs, until Release.
        Input.Hold(new[] { KeyCode.UpArrow, KeyCode.Q });
        Until(run, () => trail.Alpha > 0, 100);
        Input.Release();
        Assert.Equal(trail.Alpha, trail.Trail[0].renderer.material.GetColor("_TintColor").a);
        // Coasting from the boost, the craft leaves the road within 100 frames. The 50 frames
        // after that let the engines and hover emission fall off.
        Until(run, () => Height(vc) < 0, 100);
        run.Exec("frames 50");
        Assert.Equal(0, hover.HoverSystems[0].emissionRate);
        Assert.InRange(vc.engines.Engines[0].startLifetime, 0, 0.01f);
        Assert.InRange(vc.engines.Booster[0].startLifetime, 0, 0.01f);
    }
}
