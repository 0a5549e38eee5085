/*
 * Abstract base giving projectiles a weapon number, damage and speed.
 */
using UnityEngine;

public abstract class Projectile : MonoBehaviour {
	public int WeaponNumber;

	public int damage;
	public int speed;
}
