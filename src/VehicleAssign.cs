/*
 * Configures each networked vehicle as it is instantiated, so only the owner's copy keeps
 * VehicleController running, while every copy has its NetworkVehicle enabled and observed.
 */
using UnityEngine;

public class VehicleAssign : MonoBehaviour
{
	
	void OnPhotonInstantiate(PhotonMessageInfo msg) {
		
		PhotonView myPV = gameObject.GetComponent("PhotonView") as PhotonView ;
		if (myPV.isMine) {
			// if it's mine, assign the positions from the controller for remote access			
			NetworkVehicle myControl = GetComponent("NetworkVehicle") as NetworkVehicle ;
			myControl.enabled = true ;
			myControl.myVehicle = true ;
			// Observing NetworkVehicle makes Photon serialize it, and myVehicle marks the local
			// vehicle that SuperBoost and TrapMine search for.
			myPV.observed = myControl ;
		} else {
			name += "Remote" ;
			NetworkVehicle myControl = GetComponent("NetworkVehicle") as NetworkVehicle ;
			VehicleController myActuator = gameObject.GetComponent("VehicleController") as VehicleController ;		
			myActuator.enabled = false ;			
			myControl.enabled = true ;
			myControl.myVehicle = false ;
			myPV.observed = myControl ;
		}
	}
	
}
