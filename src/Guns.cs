/*
 * Builds and fires a vehicle's weapons. Mount replaces the guns under a parent with fresh prefab
 * instances at every mount point, naming them GUN01, GUN02 and so on. fire then cycles through
 * those names, spawning one networked projectile per call from the next gun in turn.
 */
using UnityEngine;

public class Guns : MonoBehaviour
{
    public Transform[] MountPoints;

    public float FireRate;
    public int Drain;
    public int Damage;
    public int Speed;

    public int selectedWeapon;
    public int selectedTexture;

    /// <summary>
    /// A 1-based index of the gun that fires next, wrapping back to 1 after MountPoints.Length.
    /// </summary>
    int firePos = 1;

    public Transform nextFirePos
    {
        get
        {
            Transform gun = gameObject.transform.FindChild("GUN" + firePos.ToString("D2"));
            return gun.FindChild("Projectile");
        }
    }
    public void Mount(Transform parent)
    {
        foreach (GameObject gun in GameObject.FindGameObjectsWithTag("Gun"))
        {
            if (gun.transform.parent == parent)
            {
                DestroyImmediate(gun);
            }
        }
        int count = 1;
        foreach (Transform mp in MountPoints)
        {
            // Prefab and texture names use the 1-based selection padded to two digits, so
            // selectedWeapon 0 loads GUN01 and selectedTexture 2 loads SF03TEX.
            GameObject gun = (GameObject)Resources.Load("GUN" + (selectedWeapon + 1).ToString("D2"));
            gun = (GameObject)Instantiate(gun, mp.position, mp.rotation);
            gun.transform.localScale = parent.localScale;
            Texture2D gunTex = (Texture2D)Resources.Load("SF" + (selectedTexture + 1).ToString("D2") + "TEX");
            ((MeshRenderer)gun.transform.FindChild("GM" + (selectedWeapon + 1).ToString("D2")).GetComponent("MeshRenderer")).material.SetTexture("_MainTex", gunTex);
            GunStats myStats = (GunStats)gun.GetComponent("GunStats");
            // Each mounted gun overwrites these fields, so the stats of the last mount point
            // remain.
            FireRate = myStats.FireRate;
            Drain = myStats.Drain;
            Damage = myStats.Damage;
            Speed = myStats.Speed;
            gun.name = "GUN" + count.ToString("D2");
            gun.transform.parent = parent;
            count++;
        }
    }

    public void fire(bool all, Vector3 direction, ref GameObject Vehicle)
    {
        if (!all)
        {
            Transform gun = Vehicle.transform.FindChild("GUN" + firePos.ToString("D2"));
            Transform firePoint = gun.transform.FindChild("Projectile");
            firePoint.LookAt(firePoint.position + 1000f * direction);
            // Spawn offset of two physics steps of the vehicle's travel; at 100 units per second
            // and a 0.02 step, the shot starts 4 units ahead.
            Vector3 vel = Vehicle.rigidbody.velocity * Time.fixedDeltaTime * 2f;

            if (PhotonNetwork.connectionStateDetailed == PeerState.Joined)
            {
                GameObject shot = PhotonNetwork.Instantiate("Projectile" + (selectedWeapon + 1).ToString("D2"), firePoint.position + vel, firePoint.rotation, 1);
                Projectile myProjectile = (Projectile)shot.GetComponent("Projectile");
                myProjectile.WeaponNumber = selectedWeapon;
                myProjectile.damage = Damage;
                myProjectile.speed = Speed;
            }
            // Advances even when not joined, when no shot is spawned.
            firePos++;
            if (firePos > MountPoints.Length)
            {
                firePos = 1;
            }
        }
    }
}
