/*
 * Equipment that drops a networked barrier from the local player's secondary weapon slot. Init
 * finds that slot and sets up the drop sound, so it has to run before Activate.
 */
using UnityEngine;

public class SlowDownBarrier : Equipment {

	Transform SecondaryWeaponSlot;
	AudioSource Sound;
	AudioClip ActivationSound;
	

	public override void Init(){
		Rate = 15;
		GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
		foreach (GameObject go in players) {
			// Only the vehicle flagged myVehicle supplies the slot; if none match,
			// SecondaryWeaponSlot stays null.
			if ((go.GetComponent("NetworkVehicle") as NetworkVehicle).myVehicle) {
				SecondaryWeaponSlot = go.transform.FindChild("SecondaryWeaponSlot");
			}
		}
		ActivationSound = (AudioClip)Resources.Load ("DropSound", typeof(AudioClip));
		Sound = (AudioSource)gameObject.AddComponent ("AudioSource");
		Sound.rolloffMode = AudioRolloffMode.Linear;
		Sound.maxDistance = 100f;
		Sound.volume = 0.3f;
	
 	}

	public override void Activate(){

		if (PhotonNetwork.connectionStateDetailed == PeerState.Joined) {
			PhotonNetwork.Instantiate("SlowDownBarrier", SecondaryWeaponSlot.transform.position,  SecondaryWeaponSlot.rotation, 1);
		}

		// The sound plays whether or not the barrier was spawned.
		Sound.PlayOneShot (ActivationSound);
	}
}
