/*
 * Synchronizes a vehicle over Photon. The owning client writes rigidbody state and effect, sound
 * and loadout values each serialization tick. Remote copies read them in the same order, apply
 * them to sound, colliders, materials and effects, and store the physics snapshot, which
 * FixedUpdate extrapolates and smooths toward. GotHit and KilledIt are RPCs that apply damage and
 * credit kills back to the shooter.
 */
using UnityEngine;

public class NetworkVehicle : MonoBehaviour
{

	public EngineAnimations engines;
	public Trails trail;
	public HoverAnimations hover;
	public AudioSource engineSound;
	public AudioSource boosterSound;

	
	public float Propulsion;
	public float TrailAlpha;
	public float HoverEmission1;
	public float HoverEmission2;
	public float HoverEmission3;
	public float HoverEmission4;
	
	public float Progress;
	public float Pitch;
	public float Volume;
	public float BoosterVol;
	public float ShieldAlpha;
	
	public string PlayerName;
	public int SelectedTexture;
	public int SelectedWeapon;
	
	public bool Invunerable;
	public bool DeathAnimOn;

	private MeshRenderer shieldRenderer;
	private MeshRenderer modellRenderer;
	private ParticleSystem deathAnim;
	private Color mainMeshColor;
	/// <summary>
	/// Set only on the locally controlled copy; when false, the receive branch and the FixedUpdate
	/// prediction run.
	/// </summary>
	public bool myVehicle = false;
	/// <summary>
	/// Set on the first received packet, so the texture and guns are applied once and later changes
	/// are not reapplied.
	/// </summary>
	private bool textureSet = false;
	private bool gunsMounted = false;

	/// <summary>
	/// Latest received physics snapshot; timestamp holds local Time.fixedTime at receipt, not the
	/// sender's time.
	/// </summary>
	internal struct State
	{
		internal double timestamp;
		internal Vector3 pos;
		internal Vector3 velocity;
		internal Quaternion rot;
		internal Vector3 angularVelocity;
	}
	
	private float lastTimestamp;
	
	private MeshCollider VehicleCollider;
	private MeshCollider ShieldCollider;
	
	private VehicleController vc;
	
	public double m_InterpolationBackTime = 0.1; 
	/// <summary>
	/// FixedUpdate predicts only while the age of the snapshot plus two fixed steps stays below
	/// this many seconds.
	/// </summary>
	public double m_ExtrapolationLimit = 0.5; 

	//State info    
	private State state; 
	private PhotonView pv;
	private int m_TimestampCount;
	/// <summary>
	/// Caches components from this object and its Shield and modell children, which must exist. The
	/// original model colour is saved so it can be restored when invulnerability ends.
	/// </summary>
	private void OnPhotonInstantiate (PhotonMessageInfo msg)
	{
		PlayerName = msg.sender.name;

		vc = (VehicleController) gameObject.GetComponent("VehicleController");
		engines = (EngineAnimations) GetComponent("EngineAnimations");
		shieldRenderer = (MeshRenderer) gameObject.transform.FindChild("Shield").GetComponent("MeshRenderer");
		modellRenderer = (MeshRenderer) gameObject.transform.FindChild("modell").GetComponent("MeshRenderer");
		deathAnim = (ParticleSystem) gameObject.transform.FindChild("modell").GetComponent("ParticleSystem");
		mainMeshColor = modellRenderer.material.GetColor("_Color");
		trail = (Trails) GetComponent ("Trails");
		hover = (HoverAnimations) GetComponent("HoverAnimations");
		VehicleCollider = (MeshCollider) gameObject.transform.FindChild("modell").GetComponent("MeshCollider");
		ShieldCollider = (MeshCollider) gameObject.transform.FindChild("Shield").GetComponent("MeshCollider");
		pv = (PhotonView) gameObject.GetComponent("PhotonView");
	}
	
	/// <summary>
	/// Counts writes to decide when an extra integer is appended to the stream.
	/// </summary>
	private int n = 1;
	
