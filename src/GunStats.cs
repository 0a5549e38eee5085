/*
 * Plain per-gun values that Guns.Mount copies onto its own fields.
 */
using UnityEngine;

public class GunStats : MonoBehaviour
{
    public float FireRate;
    public int Drain;
    public int Damage;
    public int Speed;
}
