/*
 * Editor helper whose gizmo shows a green dot and, when selected, writes its offset from the
 * matching spline point into that point's tangent.
 */
using UnityEngine;


[ExecuteInEditMode()]
public class TangentPoint : MonoBehaviour {

	void OnDrawGizmos() {	
		if (!Application.isPlaying) {
			Gizmos.DrawIcon(transform.position, "GreenDot.png" ,false);
		}
	}
	
	void OnDrawGizmosSelected() {	
		if (!Application.isPlaying) {
			
			// Every "t" in the name becomes "p", so "t4" finds "p4".
			string pointName = name.Replace("t","p") ;
			GameObject sp = GameObject.Find(pointName) ;			
			SplinePoint SP = sp.GetComponent("SplinePoint") as SplinePoint ;			
			SP.tangent = transform.position - sp.transform.position ;
		}
	}
	
	
}
