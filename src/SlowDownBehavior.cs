/*
 * After a delay, grows the object toward maxSize, destroys its parent when its lifetime ends, and
 * marks matching vehicles that enter its trigger to slow down.
 */
using UnityEngine;

public class SlowDownBehavior : MonoBehaviour {
	float activationTime = 0f;
	public float maxSize = 0f;
	public float getActiveTime = 0f;
	public float lifeTime = 0f;

	void Start () {
		activationTime = Time.fixedTime;
	}

	void Update () {	
		if (gameObject.transform.localScale.x < maxSize && Time.fixedTime - activationTime > getActiveTime) {
			// Lerping by deltaTime closes a fraction of the remaining gap each frame, so growth
			// slows as the scale nears maxSize.
			gameObject.transform.localScale = Vector3.Lerp (gameObject.transform.localScale, new Vector3 (maxSize, maxSize, maxSize), Time.deltaTime);
		}

		// With getActiveTime 1 and lifeTime 5, the parent is destroyed about 6 seconds after
		// Start.
		if (Time.fixedTime - (activationTime + getActiveTime + lifeTime) > 0) {
			DestroyImmediate(gameObject.transform.parent.gameObject);
		}
	}

	void OnTriggerEnter(Collider other) {
		if (other.name.StartsWith ("SF") && !other.name.Contains("Remote")) {
			VehicleController vc = (VehicleController)other.GetComponent("VehicleController");
			vc.slowDown = true;
		}
	}
}
