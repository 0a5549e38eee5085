/*
 * Holds per-point spline data (position, tangent, twist, width, bumpyness, check and mesh
 * settings) on a scene object; while not playing, both gizmo callbacks copy the transform's
 * position into position, and TangentPoint writes the tangent from outside.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class SplinePoint : MonoBehaviour {
	
	public Vector3 position = new Vector3(0.0f,0.0f,0.0f);
	public Vector3 tangent = new Vector3(0.0f,0.0f,0.0f);
	public float twist = 0;
	public float width = 1;
	public Vector2 bumpyness = new Vector2(0.0f,0.0f);
	public bool isCheck;
	public Vector3 CheckSize = new Vector3(300,100,1);
	public float meshLength = 100;
	public GameObject CrossSection;
	
	public SplinePoint(string Name, Vector3 Position, Vector3 Tangent) {
		position = Position ;
		tangent = Tangent ;
		twist = 0.0f ;
		width = 1 ;
		CheckSize = new Vector3(300,100,1);
		meshLength = 100;
		bumpyness = new Vector2(0.0f,0.0f);
	}
	
	void OnDrawGizmos() {
		// Syncing happens only in edit mode, so position stays fixed while the game runs.
		if (!Application.isPlaying) {
			position = transform.position;
			Gizmos.DrawIcon(transform.position, "RedDot.png" ,false);
		}
	}
	
	void OnDrawGizmosSelected() {
		if (!Application.isPlaying) {
			position = transform.position;
		}
	}
}
