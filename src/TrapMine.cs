/*
 * Equipment that drops three networked mines from the local vehicle's SecondaryWeaponSlot. Init
 * locates the player whose NetworkVehicle is flagged as its own, caches that slot and prepares a
 * short-range audio source. Activate spawns the mines and plays the drop sound.
 */
using UnityEngine;

public class TrapMine : Equipment
{
	private GameObject myVehicle ;
	private Transform SecondaryWeaponSlot ;	
	private AudioSource Sound ;	
	private AudioClip ActivationSound ;	
	
	public override void Init() {
		Rate = 15 ;
		GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
		foreach(GameObject player in players) {
			if((player.GetComponent("NetworkVehicle") as NetworkVehicle).myVehicle) {
				myVehicle = player ;
				SecondaryWeaponSlot = player.transform.FindChild("SecondaryWeaponSlot") ;		
			}			
		}
		
		ActivationSound = Resources.Load("DropSound", typeof(AudioClip)) as AudioClip ;		
		Sound = gameObject.AddComponent("AudioSource") as AudioSource ;		
		Sound.rolloffMode = AudioRolloffMode.Linear ;		
		Sound.maxDistance = 100 ;		
		Sound.volume = 0.3f ;		
	}
	
	void Update() {
	}
	
	public override void Activate() {
		// Mines are created only while joined to a room; the sound plays either way.
		if(PhotonNetwork.connectionStateDetailed == PeerState.Joined) {
			// The three mines sit at the slot and 2 units to its right and left, all with the
			// slot's rotation.
			GameObject rightMine = PhotonNetwork.Instantiate("TrapMine", SecondaryWeaponSlot.transform.position + SecondaryWeaponSlot.transform.right * 2,SecondaryWeaponSlot.rotation, 1) ;
			GameObject centerMine = PhotonNetwork.Instantiate("TrapMine", SecondaryWeaponSlot.transform.position,SecondaryWeaponSlot.rotation, 1) ;
			GameObject leftMine = PhotonNetwork.Instantiate("TrapMine", SecondaryWeaponSlot.transform.position - SecondaryWeaponSlot.transform.right * 2,SecondaryWeaponSlot.rotation, 1) ;
			// Each mine starts with the vehicle's current velocity, so it carries the vehicle's
			// motion.
			rightMine.transform.rigidbody.velocity = myVehicle.rigidbody.velocity ;
			centerMine.transform.rigidbody.velocity = myVehicle.rigidbody.velocity ;
			leftMine.transform.rigidbody.velocity = myVehicle.rigidbody.velocity ;
		}			
		Sound.PlayOneShot(ActivationSound) ;
	}
}
