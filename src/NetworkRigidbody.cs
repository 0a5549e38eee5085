using UnityEngine;

/// <summary>
/// Syncs one networked body (bombs and mines). As the observed component, the owner streams its
/// rigidbody, and remote copies apply it and predict motion between updates, as NetworkVehicle does.
/// </summary>
public class NetworkRigidbody : MonoBehaviour
{
	public bool myRigidbody = false;
	public double m_ExtrapolationLimit = 0.5;

	private float lastTimestamp;
	private Vector3 statePos;
	private Vector3 stateVelocity;
	private Quaternion stateRot = Quaternion.identity;
	private Vector3 stateAngularVelocity;

	private void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting) {
			stream.SendNext(rigidbody.position);
			stream.SendNext(rigidbody.velocity);
			stream.SendNext(rigidbody.rotation);
			stream.SendNext(rigidbody.angularVelocity);
		}
		else if (!myRigidbody) {
			statePos = (Vector3) stream.ReceiveNext();
			stateVelocity = (Vector3) stream.ReceiveNext();
			stateRot = (Quaternion) stream.ReceiveNext();
			stateAngularVelocity = (Vector3) stream.ReceiveNext();
			lastTimestamp = Time.fixedTime;
		}
	}

	private void FixedUpdate()
	{
		if (!myRigidbody && lastTimestamp > 0) {
			rigidbody.useGravity = false;
			float delta = Time.fixedTime - lastTimestamp + Time.fixedDeltaTime*2;
			if (delta < m_ExtrapolationLimit) {
				float angle = delta * stateAngularVelocity.magnitude * Mathf.Rad2Deg;
				Quaternion rotDelta = Quaternion.AngleAxis(angle, stateAngularVelocity);
				rigidbody.position = Vector3.Lerp(rigidbody.position, statePos + stateVelocity * delta, Time.fixedDeltaTime*8);
				rigidbody.rotation = Quaternion.Lerp(rigidbody.rotation, rotDelta * stateRot, Time.fixedDeltaTime*10);
				rigidbody.velocity = stateVelocity;
				rigidbody.angularVelocity = stateAngularVelocity;
			}
		}
	}
}