	/// <summary>
	/// Writer and reader must list the same 21 values in the same order and types, so adding or
	/// moving a value means changing both branches.
	/// </summary>
	private void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting) {
			
			//myPlayer: send the others my data
			Vector3 vPos = GetComponent<Rigidbody>().position;    
			Quaternion qRot = GetComponent<Rigidbody>().rotation;    
			Vector3 vVelocity = GetComponent<Rigidbody>().velocity;    
			Vector3 vAngularVelocity = GetComponent<Rigidbody>().angularVelocity;
			// These locals shadow the fields. Propulsion and DeathAnimOn are taken from
			// VehicleController, while Progress, Pitch, Volume, BoosterVol and ShieldAlpha are
			// sent from this component's own fields.
			float TrailAlpha = trail.Alpha;
			float[] HoverEmission= hover.Emission;
			float Propulsion = vc.Propulsion;
			bool EnginesOn = engines.EnginesOn;
			bool BoosterOn = engines.BoosterOn;
			bool DeathAnimOn = vc.DeathAnimOn;
			
			stream.SendNext(vPos);
			stream.SendNext(vVelocity);
			stream.SendNext(qRot);
			stream.SendNext(vAngularVelocity);
			stream.SendNext(TrailAlpha);
			stream.SendNext(HoverEmission[0]);
			stream.SendNext(HoverEmission[1]);
			stream.SendNext(HoverEmission[2]);
			stream.SendNext(HoverEmission[3]);
			stream.SendNext(Propulsion);
			stream.SendNext(EnginesOn);
			stream.SendNext(BoosterOn);
			stream.SendNext(Progress);
			stream.SendNext(Pitch);
			stream.SendNext(Volume);
			stream.SendNext(BoosterVol);
			stream.SendNext(ShieldAlpha);
			stream.SendNext(SelectedTexture);
			stream.SendNext(SelectedWeapon);
			stream.SendNext(Invunerable);
			stream.SendNext(DeathAnimOn);			

			// n starts at 1, so the first write makes it 2, sends it and resets it to 0. Writes
			// then alternate between appending the extra int and not.
			n++; 
			if (n%2==0) {
				stream.SendNext(n);
				n=0;
			}
		}
		
		else
		{		
			// The local vehicle ignores incoming data; only remote copies apply it.
			if (!myVehicle) {
				//othrPlayer: receive other players data
				// Hover emission travels as four separate floats, so hover.Emission needs at least
				// four entries on both sides.
				float[] HoverEmissions = new float[4]{0,0,0,0};

			
				// Each cast must match the boxed type the sender wrote; reading SelectedTexture as
				// anything other than int would fail.
				Vector3 pos = (Vector3) stream.ReceiveNext();		
				Vector3 velocity = (Vector3) stream.ReceiveNext();		
				Quaternion rot = (Quaternion) stream.ReceiveNext();
				Vector3 angularVelocity = (Vector3) stream.ReceiveNext();
				float TrailAlpha = (float) stream.ReceiveNext();
				HoverEmissions[0] = (float) stream.ReceiveNext();
				HoverEmissions[1] = (float) stream.ReceiveNext();
				HoverEmissions[2] = (float) stream.ReceiveNext();
				HoverEmissions[3] = (float) stream.ReceiveNext();
				float Propulsion = (float) stream.ReceiveNext();
				bool EnginesOn = (bool)stream.ReceiveNext();
				bool BoosterOn = (bool)stream.ReceiveNext();
				float Progress = (float) stream.ReceiveNext();
				float Pitch = (float) stream.ReceiveNext();
				float Volume = (float) stream.ReceiveNext();
				float BoosterVol = (float) stream.ReceiveNext();
				float ShieldAlpha = (float) stream.ReceiveNext();
				int SelectedTexture = (int) stream.ReceiveNext();
				int SelectedWeapon = (int) stream.ReceiveNext();
				bool Invunerable = (bool) stream.ReceiveNext();
				bool DeathAnimOn = (bool) stream.ReceiveNext();
				
				// The locals have the same names as the fields, so this. is needed to store them.
				this.Progress = Progress;
				this.Pitch = Pitch;
				this.Volume = Volume;
				this.TrailAlpha = TrailAlpha;
				this.HoverEmission1 = HoverEmissions[0];
				this.HoverEmission2 = HoverEmissions[1];
				this.HoverEmission3 = HoverEmissions[2];
				this.HoverEmission4 = HoverEmissions[3];
				this.Propulsion = Propulsion;
				this.engines.EnginesOn = EnginesOn;
				this.engines.BoosterOn = BoosterOn;
				this.engineSound.pitch = Pitch;
				this.engineSound.volume = Volume;
				this.boosterSound.volume = BoosterVol;
				this.ShieldAlpha = ShieldAlpha;
				this.SelectedTexture = SelectedTexture;
				this.SelectedWeapon = SelectedWeapon;
				this.Invunerable = Invunerable;
				this.DeathAnimOn = DeathAnimOn;


				//some effects:
				if (BoosterOn && !this.boosterSound.isPlaying) {
					// The booster starts when flagged and not already playing.
					this.boosterSound.Play();
				}
				// This check comes after the start check, so a zero volume stops the sound even if
				// it was just started in this call.
				if (this.boosterSound.volume == 0.0f) {
					this.boosterSound.Stop();
				}
				
				// Alphas below 0.1 become 0, so 0.05 renders the shield fully transparent.
				if ( this.ShieldAlpha < 0.1 ) {
					 this.ShieldAlpha = 0.0f;
				}
				this.shieldRenderer.material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, this.ShieldAlpha));
				
				// An invulnerable remote vehicle has both colliders off and a green tint;
				// otherwise both colliders are on and the saved colour comes back.
				this.VehicleCollider.enabled = !Invunerable;
				this.ShieldCollider.enabled = !Invunerable;
				if (Invunerable) {
					this.modellRenderer.material.SetColor("_Color", Color.green);
				}
				if (!Invunerable) {
					this.modellRenderer.material.SetColor("_Color", mainMeshColor);
				}
				// Death particles emit exactly while the sender reports the death animation.
				this.deathAnim.enableEmission = DeathAnimOn;
				
				//Control Trail + Hover with RCC Infos
				this.trail.Alpha = TrailAlpha;
				// Writes into the existing hover.Emission array, which therefore needs at least
				// four entries.
				this.hover.Emission[0] = HoverEmissions[0];
				this.hover.Emission[1] = HoverEmissions[1];
				this.hover.Emission[2] = HoverEmissions[2];
				this.hover.Emission[3] = HoverEmissions[3];
			
				//Store received info
				state.timestamp = Time.fixedTime;
				// Stored as a float for the age calculation in FixedUpdate.
				lastTimestamp = (float) state.timestamp;
				state.pos = pos; 
				state.velocity = velocity; 
				state.rot = rot; 
				state.angularVelocity = angularVelocity;
			
				if (!textureSet) {
					textureSet = true;
					// Textures are numbered from 1 with two digits, so SelectedTexture 0 loads
					// SF01TEX.
					Texture2D tex = (Texture2D) Resources.Load("SF" + (SelectedTexture + 1).ToString("D2") + "TEX");
					modellRenderer.material.SetTexture("_MainTex", tex);
				}
				
				if (!gunsMounted) {
					gunsMounted = true;
					// Guns are mounted once, using the texture and weapon from the first packet.
					Guns g = (Guns) GetComponent("Guns");
					g.selectedTexture = SelectedTexture;
					g.selectedWeapon = SelectedWeapon;
					g.Mount(transform);
				}
			
			}

		}
	}    

	
	/// <summary>
	/// Remote copies run with gravity off and are steered toward where the last snapshot predicts
	/// they should be.
	/// </summary>
	private void FixedUpdate() 
	{   
		if (!myVehicle) {
	        // Predictive Add-On
			rigidbody.useGravity = false;
	        //prepare prediction
			float delta =  Time.fixedTime - lastTimestamp + Time.fixedDeltaTime*2;
			// With a 0.02 s step and a packet received 0.1 s ago, delta is 0.1 + 0.04 = 0.14,
			// under 0.5, so prediction runs. Past the limit the body is left alone.
			if (delta < m_ExtrapolationLimit) {
				// Angular velocity is in radians per second, and Rad2Deg converts it to degrees
				// for AngleAxis.
				float angle = delta * state.angularVelocity.magnitude * Mathf.Rad2Deg;
				// The rotation is predicted about the angular-velocity axis. The Lerp factors at a
				// 0.02 s step are 0.16 for position and 0.2 for rotation, so each step closes that
				// share of the gap.
				Quaternion rotDelta = Quaternion.AngleAxis(angle , state.angularVelocity); 
				
				//predict the position
				rigidbody.position = Vector3.Lerp(rigidbody.position, state.pos + state.velocity * delta, Time.fixedDeltaTime*8);
				
				//predict the rotation
				rigidbody.rotation = Quaternion.Lerp(rigidbody.rotation, rotDelta * state.rot, Time.fixedDeltaTime*10);
	
				//make the information consistent
				rigidbody.velocity = state.velocity ; 
				rigidbody.angularVelocity = state.angularVelocity; 
			}
		}
	}

	/// <summary>
	/// Damage is applied through VehicleController. If it kills and the shooter is someone else,
	/// each Player object owned by the shooter gets a KilledIt RPC sent to the shooter, and this
	/// vehicle's shield is refilled once per match, so self-kills earn no credit.
	/// </summary>
	[RPC]
	private void GotHit(int Damage, PhotonPlayer sender)
	{
		bool killedIt = vc.GotHit(Damage);
		if (killedIt && sender!= pv.owner) {
			foreach (GameObject go in GameObject.FindGameObjectsWithTag("Player")) {
				if (((PhotonView) go.GetComponent("PhotonView")).owner == sender) {
					((PhotonView) go.GetComponent("PhotonView")).RPC ("KilledIt", sender, new object[]{});
					vc.ShieldEnergy = vc.MaxShieldPoints;
				}
			}
		}
	}
	
	[RPC]
	private void KilledIt() 
	{
		// Counts on the receiving client's own VehicleController.
		vc.Kills++;
	}
}
