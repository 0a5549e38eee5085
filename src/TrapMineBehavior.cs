/*
 * Arms a dropped mine after activationTime seconds. When the owner's copy is entered by a collider
 * whose name starts with "SF", it damages every player within Range and replaces itself with a
 * networked explosion.
 */
using UnityEngine;

public class TrapMineBehavior : MonoBehaviour
{	
	public int Damage ;
	public int Range ;
	private float releaseTime ;	
	public float activationTime ;
	public GameObject mySelf ;
	public GameObject MineExplosion ;
	private PhotonView myPV ;
	
	void Awake() {
		myPV = mySelf.GetComponent("PhotonView") as PhotonView ;
		if (myPV != null) {
			if (!myPV.isMine) {
				// Trigger messages still reach disabled behaviours, which is why OnTriggerEnter
				// also checks isMine.
				enabled = false ;
			}
		}
		releaseTime = Time.fixedTime ;
	}
	
	void Update() {
	}
	
	void OnTriggerEnter(Collider other) {
		if((Time.fixedTime - releaseTime > activationTime)&&other.name.StartsWith("SF")&&myPV.isMine) {
			GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
			foreach(GameObject player in players) {
				NetworkVehicle networkVehicle = player.GetComponent("NetworkVehicle") as NetworkVehicle ;
				PhotonView targetPV = player.GetComponent("PhotonView") as PhotonView ;
				float distance = (transform.position - networkVehicle.transform.position).magnitude ;
				// Damage 100, Range 50 and a distance of 20 give 100*(1-0.4) = 60; the cast to int
				// truncates any fraction.
				if(distance <= Range) {
					// linear attenuation over the range
					targetPV.RPC("GotHit", targetPV.owner, (int)(Damage * (1-distance/Range)), myPV.owner);
				}
			} 
						
			PhotonNetwork.Instantiate("TrapMineExplosion",mySelf.transform.position,mySelf.transform.rotation, 1);
			PhotonNetwork.Destroy(mySelf) ;
		}
	}
}
