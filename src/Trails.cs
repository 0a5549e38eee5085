/*
 * Each frame sets every listed trail's material tint to white with Alpha as the alpha.
 */
using UnityEngine;

public class Trails : MonoBehaviour
{
	public TrailRenderer[] Trail ;
	public float Alpha ;
	void Start() {
		
	}
	void Update() {
		foreach(TrailRenderer TR in Trail) {
		TR.renderer.material.SetColor("_TintColor",new Color(1,1,1,Alpha)) ;
		}
	}
}
