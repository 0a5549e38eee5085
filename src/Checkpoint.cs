/*
 * Runs one trigger per checkpoint, named "Checkpoint" plus its index, to enforce passing them in
 * order. It times laps at checkpoint 0, records lap statistics on the car's profile, and moves the
 * highlight to the next checkpoint.
 */
using UnityEngine;
using System.Collections.Generic;

public class Checkpoint : MonoBehaviour {
	public int numberOfCheckpoints;
	public float distOnTrack;
	public GameObject[] CheckModells;
	// Use this for initialization
	void Start () {
		// Only the first checkpoint starts highlighted.
		if(gameObject.name == "Checkpoint0"){
			foreach(GameObject CM in CheckModells){
				CM.GetComponent<CheckPointModell>().Activate();
			}
		}
	}

	// Update is called once per frame
	void Update () {
	
	}

void OnTriggerEnter(Collider other){
		// Only locally spawned ships react; remote copies are skipped by name.
		if(other.name.Contains("SF") && other.name.Contains("(Clone)") && !other.name.Contains("Remote")){
			VehicleController VC = (VehicleController) other.gameObject.GetComponent("VehicleController");
			// Dropping the 10-character prefix leaves the index, so "Checkpoint3" gives 3.
			int n = int.Parse(name.Remove(0,10));
			// Hits count only when they are the car's expected waypoint, so skipping a checkpoint
			// stalls progress.
			if(VC.nextWaypoint == n){
				VC.lastWaypoint = n;				
				renderer.material.color = new Color(0,1,0,0.25f);

				// Passing checkpoint 0 closes the running lap. lap > 1 after the increment means a
				// full lap has been driven, so only then are distance, lap count and time
				// credited.
				if(n == 0){if(VC.lap > 0){
					VC.lastLapTime = Time.time - VC.lastLapStart; 
					if(VC.lastLapTime < VC.bestLapTime){VC.bestLapTime = VC.lastLapTime;}}
					
					VC.lap += 1;
					
					if(VC.lap > 1){
						VC.character.Miles  = VC.character.Miles + VC.LapProgress;
						VC.character.LapsFinished  = VC.character.LapsFinished + 1;
						VC.character.RaceTime = VC.character.RaceTime + (int)VC.lastLapTime;
					}
					VC.lastLapStart = Time.time;
					VC.LapProgress = 0;
				}
				GameObject NextCheck = null;
				// Wraps after the last checkpoint. With 5 checkpoints, passing 4 makes 0 next.
				if(n + 1 == numberOfCheckpoints){
					VC.nextWaypoint = 0;
					NextCheck = GameObject.Find("Checkpoint" + "0");
					NextCheck.renderer.material.color = new Color(1,0,0,0.25f);
				} else {
					VC.nextWaypoint = n + 1;
					NextCheck = GameObject.Find("Checkpoint" + (n + 1).ToString());
					NextCheck.renderer.material.color = new Color(1,0,0,0.25f);
				}
				// Moves the green markers from this checkpoint to the next one.
				foreach(GameObject CM in CheckModells){
					CM.GetComponent<CheckPointModell>().Deactivate();
				}
				foreach(GameObject CM in NextCheck.GetComponent<Checkpoint>().CheckModells){
					CM.GetComponent<CheckPointModell>().Activate();
				}
			
			 }
		}
	}
}
