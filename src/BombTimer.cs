/*
 * Counts down a placed bomb and, on the owning client, damages nearby players and replaces the
 * bomb with an explosion. Start turns the relative delay into an absolute fixedTime and disables
 * the script for non-owners.
 */
using UnityEngine;

public class BombTimer : MonoBehaviour {

	public float TimeToExplosion = 0;
	public int Damage;
	public int Range;
	float releaseTime;
	public GameObject mySelf;
	
	public GameObject MineExplosion;
	
	PhotonView myPV;
	
	// Use this for initialization
	void Start () {
		TimeToExplosion = TimeToExplosion + Time.fixedTime;
		
		myPV = gameObject.GetComponent("PhotonView") as PhotonView;
		if(myPV!=null && !myPV.isMine)
		{
			this.enabled = false;
		}
	}

	// Update is called once per frame
	void Update () {
		if(Time.fixedTime >= this.TimeToExplosion && PhotonNetwork.connectionStateDetailed == PeerState.Joined &&myPV.isMine)
		{
            foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player"))
            {
				NetworkVehicle networkVehicle = player.GetComponent("NetworkVehicle") as NetworkVehicle;
				PhotonView targetPV = player.GetComponent("PhotonView") as PhotonView;
				float distance = (transform.position - networkVehicle.transform.position).magnitude;
				if(distance <= Range)
				{	
					// Damage falls off linearly and is truncated, so Damage 100, Range 10,
					// distance 4 gives 60; the bomb's owner is sent as the attacker.
					targetPV.RPC("GotHit",targetPV.owner,(int)(Damage*(1 - (distance/Range))),myPV.owner);
				}
			}
           	PhotonNetwork.Instantiate("BarrelExplosion",mySelf.transform.position,mySelf.transform.rotation,1);
			PhotonNetwork.Destroy(mySelf);
		}
	}
	
}
