/*
 * Gives the local player's vehicle an upward jump that switches hover off for two seconds. Init
 * finds the Player-tagged object whose NetworkVehicle flags it as the player's own and caches its
 * controller. Activate adds an upward velocity change of 25 and plays the sound. Update turns
 * hover back on afterwards.
 */
using UnityEngine;

public class HoverJump : Equipment {

    private GameObject myVehicle;
    private VehicleController vc;
    private bool activated;
    private float lastActivation;
    private AudioSource Sound;
    private AudioClip ActivationSound;

    public override void Init() {
        this.Rate = 10f;
        GameObject[] allPlayers = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject player in allPlayers)
        {
            // If several vehicles match, the last one found is kept.
            if ((player.GetComponent("NetworkVehicle") as NetworkVehicle).myVehicle) 
            {
                this.myVehicle = player;
                this.vc = (VehicleController)this.myVehicle.GetComponent("VehicleController");
            }
        }
        this.ActivationSound = (AudioClip)Resources.Load("HoverJumpSound", typeof(AudioClip));
        this.Sound = (AudioSource)gameObject.AddComponent("AudioSource");
        this.Sound.rolloffMode = AudioRolloffMode.Linear;
        this.Sound.maxDistance = 100f;
        this.Sound.volume = 0.3f;
    }

    void Update() {
        // Activate stamps Time.fixedTime, so the 2-second wait is measured on the same clock.
        if (this.activated && (Time.fixedTime - lastActivation) > 2.0f) 
        {
            this.vc.HoverActive = true;
            this.activated = false;
        }
    }

    public override void Activate() {
        this.vc.HoverActive = false;
        this.lastActivation = Time.fixedTime;
        this.activated = true;
        this.myVehicle.rigidbody.AddForce(this.myVehicle.rigidbody.transform.up * 25f, ForceMode.VelocityChange);
        this.Sound.PlayOneShot(this.ActivationSound);
    }
}
