/*
 * Moves the camera after target each physics step in one of two modes. While lerping is set, it
 * eases toward a fixed offset behind the target and clears the flag once settled. Otherwise it
 * follows with a proportional step, pulling in, shaking and widening the view as speed rises.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {

	public Transform target;
	GameObject lookHelper;
	
	public float KP;
	public float KD;
	public float KI;
	
	public float RotSpeed;
	
	public Vector3 cameraBase; 
	public Vector3 cameraTarget;
	
	// actual camera base and camera target
	public Vector3 actCamBase;		
	public Vector3 actCamTarget;
	
	// current camera base and camera target
	public Vector3 cCamBase;
	public Vector3 cCamTarget;
	
	public float shakeAmp;
	
	public float vel;
	Vector3 oldPos = new Vector3();
	
	public bool lerping;
	// Use this for initialization
	void Start () {
		cameraBase = new Vector3(0, 8, -15);
		cameraTarget = new Vector3(0, 4, 0);
		KP = 0.5f;
		RotSpeed = 1;
		lookHelper = new GameObject();
	}
	
	void FixedUpdate () {
		if(target != null)
		{	
			if(lerping)
			{
				// Offsets are rotated into the target's frame, so cameraBase (0, 8, -15) stays 8
				// up and 15 behind it.
				actCamBase = target.position + target.rotation*cameraBase;
				actCamTarget = target.position + target.rotation*cameraTarget;
				
				lookHelper.transform.position = actCamBase;
				lookHelper.transform.LookAt(actCamTarget, target.up);
	
				transform.position = Vector3.Lerp(transform.position , actCamBase, Time.fixedDeltaTime * 3);
				transform.rotation = Quaternion.Slerp(transform.rotation, lookHelper.transform.rotation, Time.fixedDeltaTime * 3);
				
				// Abbruchkritierien
				// Lerping ends only when both the last camera position and the stored target point
				// lie within 0.01 of their desired points.
				if((cCamBase - actCamBase).magnitude< 0.01)
				{
					
					if((cCamTarget - actCamTarget).magnitude<0.01)
					 {
						lerping = false;
					}
				}
				
				cCamBase = transform.position;
				cCamTarget = actCamTarget;
			}
			else
			{
					//linear ansatz geschwindigkeitsdings, 120 soll 2000 -> vel/2000 fkt 
					vel = 3.6f*Vector3.Distance(oldPos,target.position)/Time.deltaTime;
	
					// vel is distance moved per second times 3.6, and the offset shrinks with it:
					// vel 1000 halves the distance, vel 2000 puts the camera on the target.
					actCamBase = target.position + target.rotation*cameraBase*(1 - vel/2000);
					
					
					// CameraShake
					
					Vector3 shake = new Vector3(Random.value*shakeAmp, Random.value*shakeAmp, Random.value*shakeAmp);
					if(vel>550)
					{
						// At vel 600 each axis shifts by up to 50 times shakeAmp.
						actCamBase += shake*(vel-550);
					}
					
					actCamTarget = target.position + target.rotation*cameraTarget;
					
					oldPos = target.position;
					
					// With KP 0.5 the stored points close half their remaining gap each step, so a
					// gap of 4 becomes 2.
					cCamBase += GetOffset(actCamBase, cCamBase);
					cCamTarget += GetOffset(actCamTarget, cCamTarget);
					
					transform.position = cCamBase;
					transform.rotation = Quaternion.Slerp(transform.rotation, target.rotation, Time.deltaTime * RotSpeed);
					transform.LookAt(cCamTarget, transform.up);
				
					// At vel 400 the field of view is 70.
					Camera.main.fov = 50 + vel/800*40;
			}
		}
	}
	
	Vector3 GetOffset (Vector3 setpoint, Vector3 val)
	{
	    Vector3 error = setpoint - val;		// Calculate Difference to target
		return KP * error;
	}
	
	public void ForcePosition()
	{
		actCamBase = target.position + target.rotation*cameraBase;
		actCamTarget = target.position + target.rotation*cameraTarget;
		
		cCamBase = actCamBase;
		cCamTarget = actCamTarget;
		
		// Resetting oldPos keeps the next speed estimate from reading the snap as motion.
		oldPos = target.position;
		
		transform.position = actCamBase;
		transform.LookAt(cCamTarget, target.up);
				
		vel= 0;
	}
}
