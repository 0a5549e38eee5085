/*
 * Moves a projectile along its own ray-marched position rather than through physics, drawing it as
 * a short line. When it reaches what a raycast found ahead, the owner destroys it over the network
 * and sends damage to a hit vehicle. Awake derives the weapon number from the object name and
 * loads the matching sound and explosion prefabs, FixedUpdate advances and detects the hit, and
 * OnDestroy places the explosion.
 */
using UnityEngine;

public class StandardBullet : Projectile
{
	
	public Vector3 start ;
	public Vector3 actPos ;
	public Vector3 direction ;	
	public Vector3 target ;
	public GameObject mySelf;
	
	private LineRenderer lr ;
	private bool hit;	
	private GameObject explosion ;
	private RaycastHit hitpoint = new RaycastHit() ;	
	
	
	void Awake() {
		lr = mySelf.GetComponent("LineRenderer") as LineRenderer ;
		start = transform.position ;
		actPos = start ;
		direction = transform.forward ;
		// For example "Projectile03(Clone)" gives 3, which the D2 format turns back into "03" for
		// the resource names.
		WeaponNumber = int.Parse(name.Replace("Projectile","").Replace("(Clone)","")) ;
		explosion = Resources.Load("ProjectileExplosion" + WeaponNumber.ToString("D2")) as GameObject ;
		GameObject sound = Resources.Load("ProjectileSound" + WeaponNumber.ToString("D2")) as GameObject ;
		Instantiate(sound,start,transform.rotation) ;
		hitpoint.point = new Vector3(0,0,0) ;
	}
	
	void FixedUpdate() {
		if (Physics.Raycast( actPos,direction, out hitpoint)) {
			target = hitpoint.point ;
			Vector3 difVec = actPos - target ;
			float travel = difVec.magnitude ;
			// A hit counts once the surface is no farther than one step: with speed 500 and a 0.02
			// step, anything within 10 units ends the flight.
			if (travel > (speed*direction*Time.deltaTime).magnitude) {
				lr.SetPosition(0,actPos) ;
				lr.SetPosition(1,actPos+direction*20) ;
				actPos += (speed*direction*Time.deltaTime) ;
			}
			else {
				// hit stops the destroy and the damage from running again on later steps before
				// destruction completes.
				if (!hit) {
					hit = true ;
					lr.enabled = false;					
					PhotonView photonView = gameObject.GetComponent("PhotonView") as PhotonView ;
					if ((PhotonNetwork.connectionStateDetailed == PeerState.Joined) && photonView.isMine) {
						PhotonNetwork.Destroy(mySelf) ;
					}
					if ((hitpoint.collider.name.Contains("modell")) || (hitpoint.collider.name == "Shield")) {
						// has hit a vehicle, damage it if it's not mine
						PhotonView hitVehiclePV = hitpoint.collider.transform.parent.gameObject.GetComponent("PhotonView") as PhotonView ;
						// Only the shooter's instance sends damage, and never to its own vehicle.
						if(!hitVehiclePV.isMine && photonView.isMine) {
							hitVehiclePV.RPC("GotHit", hitVehiclePV.owner, damage, photonView.owner);
						}
					}
				}
			}
		} else {
			if (!hit) {
				lr.SetPosition(0,actPos) ;
				lr.SetPosition(1,actPos+direction*30) ;
				actPos += (speed*direction*Time.deltaTime) ;
			}
		}
	}
	
	void OnDestroy() {
		if (explosion != null) {
			// A zero point or a missing transform selects the fallback position 20 units ahead of
			// the last position.
			if ((hitpoint.point != Vector3.zero)&&(hitpoint.transform != null)) {
				Instantiate(explosion,hitpoint.point,hitpoint.transform.rotation) ;
			} else {
				Instantiate (explosion,actPos+direction*20,Quaternion.identity) ;
			}
		}
	}
}
