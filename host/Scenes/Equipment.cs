// What the equipment drops and plays: the bodies BarrelBomb and TrapMine (networked by RigidAssign
// and NetworkRigidbody), the SlowDownBarrier with its growing field, the explosions that take
// themselves away (DestroyDelayed), and the sounds DropSound, SuperBoostSound, MegaShieldSound and
// HoverJumpSound.
using System;
using UnityEngine;

public static partial class Scenes
{
    static partial void RegisterEquipment()
    {
        foreach (var clip in new[] { "DropSound", "SuperBoostSound", "MegaShieldSound", "HoverJumpSound" })
            Engine.RegisterAsset(clip, () => new AudioClip { name = clip });
        foreach (var explosion in new[] { "BarrelExplosion", "TrapMineExplosion", "MineExplosion" })
            Engine.RegisterAsset(explosion, () =>
            {
                var blast = Make(explosion, null, typeof(ParticleSystem), typeof(PhotonView));
                var destroy = blast.AddComponent<DestroyDelayed>();
                (destroy.mySelf, destroy.delay) = (blast, 2);
                return blast;
            });
        Engine.RegisterAsset("BarrelBomb", () =>
        {
            var bomb = Body("BarrelBomb", typeof(BombTimer));
            var timer = bomb.GetComponent<BombTimer>();
            (timer.TimeToExplosion, timer.Damage, timer.Range, timer.mySelf) = (3, 80, 30, bomb);
            return bomb;
        });
        Engine.RegisterAsset("TrapMine", () =>
        {
            var mine = Body("TrapMine", typeof(TrapMineBehavior), typeof(MineTimer));
            var trigger = mine.AddComponent<BoxCollider>();
            (trigger.isTrigger, trigger.size) = (true, new Vector3(2, 2, 2));
            var behavior = mine.GetComponent<TrapMineBehavior>();
            (behavior.Damage, behavior.Range, behavior.activationTime, behavior.mySelf) = (50, 20, 1, mine);
            var timer = mine.GetComponent<MineTimer>();
            (timer.TimeToExplosion, timer.mySelf) = (10, mine);
            return mine;
        });
        Engine.RegisterAsset("SlowDownBarrier", () =>
        {
            // the field grows from 1 to maxSize: then a wall 24 wide, 6 high and 2.4 deep across the road
            var barrier = Make("SlowDownBarrier");
            var field = Make("Field", barrier.transform, typeof(MeshRenderer));
            var trigger = field.AddComponent<BoxCollider>();
            (trigger.isTrigger, trigger.size) = (true, new Vector3(2, 0.5f, 0.2f));
            var behavior = field.AddComponent<SlowDownBehavior>();
            (behavior.maxSize, behavior.getActiveTime, behavior.lifeTime) = (12, 0.5f, 8);
            return barrier;
        });
    }

    /// <summary>A dropped body: the owner streams it, the others follow (RigidAssign turns NetworkRigidbody on).
    /// It floats where it was dropped and slows to a stop, as the plain physics has no road to rest it on.</summary>
    static GameObject Body(string name, params Type[] behaviours)
    {
        var body = Make(name, null, typeof(MeshRenderer), typeof(Rigidbody), typeof(PhotonView), typeof(RigidAssign), typeof(NetworkRigidbody));
        foreach (var t in behaviours) body.AddComponent(t);
        (body.rigidbody.mass, body.rigidbody.drag, body.rigidbody.useGravity) = (20, 1, false);
        body.GetComponent<NetworkRigidbody>().enabled = false;
        return body;
    }
}
