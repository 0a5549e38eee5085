/*
 * Caches eight start positions and the track spline's per-distance samples, and sets global
 * gravity. The getters look up samples by distance index, wrapping once past the end.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaceController : MonoBehaviour {

	GameObject[] Slots = new GameObject[8];
	
	List<Vector3> posOnDist = new List<Vector3>();
	List<Vector3> forwOnDist = new List<Vector3>();
	List<Vector3> upOnDist = new List<Vector3>();
	
	public int laps;
	
	public Vector3 gravity;


	void Awake () {
		Slots[0] = GameObject.Find("StartPosition1");
		Slots[1] = GameObject.Find("StartPosition2");
		Slots[2] = GameObject.Find("StartPosition3");
		Slots[3] = GameObject.Find("StartPosition4");
		Slots[4] = GameObject.Find("StartPosition5");
		Slots[5] = GameObject.Find("StartPosition6");
		Slots[6] = GameObject.Find("StartPosition7");
		Slots[7] = GameObject.Find("StartPosition8");
		
		GameObject go = GameObject.Find("Track");
		Spline spline = (Spline) go.GetComponent("Spline");
		// These share the Spline's lists rather than copying them.
		posOnDist = spline.posOnDist;
		forwOnDist = spline.forwOnDist;
		upOnDist = spline.upOnDist;
		
		Physics.gravity = gravity;
	}

	
	void Update () {
		
	}
	
	public Transform getSlot(int number) {
		// A missing slot reruns all of Awake, which also re-reads the spline and resets gravity.
		if (Slots[number] == null) Awake();
		
		return Slots[number].transform;
	}
	
	/// <summary>
	/// With 500 samples, 510 maps to 10 and -3 maps to 497; indexes more than one lap outside the
	/// range throw.
	/// </summary>
	public Vector3 getPosByDist(int dist) {
		if (dist >= 0) {
			if (dist < posOnDist.Count) {
				return posOnDist[dist];
			}
			return posOnDist[dist - posOnDist.Count];
		}
		return posOnDist[posOnDist.Count + dist];
	}

	/// <summary>
	/// Only overshoot past the end wraps here; negative indexes are not handled.
	/// </summary>
	public Vector3 getForwByDist(int dist) {
		if (dist < forwOnDist.Count) {
			return forwOnDist[dist];
		}
		return forwOnDist[dist - forwOnDist.Count];
	}

	public Vector3 getUpByDist(int dist) {
		if (dist < upOnDist.Count) {
			return upOnDist[dist];
		}
		return upOnDist[dist - forwOnDist.Count];
	}
	
	/// <summary>
	/// Highest valid distance index.
	/// </summary>
	public int getMaxDist() {
		return posOnDist.Count - 1;
	}
}
