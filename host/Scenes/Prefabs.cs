// The racers SF01–SF06, their guns GUN01–GUN06 and the paints SF01TEX–SF09TEX, as the hangar's
// preview and Guns.Mount load them from Resources.
using UnityEngine;

public static partial class Scenes
{
    static partial void RegisterPrefabs()
    {
        for (int i = 1; i <= 6; i++)
        {
            string n = i.ToString("D2");
            int weapon = i;
            Engine.RegisterAsset("SF" + n, () => Racer("SF" + n));
            Engine.RegisterAsset("GUN" + n, () => Gun(weapon));
        }
        for (int i = 1; i <= 9; i++)
        {
            string paint = "SF" + i.ToString("D2") + "TEX";
            Engine.RegisterAsset(paint, () => Blank(paint));
        }
    }

    static GameObject Racer(string name)
    {
        var racer = Make(name, null, typeof(Rigidbody), typeof(BoxCollider), typeof(VehicleController), typeof(NetworkVehicle),
            typeof(VehicleAssign), typeof(EngineAnimations), typeof(HoverAnimations), typeof(Trails), typeof(Guns), typeof(PhotonView));
        racer.tag = "Player";
        racer.GetComponent<BoxCollider>().size = new Vector3(2, 1, 4);
        Hull("modell", racer.transform, new Vector3(2, 1, 4));
        Hull("Shield", racer.transform, new Vector3(2.4f, 1.4f, 4.4f));

        // the four corners the hover rays start from, each with its hover particles
        string[] rays = { "FrontLeftRay", "FrontRightRay", "RearLeftRay", "RearRightRay" };
        var hover = new ParticleSystem[4];
        for (int i = 0; i < 4; i++)
            hover[i] = Place(rays[i], racer.transform, new Vector3(i % 2 == 0 ? -1 : 1, 0, i < 2 ? 2 : -2)).AddComponent<ParticleSystem>();
        racer.GetComponent<HoverAnimations>().HoverSystems = hover;
        Place("SecondaryWeaponSlot", racer.transform, new Vector3(0, 0, -3));

        var engines = racer.GetComponent<EngineAnimations>();
        engines.Engines = new ParticleSystem[0];
        engines.Booster = new ParticleSystem[0];
        racer.GetComponent<Trails>().Trail = new TrailRenderer[0];
        racer.GetComponent<Guns>().MountPoints = new[] {
            Place("GunMountLeft", racer.transform, new Vector3(-1.2f, 0, 1)).transform,
            Place("GunMountRight", racer.transform, new Vector3(1.2f, 0, 1)).transform };
        return racer;
    }

    /// <summary>The hull or the shield: a placeholder box, its collider and the particles it bursts into.</summary>
    static void Hull(string name, Transform parent, Vector3 size)
    {
        var hull = Make(name, parent, typeof(MeshRenderer), typeof(ParticleSystem));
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
        stats.Damage = 5 * weapon;
        stats.FireRate = 0.1f + 0.05f * weapon;
        stats.Drain = 2 + weapon;
        stats.Speed = 300;
        Place("Projectile", gun.transform, new Vector3(0, 0, 1));
        Make("GM" + n, gun.transform, typeof(MeshRenderer));
        return gun;
    }
}
