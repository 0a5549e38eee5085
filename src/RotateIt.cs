using UnityEngine;

public class RotateIt : MonoBehaviour {
	public GameObject rotor;
	public float speed;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (rotor != null) {
			// Turns the rotor about its own up axis by speed per second, scaled by frame time.
			rotor.transform.RotateAroundLocal(Vector3.up, speed*Time.deltaTime);
		}
	}
}
