// The guns' shots, as Guns.fire and StandardBullet load them: Projectile01–06 (StandardBullet,
// its LineRenderer and PhotonView), the explosion where a shot ends, the sound where it starts;
// and the lock-on markers a racer draws.
using UnityEngine;

public static partial class Scenes
{
    static partial void RegisterWeapons()
    {
        for (int i = 1; i <= 6; i++)
        {
            string n = i.ToString("D2");
            Engine.RegisterAsset("Projectile" + n, () => Shot(n));
            Engine.RegisterAsset("ProjectileExplosion" + n, () => Passing("ProjectileExplosion" + n, "ProjectileHit", typeof(ParticleSystem)));
            Engine.RegisterAsset("ProjectileSound" + n, () => Passing("ProjectileSound" + n, "ProjectileShot" + n));
        }
    }

    static GameObject Shot(string n)
    {
        var shot = Make("Projectile" + n, null, typeof(LineRenderer), typeof(PhotonView));
        var bullet = shot.AddComponent<StandardBullet>();
        bullet.mySelf = shot;
        // the gun's values, so that the copies on the other players' screens fly as the owner's does
        GunStats stats = ((GameObject)Resources.Load("GUN" + n)).GetComponent<GunStats>();
        (bullet.damage, bullet.speed) = (stats.Damage, stats.Speed);
        return shot;
    }

    /// <summary>An effect that plays its sound once and is gone a second later.</summary>
    static GameObject Passing(string name, string clip, params System.Type[] components)
    {
        var effect = Make(name, null, components);
        Sound(effect, clip).Play();
        var end = effect.AddComponent<DestroyDelayed>();
        (end.mySelf, end.delay) = (effect, 1);
        return effect;
    }

    /// <summary>The lock-on markers a racer draws over the craft ahead.</summary>
    static void Sights(VehicleController vc) =>
        (vc.TargetRect, vc.TargetRectLock, vc.GunHash, vc.GunHashLock, vc.Dot, vc.DotLocked) =
            (Blank("TargetRect"), Blank("TargetRectLock"), Blank("GunHash"), Blank("GunHashLock"), Blank("Dot"), Blank("DotLocked"));
}
