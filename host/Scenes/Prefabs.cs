// The racers SF01–SF06, their guns GUN01–GUN06 and the paints SF01TEX–SF09TEX, as the hangar's
// preview, Guns.Mount and the race's spawn load them from Resources.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    static partial void RegisterPrefabs()
    {
        for (int i = 1; i <= 6; i++)
        {
            string n = i.ToString("D2");
            // weapon copies i because a for loop has one variable shared by all lambdas; capturing
            // i itself would make every gun 7 once the loop ends. n is declared inside the loop,
            // so each lambda already gets its own.
            int weapon = i;
            Engine.RegisterAsset("SF" + n, () => Racer("SF" + n));
            Engine.RegisterAsset("GUN" + n, () => Gun(weapon));
        }
        for (int i = 1; i <= 9; i++)
        {
            // There are nine paints but six racers. Each paint is a 1×1 blank texture named
            // SF01TEX to SF09TEX.
            string paint = "SF" + i.ToString("D2") + "TEX";
            Engine.RegisterAsset(paint, () => Blank(paint));
        }
    }

    static GameObject Racer(string name)
    {
        var racer = Make(name, null, typeof(Rigidbody), typeof(BoxCollider), typeof(VehicleController), typeof(NetworkVehicle),
            typeof(VehicleAssign), typeof(EngineAnimations), typeof(HoverAnimations), typeof(Trails), typeof(Guns), typeof(PhotonView));
        // The racer is tagged "Player".
        racer.tag = "Player";
        // hull and its box inside the corners the hover rays start from, so that no ray starts on them
        racer.GetComponent<BoxCollider>().size = new Vector3(1.8f, 0.8f, 3.8f);
        var body = racer.rigidbody;
        body.mass = 100;
        body.angularDrag = 10;
        // The model box matches the collider, 1.8 × 0.8 × 3.8. The shield is 0.6 larger on every
        // axis.
        Hull("modell", racer.transform, new Vector3(1.8f, 0.8f, 3.8f));
        Hull("Shield", racer.transform, new Vector3(2.4f, 1.4f, 4.4f));

        // the four corners the hover rays start from, each with its hover particles
        string[] rays = { "FrontLeftRay", "FrontRightRay", "RearLeftRay", "RearRightRay" };
        var hover = new ParticleSystem[4];
        for (int i = 0; i < 4; i++)
            hover[i] = Place(rays[i], racer.transform, new Vector3(i % 2 == 0 ? -1 : 1, 0, i < 2 ? 2 : -2)).AddComponent<ParticleSystem>();
        racer.GetComponent<HoverAnimations>().HoverSystems = hover;
        // The secondary weapon slot sits 3 units behind the centre, on the racer's centre line.
        Place("SecondaryWeaponSlot", racer.transform, new Vector3(0, 0, -3));

        var engines = racer.GetComponent<EngineAnimations>();
        // Both engines sit at z −2.2, 0.6 to each side, with particles living 0.4 s. The booster
        // is centred and its particles live twice as long.
        engines.Engines = new[] { Particles("EngineLeft", racer.transform, -0.6f, 0.4f), Particles("EngineRight", racer.transform, 0.6f, 0.4f) };
        engines.Booster = new[] { Particles("Booster", racer.transform, 0, 0.8f) };
        // Trail x of −1 and 1 gives TrailLeft and TrailRight, both 2 units back.
        racer.GetComponent<Trails>().Trail = new[] { -1, 1 }.Select(x =>
            Place(x < 0 ? "TrailLeft" : "TrailRight", racer.transform, new Vector3(x, 0, -2)).AddComponent<TrailRenderer>()).ToArray();
        // The two gun mounts sit 1.2 to each side, 1 unit forward.
        racer.GetComponent<Guns>().MountPoints = new[] {
            Place("GunMountLeft", racer.transform, new Vector3(-1.2f, 0, 1)).transform,
            Place("GunMountRight", racer.transform, new Vector3(1.2f, 0, 1)).transform };

        var net = racer.GetComponent<NetworkVehicle>();
        // The engine sound loops and starts at 0.75 volume. The booster sound also loops but
        // starts at volume 0 and is not played here.
        net.engineSound = Sound(racer, "EngineSound", 0.75f);
        net.engineSound.loop = true;
        net.engineSound.Play();
        net.boosterSound = Sound(racer, "BoosterSound", 0);
        net.boosterSound.loop = true;

        // the inspector's values: gains for hover level 0..2 under the track's gravity of 20 on a mass of 100
        var vc = racer.GetComponent<VehicleController>();
        // The controller starts disabled. The fields below are only its saved values.
        vc.enabled = false;
        vc.EngineSound = net.engineSound;
        vc.BoosterSound = net.boosterSound;
        vc.guiSkin = Skin("InterfaceSkin", 67);
        vc.DirHintModell = (GameObject)Resources.Load("DirectionHint");
        Sights(vc);
        (vc.standardPropulsion, vc.standardRadialforce, vc.standardGeneratorRate, vc.standardTargetValue) = (2500, 8, 10, 1);
        (vc.standardMaxEnergyWeapon, vc.standardMaxEnergyBooster, vc.standardMaxEnergyShield, vc.MaxHullPoints) = (100, 100, 100, 100);
        (vc.BoosterUpEnergy, vc.BoosterDownEnergy, vc.ShieldUpEnergy, vc.ShieldDownEnergy) = (30, 5, 20, 5);
        (vc.BoosterEnergy, vc.BoosterPropulsion, vc.BoosterDrainRate, vc.MaxTargetLock) = (100, 10000, 25, 3);
        // Each of the four splits adds up to 1: 0.34+0.33+0.33, and 0.6+0.2+0.2 in three orders.
        vc.EnergyDistibution = new[] { new Vector3(0.34f, 0.33f, 0.33f), new Vector3(0.2f, 0.2f, 0.6f), new Vector3(0.6f, 0.2f, 0.2f), new Vector3(0.2f, 0.6f, 0.2f) };
        // The three hover levels differ only in setpoint height (2, 3, 4) and drag. The height
        // gains are the same for every level.
        vc.Setpoint = new[] { 2f, 3f, 4f };
        vc.drag = new[] { 0.6f, 0.5f, 0.4f };
        vc.KPHeight = new[] { 5000f, 5000f, 5000f };
        vc.KDHeight = new[] { 400f, 400f, 400f };
        vc.KIHeight = new[] { 2000f, 2000f, 2000f };
        vc.KPRoll = vc.KPPitch = new[] { 2000f, 2000f, 2000f };
        vc.KDRoll = vc.KDPitch = new[] { 100f, 100f, 100f };
        vc.KIRoll = vc.KIPitch = new[] { 100f, 100f, 100f };
        (vc.setpointRandomMax, vc.RayLengthFront, vc.RayLengthRear) = (0.1f, 6, 6);
        (vc.TorqueRoll, vc.TorquePitch, vc.TorqueYaw, vc.InAirYawMod, vc.PropMod) = (200, 200, 4000, 0.5f, 0.3f);
        (vc.resetPenalty, vc.invunerableTime) = (2, 2);
        return racer;
    }

    static ParticleSystem Particles(string name, Transform parent, float x, float lifetime)
    {
        var particles = Place(name, parent, new Vector3(x, 0, -2.2f)).AddComponent<ParticleSystem>();
        particles.startLifetime = lifetime;
        return particles;
    }

    /// <summary>The hull or the shield: a placeholder box, its collider and the particles it bursts into.</summary>
    static void Hull(string name, Transform parent, Vector3 size)
    {
        var hull = Make(name, parent, typeof(MeshRenderer), typeof(ParticleSystem));
        // The collider's mesh is a box of the given size, named after the part.
        hull.AddComponent<MeshCollider>().sharedMesh = Mesh.Box(name, size.x, size.y, size.z);
    }

    static GameObject Place(string name, Transform parent, Vector3 localPosition)
    {
        var go = Make(name, parent);
        go.transform.localPosition = localPosition;
        return go;
    }

    static GameObject Gun(int weapon)
    {
        string n = weapon.ToString("D2");
        var gun = Make("GUN" + n);
        gun.tag = "Gun";
        var stats = gun.AddComponent<GunStats>();
        // Damage and Drain both grow with the weapon number, so damage per unit of energy is 5w/2w
        // = 2.5 for every gun: GUN06 does 30 damage for 12 energy, with a shot every 0.4 s.
        stats.Damage = 5 * weapon;
        stats.FireRate = 0.1f + 0.05f * weapon;
        stats.Drain = 2 * weapon; // a tank of 100 does 250 damage: past a full shield and hull (201)
        stats.Speed = 300;
        // The Projectile child sits 1 unit ahead of the gun. GM01 to GM06 carry the gun's
        // renderer.
        Place("Projectile", gun.transform, new Vector3(0, 0, 1));
        Make("GM" + n, gun.transform, typeof(MeshRenderer));
        return gun;
    }
}
