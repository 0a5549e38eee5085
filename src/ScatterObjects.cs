/*
 * Spawns Count random copies of the listed prefabs inside a cube of half-width Radius around
 * Center, and del removes every child again. Each copy gets a random rotation and a random base
 * scale on x, with y and z drawn near that base scale. Each copy is parented under this object,
 * which is what lets del find and remove them. Create builds a fresh host object named "Scatter"
 * that carries this component.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScatterObjects : MonoBehaviour {
	public Vector3 Center;
	public Vector2 Scale;
	public float Radius;
	public int Count;
	public float Deviation;
	public List<GameObject> toScatterObjects = new List<GameObject>();
	public GameObject newScatterObject;

	public static ScatterObjects Create() {
		GameObject gameObject = new GameObject();
		gameObject.name = "Scatter";
		ScatterObjects comp = (ScatterObjects)gameObject.AddComponent("ScatterObjects");
		return comp;
	}

	public void scatter() {
		for (int i = 0; i < Count; i++) {
			// The integer Random.Range excludes its upper bound, so idx covers every list entry
			// and never runs past the end.
			int idx = Random.Range(0, toScatterObjects.Count);
			Vector3 location = new Vector3(Random.Range(-Radius, Radius), Random.Range(-Radius, Radius), Random.Range(-Radius, Radius));
			float scale = Random.Range(Scale.x, Scale.y);
			// y and z stay within Deviation of the x scale: scale 2 with Deviation 0.5 gives y and
			// z between 1.5 and 2.5.
			float yScale = Random.Range(scale - Deviation, scale + Deviation);
			float zScale = Random.Range(scale - Deviation, scale + Deviation);
			GameObject newO = (GameObject)Instantiate(toScatterObjects[idx], Center + location, Quaternion.Euler(Random.Range(0f, 360f), Random.Range(0f, 360f), Random.Range(0f, 360f)));
			newO.transform.parent = gameObject.transform;
			newO.transform.localScale = new Vector3(scale, yScale, zScale);
		}
	}
	public void del()
	{
		int TObjects = gameObject.transform.childCount;
		// DestroyImmediate removes the child at once, so walking from the last index down keeps
		// the remaining indices valid.
		for(int i = TObjects - 1;i >= 0;i--)
		{
				DestroyImmediate(gameObject.transform.GetChild(i).gameObject);
		}
	}
}
