/*
 * Drops a networked barrel bomb from the local player's vehicle. Init must run before Activate: it
 * finds the Player whose NetworkVehicle has myVehicle set, keeps it and its SecondaryWeaponSlot
 * child, and sets up the drop sound. Activate spawns the bomb at that slot, moving with the
 * vehicle, only while joined to a room, yet plays the sound either way.
 */
using UnityEngine;

public class BarrelBomb : Equipment {
	
	GameObject myVehicle;
	Transform SecondaryWeaponSlot;
	
	private AudioSource Sound;
	
	private AudioClip ActivationSound;
	
	public override void Init () {
        Rate = 15;	
		
        foreach(GameObject player in GameObject.FindGameObjectsWithTag("Player"))
			{
				if((player.GetComponent("NetworkVehicle") as NetworkVehicle).myVehicle)
				{
					myVehicle = player;
					SecondaryWeaponSlot = player.transform.FindChild("SecondaryWeaponSlot");
				}
			}
			
		ActivationSound = (AudioClip)Resources.Load("DropSound", typeof(AudioClip));
			
		Sound = gameObject.AddComponent("AudioSource") as AudioSource;
		Sound.rolloffMode = AudioRolloffMode.Linear;
		Sound.maxDistance = 100;
		Sound.volume = 0.3f;
    }
	
	void Update () {
	}
	
	public override void Activate() {
		
		if(PhotonNetwork.connectionStateDetailed == PeerState.Joined)
		{
			GameObject bomb = PhotonNetwork.Instantiate("BarrelBomb", SecondaryWeaponSlot.transform.position,SecondaryWeaponSlot.rotation,1);
			bomb.rigidbody.velocity = myVehicle.rigidbody.velocity;
		}
		
		Sound.PlayOneShot(ActivationSound);
	}
}
