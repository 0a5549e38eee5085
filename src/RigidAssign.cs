/*
 * On network instantiation, NetworkRigidbody is enabled, becomes the observed component, and is
 * marked local or remote; remote copies get "Remote" appended to their name.
 */
using UnityEngine;

public class RigidAssign : MonoBehaviour {
	private void OnPhotonInstantiate (PhotonMessageInfo msg)
	{
				
		PhotonView pv = (PhotonView) gameObject.GetComponent("PhotonView");
		if (pv.isMine) {
			NetworkRigidbody netBody = (NetworkRigidbody) GetComponent("NetworkRigidbody");
			netBody.enabled = true;
			netBody.myRigidbody = true;
			pv.observed = netBody;
		}
		else {
			name = name + "Remote";
			NetworkRigidbody netBody = (NetworkRigidbody) GetComponent("NetworkRigidbody");
			netBody.enabled = true;
			netBody.myRigidbody = false;
			pv.observed = netBody;
		}
	}
}
