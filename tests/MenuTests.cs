/*
 * Checks the ship menus by starting a fresh game, clicking controls by their labels and reading
 * back three things: the text dump from the screen command, which of the four named cameras is
 * enabled, and the lines saved in the run's PlayerPrefs file. AtMain seeds that file before the
 * landing page's Play click, so each test starts from a chosen profile. A later AtMain given one
 * run's saved file shows what persists across runs. Most checks match exact label text together
 * with the GUI style name in brackets, so renaming a style breaks them.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>A fresh player at Main with its own PlayerPrefs file, reached from the landing page so that Main reads it.</summary>
    static Run AtMain(string prefs = "")
    {
        var run = new Run("level_splash_test");
        // This is written before Play so that Main starts from this profile. Entries are key=value
        // lines separated by newlines, as in "credits=1500\nxp=7000".
        File.WriteAllText(run.Prefs, prefs);
        run.Exec("click Play", "frames 2");
        return run;
    }

    /// <summary>
    /// Joins the names of the enabled cameras with commas, so an expected single name also asserts
    /// that the other three are disabled.
    /// </summary>
    static string Cameras() =>
        string.Join(",", new[] { "Hangar", "Bridge", "Restroom", "Storage" }.Where(n => Run.Find(n).GetComponent<Camera>().enabled));

    /// <summary>
    /// The lines are compared whole, so a check such as "Q=2" matches only that exact saved value.
    /// </summary>
    static string[] Prefs(Run run) => File.ReadAllLines(run.Prefs);

    [Fact]
    public void J3_ScreensSwitchTheOneCameraAndWindowQualityFullscreenMute()
    {
        var run = AtMain();
        // Each entry is a button, the camera it enables and the window title. Quarters shows the
        // Restroom camera, and Credits and Controls share Storage.
        foreach (var (button, camera, title) in new[] { ("Hangar", "Hangar", "Hangar"), ("Bridge", "Bridge", "Bridge"),
            ("Quarters", "Restroom", "Quarters"), ("Credits", "Storage", "Credits"), ("Controls", "Storage", "Controls") })
        {
            string screen = run.Exec("click " + button, "frames 1", "screen");
            Assert.Equal(camera, Cameras());
            Assert.Contains("Label \"" + title + "\" [style55]", screen);
        }
        // Next moves the hangar to a craft that is not owned, so leaving for the Bridge is refused
        // with a message and the Hangar camera stays on.
        run.Exec("click Hangar", "frames 1", "click Next", "frames 1");
        Assert.Contains("Items in vehicle configuration not available", run.Exec("click Bridge", "frames 2", "screen"));
        Assert.Equal("Hangar", Cameras());

        // The saved Q number does not follow the buttons' order: Medium saves 2, High 0 and Low 1.
        foreach (var (button, saved) in new[] { ("Medium", 2), ("High", 0), ("Low", 1) })
        {
            run.Exec("click " + button, "frames 1");
            Assert.Contains("Q=" + saved, Prefs(run));
        }
        // After entering full screen, the same button reads Exit full-screen. The assert then
        // reads whatever the game last set on Screen.fullScreen.
        Assert.Contains("Button \"Exit\nfull-", run.Exec("click full-", "frames 1", "screen"));
        run.Exec("click Exit", "frames 1");
        Assert.False(Screen.fullScreen);
        // Mute pauses the AudioListener and relabels its button Unmute, and Unmute clears the
        // pause.
        Assert.Contains("Button \"Unmute\"", run.Exec("click Mute", "frames 1", "screen"));
        Assert.True(AudioListener.pause);
        run.Exec("click Unmute", "frames 1");
        Assert.False(AudioListener.pause);
    }

    [Fact]
    public void J4_HangarStepsRebuildThePreviewSaveAndBuy()
    {
        var run = AtMain("credits=1000");
        // With the first craft, Acceleration shows two pips; after Next, Racer 2 shows one.
        Assert.Contains("\"Acceleration\" [style19]\nLabel \"\" [Pip]\nLabel \"\" [Pip]\nLabel \"Speed\"", run.Exec("click Hangar", "frames 1", "screen"));
        string screen = run.Exec("click Next", "frames 2", "screen");
        Assert.Contains("Label \"Racer 2\" []", screen);
        Assert.Contains("\"Acceleration\" [style19]\nLabel \"\" [Pip]\nLabel \"Speed\"", screen);
        GameObject preview = Run.Find("SF02(Clone)");
        // Only one Player-tagged object exists, so the old preview was replaced rather than kept
        // beside the new one.
        Assert.Single(Engine.Objects, g => g.tag == "Player");
        Assert.Equal(Run.Find("ModellPos").transform.position, preview.transform.position);
        // Gun mounts are the preview's direct children tagged Gun, in hierarchy order.
        Assert.Equal(new[] { "GUN01", "GUN02" }, preview.transform.Cast<Transform>().Where(t => t.tag == "Gun").Select(t => t.name));

        // 1000 credits buy Racer 2 exactly, leaving a balance of 0 and drawing the name in style8.
        // What is owned is saved under uV.
        Assert.Contains("Label \"Racer 2\" [style8]", run.Exec("click 1000", "frames 2", "screen"));
        Assert.Contains("Label \"0\" [style7]", run.Exec("screen"));
        Assert.Contains("uV=7", Prefs(run));

        Assert.Contains("Label \"Paint 4\" []", run.Exec("click Next 2", "frames 2", "screen"));
        Assert.Equal("SF04TEX", Run.Find("modell").GetComponent<MeshRenderer>().material.GetTexture("_MainTex").name);
        // With 0 credits left, the 600 price is refused.
        Assert.Contains("Not enough credits.", run.Exec("click 600", "frames 2", "screen"));

        screen = run.Exec("click Next 3", "frames 1", "click Next 4", "frames 2", "screen");
        Assert.Contains("Label \"Gun 2\" [style8]", screen);
        Assert.Contains("Label \"Damage 10,", screen);
        Assert.Contains("Label \"Mega Shield\" [style8]", screen);
        Assert.Contains("Label \"Keeps the shield full for 3 seconds.\"", screen);
        // The chosen weapon is mounted on the preview at once, with GM02 under GUN01.
        Assert.NotNull(Run.Find("SF02(Clone)").transform.FindChild("GUN01").FindChild("GM02"));
        Assert.Contains("Label \"Slow-Down Barrier\" []", run.Exec("click Previous 4", "frames 1", "click Previous 4", "frames 2", "screen"));
        // Two Previous clicks from Mega Shield (index 1) go from 1 to 0 and then wrap to 5, the
        // Slow-Down Barrier.
        Assert.Equal(new[] { "selectedVehicle=1", "selectedTexture=3", "selectedWeapon=1", "selectedEquip=5" }, Prefs(run).Where(l => l.StartsWith("selected")));
    }

    [Fact]
    public void J5_QuartersSpendsPointsAndGrabItSavesThem()
    {
        var run = AtMain("xp=7000");
        // xp=7000 gives three unspent skill points.
        Assert.Contains("\"Available Skill Points\" [style12]\nLabel \"3\"", run.Exec("click Quarters", "frames 1", "screen"));
        // Three raises leave one point, so the notice is still absent; one more raise spends the
        // last point.
        string screen = run.Exec("click Raise", "frames 1", "click Raise", "frames 1", "click Raise 2", "frames 2", "screen");
        Assert.DoesNotContain("-- No skill points --", screen);
        Assert.Contains("Label \"2\" [style18]", screen);
        Assert.Contains("-- No skill points --", run.Exec("click Raise 3", "frames 2", "screen"));
        // Raised levels stay unsaved until Grab It! is clicked.
        Assert.DoesNotContain("speedLevel=2", Prefs(run));
        run.Exec("click Grab It!", "frames 1");
        Assert.Contains("handlingLevel=1", Prefs(run));

        // A new run seeded with the saved file shows both raised levels and no points left.
        screen = AtMain(File.ReadAllText(run.Prefs)).Exec("click Quarters", "frames 1", "screen");
        Assert.Contains("Label \"2\" [style18]", screen);
        Assert.Contains("Label \"1\" [style18]", screen);
        Assert.Contains("\"Available Skill Points\" [style12]\nLabel \"0\"", screen);
    }

    [Fact]
    public void J6_PlanetOneOpensItsOrbitPlanetTwoStaysShutBelowLevel5()
    {
        var run = AtMain();
        // At the default experience, Planet 2 is locked: clicking it loads nothing and it is drawn
        // with the locked picture.
        Assert.DoesNotContain("loaded", run.Exec("click Planet 2", "frames 3"));
        Assert.Contains("<Planet02Locked>", run.Exec("screen"));
        Assert.Contains("level PlanetOrbit01 loaded", run.Exec("click Planet 1", "frames 3"));
        Assert.Equal("P01", Run.Find("Code").GetComponent<HRNetwork>().PlanetName);
    }

    [Fact]
    public void PlanetTwoOpensFromLevel5()
    {
        // xp=16000 reaches level 5, which unlocks Planet 2.
        var run = AtMain("xp=16000");
        Assert.Contains("<Planet02>", run.Exec("screen"));
        Assert.Contains("level PlanetOrbit02 loaded", run.Exec("click Planet 2", "frames 2"));
    }

    [Fact]
    public void J7_CreditsLinksOpenThroughThePageControlsShowItsPicture()
    {
        var run = AtMain();
        run.Exec("click Credits", "frames 1");
        // Each link label is paired with the URL it opens. The open goes through
        // Application.ExternalEval, which the stub prints as page: eval.
        foreach (var (link, url) in new[] { ("http://www.freesfx", "http://www.freesfx.co.uk"), ("Freesound.org", "http://www.freesound.org/"),
            ("This pack", "http://www.freesound.org/people/SoundUser/packs/1094/"), ("Music by", "http://www.radio-artist.example/"),
            ("Copyright", "http://www.texture-artist.example"), ("Spiral", "http://www.spiralgraphics.biz/"), ("Game-Icons", "http://game-icons.net"),
            ("Xirod", "http://typodermicfonts.com") })
            Assert.Contains("page: eval window.open('" + url + "','", run.Exec("click " + link, "frames 1"));
        Assert.Contains("Texture <Controls>", run.Exec("click Controls", "frames 1", "screen"));
    }

    [Fact]
    public void J8_ProfileKeptAcrossRunsAndALockedSelectionResets()
    {
        // Buying Racer 2 for 1000 of the 1500 credits leaves 500, which the second run reads back.
        // That run also shows level 3 for 7000 xp and the name Guest, with no portal login.
        var run = AtMain("credits=1500\nxp=7000");
        run.Exec("click Hangar", "frames 1", "click Next", "frames 1", "click 1000", "frames 1");
        var again = AtMain(File.ReadAllText(run.Prefs));
        string screen = again.Exec("click Hangar", "frames 1", "screen");
        Assert.Contains("Label \"500\" [style7]", screen);
        Assert.Contains("Label \"Racer 2\" [style8]", screen);
        screen = again.Exec("click Quarters", "frames 1", "screen");
        Assert.Contains("Label \"Guest\" [style25]", screen);
        Assert.Contains("\"Current Level\" [style12]\nLabel \"3\"", screen);

        // These saved selections are locked for this profile, so the hangar falls back to Racer 1
        // and Paint 3.
        screen = AtMain("selectedVehicle=1\nselectedTexture=4\nuV=5").Exec("click Hangar", "frames 1", "screen");
        Assert.Contains("Label \"Racer 1\" [style8]", screen);
        Assert.Contains("Label \"Paint 3\" [style8]", screen);
    }

    [Fact]
    public void J9_PortalLoginNamesTheProfile()
    {
        var run = AtMain();
        // The portal's loaded message carries a user id, a name and a token separated by bars. The
        // id and token land on the portal object and the name on the profile.
        run.Exec("send KongregateAPI OnKongregateAPILoaded 7|pilot|token");
        var portal = Run.Find("KongregateAPI").GetComponent<KongregateAPI>();
        Assert.True(portal.isKongregate);
        Assert.Equal((7, "token"), (portal.userId, portal.gameAuthToken));
        // Close on the orbit screen returns to Main.
        Assert.Contains("level Main loaded", run.Exec("click Planet 1", "frames 2", "click Close", "frames 2"));
        Assert.Contains("Label \"pilot\" [style25]", run.Exec("click Quarters", "frames 1", "screen"));
    }

    [Fact]
    public void J10_ShipMenuSwitchesCamerasClosesWindowsAndTheCameraObjectCycles()
    {
        var run = new Run("ship_menu");
        run.Exec("frames 1");
        var window = Run.Find("MenuWindow").GetComponent<MainMenuGUI>();
        Assert.True(window._showWindow);
        foreach (var (button, camera) in new[] { ("Bridge", "Bridge"), ("Quarters", "Restroom"), ("Credits", "Storage"), ("Hangar", "Hangar") })
        {
            run.Exec("click " + button, "frames 1");
            Assert.Equal(camera, Cameras());
        }
        Assert.False(window._showWindow);
        // Each press of CameraSwitch moves to the next camera, wrapping from Hangar back to
        // Bridge.
        foreach (var camera in new[] { "Bridge", "Restroom", "Storage", "Hangar" })
        {
            run.Exec("mouse CameraSwitch down", "frames 1");
            Assert.Equal(camera, Cameras());
        }
        // The fullscreen button toggles Screen.fullScreen on each click.
        run.Exec("click fullscreen", "frames 1");
        Assert.True(Screen.fullScreen);
        run.Exec("click fullscreen", "frames 1");
        Assert.False(Screen.fullScreen);
    }

    [Fact]
    public void J11_MusicFadesOnLevel0PlaysElsewhereAndOnePlayerSurvives()
    {
        var run = new Run("0_Intro");
        // BGSound has two sources. On level 0 the first starts quiet, below 0.2, and both stop
        // within 750 frames.
        AudioSource[] sources = Run.Find("BGSound").GetComponents<AudioSource>();
        run.Exec("frames 1");
        Assert.True(sources[0].isPlaying && sources[0].volume < 0.2f);
        run.Exec("frames 750");
        Assert.All(sources, s => Assert.False(s.isPlaying));
        // Leaving level 0 starts both sources again at their own volumes.
        run.Exec("mouse IntroPlanet down", "frames 100");
        Assert.All(sources, s => Assert.True(s.isPlaying));
        Assert.InRange(sources[0].volume, 0.1f, 0.2f);
        Assert.InRange(sources[1].volume, 0.3f, 0.75f);
        Assert.Contains("level Main loaded", run.Exec("click Play", "frames 2", "click Planet 1", "frames 2", "click Close", "frames 2"));
        // After the trip back to Main, only one BGSound exists, and it is the one from the intro.
        Assert.Equal(sources[0].gameObject, Assert.Single(Engine.Objects, g => g.name == "BGSound"));
    }

    [Fact]
    public void J13_PlanetInformationFromItsFileTracksAskForTheTestTrackReturnToShip()
    {
        // The planet's details come from a file; the screen must show its name and description and
        // no exception text.
        var run = new Run("planet_information");
        string screen = run.Exec("frames 1", "screen");
        Assert.Contains("Box \"Planet 1\" [style0]", screen);
        Assert.Contains("Box \"A dry world of canyons, dust and old mining roads.", screen);
        Assert.DoesNotContain("Exception", screen);
        foreach (var track in new[] { "Track 01", "Track 02", "Track 03" }) Assert.Contains("Button \"" + track + "\"", screen);
        Assert.Contains("level main_menu loaded", run.Exec("click Return to Ship", "frames 2"));
        // Track 02 asks for the test track scene, whose name appears in the output.
        Assert.Contains("01_test_track", new Run("planet_information").Exec("frames 1", "click Track 02", "frames 1"));
    }
}
