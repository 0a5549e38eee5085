/*
 * Shows a checkpoint marker as inactive (red) or active (green) by tinting its second material and
 * every child LineRenderer. Awake caches the renderers and starts in red.
 */
using UnityEngine;

public class CheckPointModell : MonoBehaviour {
	private LineRenderer[] myLRs;
	// Use this for initialization
	void Awake () {
		// The object needs at least two materials.
		gameObject.renderer.materials[1].color = Color.red;
		this.myLRs = this.gameObject.GetComponentsInChildren<LineRenderer>();
		foreach(LineRenderer LR in myLRs){
			LR.SetColors(Color.red,Color.red);
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
	public void Activate(){
		gameObject.renderer.materials[1].color = Color.green;
		foreach(LineRenderer LR in myLRs){
			LR.SetColors(Color.green,Color.green);
		}
	}
	
	public void Deactivate(){
		gameObject.renderer.materials[1].color = Color.red;
		foreach(LineRenderer LR in myLRs){
			LR.SetColors(Color.red,Color.red);
		}
	}
}
