/*
 * Timed mine: the owning client in a joined room damages nearby players once the deadline passes,
 * then replaces the mine with a networked explosion.
 */
using UnityEngine;

public class MineTimer : MonoBehaviour {
	public float TimeToExplosion;
	private float releaseTime;
	
	public GameObject mySelf;
	public GameObject MineExplosion;
	
	private void Start()
	{
		// This turns the relative delay into an absolute deadline: a delay of 5 set at 12 seconds
		// gives 17.
		TimeToExplosion+= Time.realtimeSinceStartup;
	}
	
	private void Update()
	{
		if (Time.realtimeSinceStartup >= TimeToExplosion) {
			PhotonView pv = (PhotonView) gameObject.GetComponent("PhotonView");
			if (PhotonNetwork.connectionStateDetailed == PeerState.Joined && pv.isMine) {
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("Player")) {
					NetworkVehicle nv = (NetworkVehicle) go.GetComponent("NetworkVehicle");
					PhotonView pvOther = (PhotonView) go.GetComponent("PhotonView");
					
					float distance = (transform.position - nv.transform.position).magnitude;
					if (distance <  100.0f) {
						// Damage falls linearly with distance: 30 units away gives 100 - 30 = 70,
						// and the cast truncates, so 99.6 units gives 1.
						pvOther.RPC ("GotHit", pvOther.owner , new object[]{100 - (int) distance, pv.owner});
					}
				}
				PhotonNetwork.Instantiate("MineExplosion", mySelf.transform.position, mySelf.transform.rotation,1);
				PhotonNetwork.Destroy (mySelf);
			}
		}
	}
}
