/*
 * Gives the local player's vehicle a timed forward push. Init finds the vehicle whose
 * NetworkVehicle is flagged as its own and prepares an audio source. Activate then opens a window
 * in which FixedUpdate applies 30000 force along the vehicle's forward axis on each physics step.
 * Init has to run before Activate, which uses the sound.
 */
using UnityEngine;

public class SuperBoost : Equipment {
	
	private GameObject myVehicle ;
	private VehicleController vc ;
	private bool activated ;
	private float lastActivation ;
	private AudioSource Sound ;
	private AudioClip ActivationSound ;
	
	public override void Init() {
		Rate = 30 ;
		GameObject[] players = GameObject.FindGameObjectsWithTag("Player") ;
		foreach(GameObject player in players) {
			if((player.GetComponent("NetworkVehicle") as NetworkVehicle).myVehicle) {
				myVehicle = player ;
				vc = myVehicle.GetComponent("VehicleController") as VehicleController ;
			}
		}
		ActivationSound = Resources.Load("SuperBoostSound", typeof(AudioClip)) as AudioClip ;		
		Sound = gameObject.AddComponent("AudioSource") as AudioSource ;		
		Sound.rolloffMode = AudioRolloffMode.Linear ;
		Sound.maxDistance = 800 ;
		Sound.volume = 0.8f ;
		Sound.pitch = 1 ;
		Sound.dopplerLevel = 0.2f ;		
	}
	
	void FixedUpdate() {
		if(activated) {
			vc.engines.BoosterOn = true ;
			myVehicle.rigidbody.AddForce(myVehicle.rigidbody.transform.forward * 30000) ;
			// Ends the boost once more than 3 seconds of fixed time have passed since Activate.
			if(Time.fixedTime - lastActivation > 3) {
				activated = false ;
			}
		}
	}
	
	public override void Activate() {
		lastActivation = Time.fixedTime ;
		activated = true ;
		Sound.PlayOneShot(ActivationSound) ;
	}
}
