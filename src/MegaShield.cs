/*
 * Equipment that keeps the local player's shield full for about three seconds after activation.
 * Init finds the local vehicle and sets up a sound source, Activate stamps the start time, and
 * FixedUpdate refills ShieldEnergy each physics step until the window ends.
 */
using UnityEngine;

public class MegaShield : Equipment
{
	private GameObject myVehicle;
	private VehicleController vc;

	private bool activated;
	private float lastActivation;

	private AudioSource Sound;
	private AudioClip ActivationSound;
	
	public override void Init ()
	{
		Rate = 30.0f;		
		
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Player")) {
			// When several Player objects report a local vehicle, the last one found is kept.
			if ((go.GetComponent("NetworkVehicle") as NetworkVehicle).myVehicle) {
				myVehicle = go;
				vc = (VehicleController) myVehicle.GetComponent("VehicleController");
			} 
		}
		
		ActivationSound = (AudioClip) Resources.Load("MegaShieldSound", typeof(AudioClip));
		
		Sound = (AudioSource)gameObject.AddComponent("AudioSource");
		Sound.rolloffMode = AudioRolloffMode.Linear;
		Sound.maxDistance = 800.0f;
		Sound.volume = 0.8f;
		Sound.pitch = 1.0f;
		Sound.dopplerLevel = 0.2f;
	}
	
	private void FixedUpdate ()
	{
		if (activated) {
			vc.shieldRenderer.material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 0.8f));
			vc.ShieldEnergy = vc.MaxShieldPoints;		
			
			// Each new Activate moves lastActivation forward, so it restarts the three-second
			// window.
			if (Time.fixedTime - lastActivation > 3.0f) {
				activated = false;
			}
		}
	}
	
	public override void Activate()
	{
		lastActivation = Time.fixedTime;
		activated = true;
		Sound.PlayOneShot (ActivationSound);
	}
}
