// The ship's menus: Main (also main_menu) with hangar, bridge, quarters and credits; the ship menu
// of CreateBasicMenu; the planet orbits; the planet information; and the portal and music objects
// that several scenes carry.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// These two arrays run in parallel: Orbit picks both entries at index planet minus 1, and
    /// MainMenu passes both arrays to the menu as they are.
    /// </summary>
    static readonly string[] PlanetNames = { "Planet 1", "Planet 2" };
    static readonly string[] PlanetDescriptions = {
        "A dry world of canyons and old mining roads. Open to every pilot.",
        "A storm world of ice bridges. Open from level 5." };
    /// <summary>
    /// The three equipment arrays run in parallel. Index 3 is class BarrelBomb, shown as "Barrel
    /// Bomb" with its description. The last three class names are the prefabs Equipment.cs
    /// registers.
    /// </summary>
    static readonly string[] EquipmentClasses = { "SuperBoost", "MegaShield", "HoverJump", "BarrelBomb", "TrapMine", "SlowDownBarrier" };
    static readonly string[] EquipmentNames = { "Super Boost", "Mega Shield", "Hover Jump", "Barrel Bomb", "Trap Mine", "Slow-Down Barrier" };
    static readonly string[] EquipmentDescriptions = {
        "Pushes the racer forward for 3 seconds.", "Keeps the shield full for 3 seconds.", "Throws the racer up over what is ahead.",
        "Drops a barrel that explodes behind the racer.", "Lays three mines across the track.", "Drops a barrier that slows whoever hits it." };

    static partial void RegisterMenus()
    {
        // Both scene names build the same menu through MainMenu.
        Engine.RegisterScene("Main", MainMenu);
        Engine.RegisterScene("main_menu", MainMenu);
        Engine.RegisterScene("ship_menu", ShipMenu);
        Engine.RegisterScene("PlanetOrbit01", () => Orbit(1));
        Engine.RegisterScene("PlanetOrbit02", () => Orbit(2));
        Engine.RegisterScene("planet_information", () =>
        {
            var info = Make("PlanetInformation").AddComponent<addPlanetInformation>();
            info.interfaceSkin = Skin("InterfaceSkin", 67);
            info.asset = (TextAsset)Resources.Load("PlanetInfo01");
        });
        // The text is read from Resources/PlanetInfo01.txt beside the executable each time the
        // asset is made. If the file is missing, File.ReadAllText throws.
        Engine.RegisterAsset("PlanetInfo01", () => new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "PlanetInfo01.txt"))));
    }

    static void MainMenu()
    {
        GUISkin skin = MenuSkin();
        // Index 1 enables only the Bridge camera, so the main menu opens on the bridge.
        Camera[] cams = Cameras(1);
        Portal();
        Music();
        var modellPos = Place("ModellPos", null, new Vector3(0, 0, 10));

        var code = Make("Code");
        var profile = code.AddComponent<CharacterProfile>();
        // There are 51 thresholds, 500·(i+1)·(i+2): 1000, 3000 and 6000 for i of 0, 1 and 2, up to
        // 1,326,000 at i of 50.
        profile.LevelXP = Enumerable.Range(0, 51).Select(i => 500 * (i + 1) * (i + 2)).ToList();
        // The chained assignment gives all five mods the same value, 0.05.
        profile.speedMod = profile.handlingMod = profile.generatorMod = profile.targetMod = profile.energyMod = 0.05f;
        var net = code.AddComponent<HRNetwork>();
        net._interfaceSkin = skin;
        net.ModellPos = modellPos;
        net.GameGUI = (GameObject)Resources.Load("IngameGUI");
        net.startWaitTime = 10;
        net.Vehicles = Numbered("SF{0:D2}", 6);
        net.VehicleNames = Numbered("Racer {0}", 6);
        // Prices go up by 1000 from 0, so the first racer costs nothing. Paints, weapons and
        // equipment below follow the same pattern with steps of 200, 500 and 400.
        net.VehiclePrices = Enumerable.Range(0, 6).Select(i => 1000 * i).ToArray();
        net.Textures = Numbered("SF{0:D2}TEX", 9);
        net.TextureNames = Numbered("Paint {0}", 9);
        net.TexturePrices = Enumerable.Range(0, 9).Select(i => 200 * i).ToArray();
        net.Weapons = Numbered("GUN{0:D2}", 6);
        net.WeaponNames = Numbered("Gun {0}", 6);
        // Each gun prefab is loaded to read its GunStats. This relies on the GUN prefabs being
        // registered, which Start does before loading any scene. GUN01 gives Damage 5, FireRate
        // 0.15 and Drain 2.
        net.WeaponDescriptions = net.Weapons.Select(w => ((GameObject)Resources.Load(w)).GetComponent<GunStats>())
            .Select(s => "Damage " + s.Damage + ", a shot every " + s.FireRate + " s for " + s.Drain + " energy.").ToArray();
        net.WeaponPrices = Enumerable.Range(0, 6).Select(i => 500 * i).ToArray();
        net.Equipment = EquipmentClasses;
        net.EquipmentNames = EquipmentNames;
        net.EquipmentDescriptions = EquipmentDescriptions;
        net.EquipmentPrices = Enumerable.Range(0, 6).Select(i => 400 * i).ToArray();
        code.AddComponent<PhotonView>().viewID = new PhotonViewID(1, null);

        var menuObject = Make("MainMenu");
        var menu = menuObject.AddComponent<MainMenuGUI>();
        (menu.Hangar, menu.Bridge, menu.Restroom, menu.Storage) = (cams[0], cams[1], cams[2], cams[3]);
        // Each Sound call adds another AudioSource to the MainMenu object, so the three sounds are
        // separate sources.
        menu.menuSound = Sound(menuObject, "MenuClick");
        menu.screenSound = Sound(menuObject, "ScreenSlide");
        menu.errorSound = Sound(menuObject, "ErrorSound");
        menu.locked = Blank("Locked");
        menu.controls = Blank("Controls");
        menu.code = code;
        menu._interfaceSkin = skin;
        menu.planetNames = PlanetNames;
        menu.planetDescription = PlanetDescriptions;
        // Blank maps each name to a 1×1 texture: Planet01 and Planet02, then their Locked forms.
        menu.planetPictures = Numbered("Planet{0:D2}", 2).Select(Blank).ToArray();
        menu.planetPicturesLocked = Numbered("Planet{0:D2}Locked", 2).Select(Blank).ToArray();
    }

    /// <summary>CreateBasicMenu's buttons over the four cameras, the object that cycles them, and a window they close.</summary>
    static void ShipMenu()
    {
        // Index 0 enables only the Hangar camera. changeCamera below receives the same four
        // cameras in the same order.
        Camera[] cams = Cameras(0);
        var menu = Make("ShipMenu").AddComponent<CreateBasicMenu>();
        (menu.Hangar, menu.Bridge, menu.Restroom, menu.Storage) = (cams[0], cams[1], cams[2], cams[3]);
        menu._interfaceSkin = Skin("InterfaceSkin", 67);
        var switcher = Make("CameraSwitch", null, typeof(BoxCollider)).AddComponent<changeCamera>();
        (switcher.cam1, switcher.cam2, switcher.cam3, switcher.cam4) = (cams[0], cams[1], cams[2], cams[3]);
        // the window only keeps its open flag here: its own buttons would stand on the ship menu's
        var window = Make("MenuWindow");
        window.tag = "GUIWindow";
        window.AddComponent<MainMenuGUI>().enabled = false;
    }

    static void Orbit(int planet)
    {
        var orbit = Make("PlanetOrbit").AddComponent<OrbitGUI>();
        orbit._interfaceSkin = Skin("InterfaceSkin", 67);
        // Planet 2 gives "P02", the prefix of the track scene P02_01 that Tracks.cs registers.
        orbit.planetCode = "P" + planet.ToString("D2");
        orbit.planetName = PlanetNames[planet - 1];
        orbit.planetDescription = PlanetDescriptions[planet - 1];
        orbit.trackNames = Numbered("{0:D2}", 3);
        orbit.trackDescription = Numbered("Track {0:D2} of " + orbit.planetName + ".", 3);
        // For planet 1 these are P01_01 to P01_03, one picture per track name 01 to 03.
        orbit.trackPictures = Numbered(orbit.planetCode + "_{0:D2}", 3).Select(Blank).ToArray();
        orbit.roomsPerTrack = Enumerable.Repeat("0", 3).ToArray();
    }

    /// <summary>The portal's bridge, named as the page's callback and the profile look for it.</summary>
    static void Portal() => Make("KongregateAPI").AddComponent<KongregateAPI>();

    /// <summary>The music player: menu music and the ship's hum, both set to play on awake.</summary>
    static void Music()
    {
        var music = Make("BGSound");
        music.AddComponent<BGSoundBehavior>();
        // Play is called as each source is made: the menu music at 0.2 volume, the hum at 0.75.
        Sound(music, "MainMenuBGSound", 0.2f).Play();
        Sound(music, "ShipHumBGSound", 0.75f).Play();
    }

    static AudioSource Sound(GameObject go, string clip, float volume = 1)
    {
        var source = go.AddComponent<AudioSource>();
        // Each source gets a new placeholder clip that carries only the name asked for.
        source.clip = new AudioClip { name = clip };
        source.volume = volume;
        return source;
    }

    /// <summary>The cameras Hangar, Bridge, Restroom and Storage; only the one at index on is enabled.</summary>
    static Camera[] Cameras(int on) =>
        new[] { "Hangar", "Bridge", "Restroom", "Storage" }.Select((name, i) =>
        {
            var cam = Make(name).AddComponent<Camera>();
            // Only the camera at index on is enabled. For example, Cameras(1) leaves just the
            // Bridge camera on.
            cam.enabled = i == on;
            return cam;
        }).ToArray();

    /// <summary>
    /// Numbering starts at 1: Numbered("SF{0:D2}", 3) gives SF01, SF02 and SF03.
    /// </summary>
    static string[] Numbered(string format, int count) =>
        Enumerable.Range(1, count).Select(i => string.Format(format, i)).ToArray();

    /// <summary>The menu's skin, its arrow, raise and pip styles named for clicks and the screen.</summary>
    static GUISkin MenuSkin()
    {
        // The skin starts with 67 styles named style0 to style66. Only these four are renamed, and
        // every other style keeps its styleN name.
        GUISkin skin = Skin("InterfaceSkin", 67);
        skin.customStyles[1].name = "Next";
        skin.customStyles[6].name = "Previous";
        skin.customStyles[20].name = "Raise";
        skin.customStyles[58].name = "Pip";
        return skin;
    }
}
