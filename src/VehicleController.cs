/*
 * Runs one hover vehicle for the whole race: Init looks up the child ray points, sibling
 * components, track, character profile and network record, and must run before the Unity callbacks
 * because they use fields that only Init assigns. FixedUpdate casts four rays downward and feeds
 * their distances to three feedback controllers for height, roll and pitch. It also applies
 * steering, thrust and boost, and advances LapProgress along the track spline. Update refills
 * booster, shield and weapon energy, reads keys, handles respawn timers and ranks the players by
 * Progress. OnGUI runs the start countdown that clears locked, sets systemsOnline offlineTime
 * seconds later, and draws the aiming reticle and off-track whiteout.
 */
using UnityEngine;
using System.Collections.Generic;

public class VehicleController : MonoBehaviour {
	
	/// <summary>
	/// Base stats; Init multiplies each by the matching character modifier to get the live maxima
	/// and rates.
	/// </summary>
	public int standardPropulsion;
	public float standardRadialforce;
	public float standardGeneratorRate;
	public float standardTargetValue;
	public int standardMaxEnergyWeapon;
	public int standardMaxEnergyBooster;
	public int standardMaxEnergyShield;
	
	/// <summary>
	/// Hysteresis thresholds: the booster goes into cooldown below BoosterDownEnergy and comes out
	/// above BoosterUpEnergy; the shield goes down below ShieldDownEnergy and comes back above
	/// ShieldUpEnergy.
	/// </summary>
	public int BoosterUpEnergy;
	public int BoosterDownEnergy;
	public int ShieldUpEnergy;
	public int ShieldDownEnergy;
	
	/// <summary>
	/// Init reads its modifiers from whatever profile is set here; for the player's own vehicle
	/// Init replaces it later with the profile on the "Code" object.
	/// </summary>
	public CharacterProfile character;
	
	public GUISkin guiSkin;
	
	//engins and Skybox
	public EngineAnimations engines;
	/// <summary>
	/// Its Emission array gets four values each physics step, from the height, roll and pitch
	/// controller outputs.
	/// </summary>
	private HoverAnimations hover;
	private Trails trail;
	//deathanimation
	private ParticleSystem deathAnim;
	/// <summary>
	/// Update copies this to the death particle emission every frame.
	/// </summary>
	public bool DeathAnimOn;
	/// <summary>
	/// Set by GotHit on death; while true FixedUpdate does nothing, and Update respawns the vehicle
	/// once resetPenalty seconds have passed since killTime.
	/// </summary>
	private bool gotKilled;
	private Guns guns;
	
	//current speed
	private Vector3 speed;
	private Vector3 localSpeed;
	/// <summary>
	/// Velocity magnitude times 3.6, recomputed each physics step; it drives the trail, engine
	/// pitch, drag-free air braking and the KI targets.
	/// </summary>
	public float KMH;
	/// <summary>
	/// Recomputed each Update as 1 plus the number of other players whose Progress is greater than
	/// ours.
	/// </summary>
	public int Pos;
	/// <summary>
	/// Pos at the moment lap first exceeds laps; the finish screen shows it.
	/// </summary>
	private int FinishedOnPos;
	public int NumberOfPlayers;
	public int laps;
	
	
	

	//Essential stuff
	public int MaxHullPoints;
	public int MaxShieldPoints;
	public int MaxEnergyWeapon;
	public int MaxEnergyBooster;
	
	public int HullPoints;
	/// <summary>
	/// Booster, shield and weapon energy refill in Update from GeneratorRate scaled by the selected
	/// EnergyDistibution entry, and each is clamped to its maximum.
	/// </summary>
	public float BoosterEnergy;
	public float ShieldEnergy;
	public float WeaponEnergy;
	public float GeneratorRate;
	/// <summary>
	/// Extra forward force added on top of Propulsion while boosting with ground contact.
	/// </summary>
	public float BoosterPropulsion;
	public float BoosterDrainRate;
	public float TargetValue;
	/// <summary>
	/// Seconds the nearest enemy has stayed inside the lock cone, capped at MaxTargetLock minus
	/// TargetValue.
	/// </summary>
	private float TargetInLock;
	public float MaxTargetLock;
	/// <summary>
	/// Each entry holds per-system rate factors: x for booster, y for shield, z for weapons;
	/// selectedDistibution cycles 0 to 3, so four entries are needed.
	/// </summary>
	public Vector3[] EnergyDistibution;
	public int selectedDistibution;
	
	
	//Distances of spawn to ground
	private double distFrontLeft;
	/// <summary>
	/// Last accepted ray distance plus its offset; a ray that misses or hits the shield or model
	/// keeps the previous value.
	/// </summary>
	private double distFrontRight;
	private double distRearLeft;
	private double distRearRight;
	
	
	//eSum is for deleting steady errors
	private float eSumHeight;
	/// <summary>
	/// Running error sums, the integral part of the controllers; they are cleared whenever contact
	/// is lost or the vehicle is reset so they cannot build up in the air.
	/// </summary>
	private float eSumRoll;
	private float eSumPitch;
	
	//Speed and Distance controll
	public float[] KPHeight;
    /// <summary>
    /// All gain, Setpoint and drag arrays are indexed by HoverLevel, which ranges 0 to 2, so each
    /// needs at least three entries.
    /// </summary>
    public float[] KPRoll;
    public float[] KPPitch;
    public float[] KDHeight;
    public float[] KDRoll;
    public float[] KDPitch;
    public float[] KIHeight;
    public float[] KIRoll;
    public float[] KIPitch;
	public float[] Setpoint;
	public float[] drag;
	
	//Roll Setpoint
	private float actSetLeft;
	/// <summary>
	/// Ride height targets for the left and right sides, moved apart by sideways speed so the
	/// vehicle banks into a slide.
	/// </summary>
	private float actSetRight;
	
	//Random height setpoint
	public float setpointRandomMax;
	/// <summary>
	/// setpointRandom is the current random target near Setpoint[HoverLevel]; setpointAct eases
	/// toward it and a new one is picked once they are within 0.05.
	/// </summary>
	private float setpointRandom;
	private float setpointAct;
	
	
	//Controll movement
 	public float RayLengthFront;
    /// <summary>
    /// Maximum lengths of the front and rear downward rays.
    /// </summary>
    public float RayLengthRear;
	/// <summary>
	/// Signed thrust, stepped by MaxProp/100 per physics step while a key is held and bled off by
	/// MaxProp/20 per step when released.
	/// </summary>
	public float Propulsion;
	public float MaxProp;
	public float TorqueRoll;
	public float TorquePitch;
	public float TorqueYaw;
	public float RadialForce;
	public float InAirYawMod;
	/// <summary>
	/// 0 to 2; W and S change it only on the ground, and it is forced to 2 in the air.
	/// </summary>
	public int HoverLevel;
	/// <summary>
	/// Keeps the player's chosen level while airborne so it can be restored on landing.
	/// </summary>
	private int selectedHoverLevel;
	public float PropMod;
	/// <summary>
	/// True only when all four rays hit and HoverActive is set, decided each physics step.
	/// </summary>
	private bool contact;
	private bool boost;
	/// <summary>
	/// Set when booster energy falls below BoosterDownEnergy and cleared in Update once it refills
	/// past BoosterUpEnergy.
	/// </summary>
	private bool boosterCooldown;
	/// <summary>
	/// Multiplies ground drag by 10 for a single physics step; FixedUpdate clears it right after
	/// use.
	/// </summary>
	public bool slowDown;
	public bool shieldDown;
	/// <summary>
	/// While true GotHit ignores all damage; set on reset and on death, cleared by Update once the
	/// reset window has passed.
	/// </summary>
	public bool Invunerable;	
	/// <summary>
	/// When true FixedUpdate steers with KIFunction instead of the keyboard; Update sets it for
	/// good when the race is finished.
	/// </summary>
	private bool KI;
	/// <summary>
	/// Set by OnGUI offlineTime seconds after the start; until then energy does not refill and
	/// weapons and equipment cannot be used.
	/// </summary>
	private bool systemsOnline;
	private bool showCountdown;
	
	
	//eOld is for saving older values
	private float eOldHeight;
	/// <summary>
	/// Previous controller errors, used for the derivative term.
	/// </summary>
	private float eOldRoll;
	private float eOldPitch;
	
	//offset of downward distancemeasurement
	public float FrontOffset;
	/// <summary>
	/// Added to the raw ray distances to give the height measured by the controllers.
	/// </summary>
	public float RearOffset;
	
	
	//empty gameobjects for calculating downward distance
	private Transform FrontLeftRay;
	private Transform FrontRightRay;
	private Transform RearLeftRay;
	private Transform RearRightRay;
	
	//variables for storing distance measurements
	private RaycastHit hitInfoFrontLeft;
	private RaycastHit hitInfoFrontRight;
	private RaycastHit hitInfoRearLeft;
	private RaycastHit hitInfoRearRight;
	
	
	//GameObject of controlled Vehicle
	public GameObject Vehicle;
	public Equipment equip;
	public Texture2D TargetRect;
	public Texture2D TargetRectLock;
	public Texture2D GunHash;
	public Texture2D GunHashLock;
	public Texture2D Dot;
	public Texture2D DotLocked;
	public Texture2D ShieldTexture;
	private bool TargetLocked;
	
	//position in network
	private NetworkVehicle NR;
	private CameraController camControl;
	
	//vehicle Sound
	public AudioSource EngineSound;
	public AudioSource BoosterSound;
	public float BoosterSoundVolume;

	/// <summary>
	/// Blocks user and KI control in FixedUpdate; true until the countdown ends and again after
	/// each reset until resetPenalty has elapsed.
	/// </summary>
	private bool locked = true;
	/// <summary>
	/// Negative means the countdown has not started; Countdown stores the start time only once.
	/// </summary>
	private float countdown = -1f;
	
	//track progress
	public int nextWaypoint;
	/// <summary>
	/// nextWaypoint selects the object named "Checkpoint" plus this number, whose distOnTrack caps
	/// LapProgress.
	/// </summary>
	public int lastWaypoint;	
	public int lap;
	/// <summary>
	/// Starts at float.MaxValue; the finish screen shows it and it is submitted in milliseconds.
	/// </summary>
	public float bestLapTime = float.MaxValue;
	public float actLapTime;
	public float lastLapStart;
	public float lastLapTime;
	public float allTime;
	private float distNextWP;
	/// <summary>
	/// Total distance covered: track length times completed laps plus LapProgress plus the signed
	/// distance to the current spline plane.
	/// </summary>
	private float Progress;
	/// <summary>
	/// Latest Progress of each other vehicle, keyed by its view ID as a string; entries are added
	/// or updated and never removed here.
	/// </summary>
	private Dictionary<string,float> OtherPlayerProgress;
	/// <summary>
	/// Integer distance along the track spline, passed to the RaceController getters.
	/// </summary>
	public int LapProgress;
	/// <summary>
	/// Vector from the spline point to the vehicle within the cross-section plane; its length
	/// TrackOffset drives the reset, the whiteout and the KI speed limit.
	/// </summary>
	private Vector3 TrackOffVect;
	private float TrackOffset;
	/// <summary>
	/// Map coordinates in 0 to 1 level space, the own vehicle first, rebuilt each Update.
	/// </summary>
	public List<Vector2> playerPositions;
	
	//kill/reset
	private float resetTime;
	/// <summary>
	/// resetTime is Time.fixedTime minus the penalty at the last reset and 0 if none has happened;
	/// killTime is set on death.
	/// </summary>
	private float killTime;
	private float lastContactTime;
	public float resetPenalty;
	public float invunerableTime;
	private bool RaceFinished;
	
	//Ingamemenue
	private bool IngameMenue;
	private bool IngameExit;
	
	//playerstuff
	private bool CharacterUpdated;
	public int Kills;
	/// <summary>
	/// NumberOfPlayers when the countdown ends, used for the finish reward.
	/// </summary>
	private int PlayerOnStartUp;
	private int XP;
	private int Credits;
	
	
	//track direction hint
	public GameObject DirHintModell;
	/// <summary>
	/// Arrow instance that points 100 track units ahead and fades in when the camera looks away
	/// from the track direction.
	/// </summary>
	private GameObject DirHint;
	
	private GameObject nextCP;
	
	private Transform modell;
	private Collider modellCollider;
	private GameObject Shield;
	private MeshRenderer mr;
	public MeshRenderer shieldRenderer;
	private Color mainMeshColor;
	
	private RaceController RC;
	
	public Texture2D miniMap;
	
	/// <summary>
	/// Eased each GUI call toward (TrackOffset - 200) / 50, so it reaches full white at an offset
	/// of 250, where FixedUpdate resets the vehicle.
	/// </summary>
	private float whiteOutAlpha;
	
	private Texture2D whiteTex;
	private Rect fullScreen;
	
	private MeshRenderer DirHintMR;
	
	//Public because the KI needs to look at it
	public float maxLeadAngle = 30;
	/// <summary>
	/// Set when the countdown reaches GO; allTime and the systems-online timing count from it.
	/// </summary>
	private float startTime;
	/// <summary>
	/// Seconds after the start before systems come online.
	/// </summary>
	private float offlineTime = 5;
	
	
	
	/// <summary>
	/// Earliest fixed time the next shot or equipment activation is allowed.
	/// </summary>
	private float nextFire;
	private float nextFireSecondary;
	/// <summary>
	/// Direction passed to the guns; OnGUI turns it from straight ahead toward the lead vector as
	/// the lock builds.
	/// </summary>
	private Vector3 GunAxis = Vector3.forward;
	/// <summary>
	/// Vector3.zero means no enemy is in range; the aiming HUD and the lock both test for it.
	/// </summary>
	private Vector3 ClosestEnemyPosition = new Vector3();
	private Vector3 gunScrPos;
	/// <summary>
	/// Share of the equipment cooldown still left: 1 right after activation, falling to 0, and
	/// fixed at 1 before systems are online.
	/// </summary>
	public float SecondaryWait;
	
	/// <summary>
	/// The code tests only 0 and 1: 1 enables weapon energy, firing and the aiming HUD; 0 skips
	/// distribution index 1.
	/// </summary>
	public int Mode; //All, DM, Race
	public bool DEVELOP;
	public bool FREERIDE;

	
	//KI variables	
	private float KIHor;
	private float KIRest;
	private bool KIAcc;
	private bool KIfire;
	private bool KIReset;
	private bool KIboost;
	private bool KIsecondary;
	
	//Disables horroble movements of hover machine
	public bool HoverActive = true;
	
	public void Awake() {
	}
	
	//Inits all vaiables to standard values
	public void Init() {
		// 1x1 texture recoloured each GUI call and stretched over the screen for the whiteout.
		whiteTex=new Texture2D(1,1,TextureFormat.ARGB32,false);
		// In the 1280 by 768 virtual GUI space that OnGUI's scale matrix maps to the real screen.
		fullScreen = new Rect(0, 0, 1280, 768);
		
		
		//Character
		MaxProp=standardPropulsion*character.SpeedMod;
		// Float products are truncated for the integer maxima: a base of 100 with EnergyMod 1.255
		// gives 125.
		RadialForce=standardRadialforce*character.HandlingMod;
		GeneratorRate=standardGeneratorRate*character.GeneratorMod;
		TargetValue=standardTargetValue*character.TargetMod;
		MaxEnergyWeapon=(int)(standardMaxEnergyWeapon*character.EnergyMod);
		MaxEnergyBooster=(int)(standardMaxEnergyBooster*character.EnergyMod);
		MaxShieldPoints=(int)(standardMaxEnergyShield*character.EnergyMod);
		
		
		// Hull and shield start full and weapons empty; booster energy is left at its current
		// value.
		HullPoints=MaxHullPoints;
		ShieldEnergy=MaxShieldPoints;
		WeaponEnergy=0;
		
		//Get the gameobjects, which controll the down ward distance rays
        FrontLeftRay = Vehicle.transform.FindChild("FrontLeftRay");
        // These child points must exist; FixedUpdate casts its rays from them every step.
        FrontRightRay = Vehicle.transform.FindChild("FrontRightRay");
        RearLeftRay = Vehicle.transform.FindChild("RearLeftRay");
        RearRightRay = Vehicle.transform.FindChild("RearRightRay");
		engines=(EngineAnimations)Vehicle.GetComponent("EngineAnimations");
		hover=(HoverAnimations)Vehicle.GetComponent("HoverAnimations");
		trail=(Trails)Vehicle.GetComponent("Trails");
		guns=(Guns)Vehicle.GetComponent("Guns");
		Shield=Vehicle.transform.FindChild("Shield").gameObject;
		// The camera is found by its object name, so the scene must contain "Main Camera" with a
		// CameraController.
		camControl=(CameraController)(GameObject.Find("Main Camera")).GetComponent("CameraController");
		
		
		NR=((NetworkVehicle)Vehicle.GetComponent("NetworkVehicle"));
		// Without a network connection the vehicle is always the local player's.
		if (!PhotonNetwork.connected) {
			NR.myVehicle=true;
		}
		NR.PlayerName=PhotonNetwork.playerName;
		// Holds the vehicle in place horizontally and stops yaw until the countdown or a reset
		// ends.
		Vehicle.rigidbody.constraints=RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationY;
		
		modell=gameObject.transform.FindChild("modell");
		mr=(MeshRenderer)modell.GetComponent("MeshRenderer");
		shieldRenderer=(MeshRenderer)Shield.GetComponent("MeshRenderer");
		
		// The model's collider is switched off during the post-reset window and back on
		// afterwards.
		modellCollider=(MeshCollider)modell.GetComponent("MeshCollider");
		
		// Starts at the middle hover level.
		HoverLevel=1;
		selectedHoverLevel=HoverLevel;
		
		// The track object provides the spline distance getters, lap count and the minimap.
		RC=((RaceController)GameObject.Find("Track").GetComponent("RaceController"));
		
		
		
		// The hint rides with the camera, so its angle to the camera's forward shows how far the
		// player looks off the track direction.
		DirHint=(GameObject)Instantiate(DirHintModell);
		DirHint.transform.parent=Camera.main.transform;
		DirHint.transform.localPosition=new Vector3(0,2,5);
		DirHintMR=(MeshRenderer)DirHint.GetComponent("MeshRenderer");
		
		miniMap=((Spline)GameObject.Find("Track").GetComponent("Spline")).miniMap;
		
		laps=RC.laps;
		
		
		// Only the local vehicle loads the stored profile and adds the equipment component chosen
		// by selectedEquip from the network helper's list.
		if (NR.myVehicle) {
			character=(CharacterProfile)GameObject.Find("Code").GetComponent("CharacterProfile");
			HRNetwork HRN=(HRNetwork)GameObject.Find("Code").GetComponent("HRNetwork");
			
			NR.SelectedTexture=character.selectedTexture;
			NR.SelectedWeapon=character.selectedWeapon;
			
			equip=(Equipment)Vehicle.AddComponent(HRN.Equipment[character.selectedEquip]);
			equip.Init();
		}


		
		// The death effect is a particle system on the model, kept silent until a kill.
		deathAnim=(ParticleSystem)modell.GetComponent("ParticleSystem");
		deathAnim.enableEmission=false;
		DeathAnimOn=false;
		
		gotKilled=false;
		
			// Texture names use the one-based index padded to two digits: selectedTexture 0 loads
			// "SF01TEX".
			Texture2D tex=(Texture2D)Resources.Load("SF"+(character.selectedTexture+1).ToString("D2")+"TEX");
			mr.material.SetTexture("_MainTex",tex);
			mainMeshColor = mr.material.GetColor("_Color");
		
		// The guns take weapon and texture choices from the profile and are mounted before
		// gunScrPos is seeded 500 units ahead of the muzzle.
		guns.selectedWeapon=character.selectedWeapon;
		guns.selectedTexture=character.selectedTexture;
		guns.Mount(Vehicle.transform);
		gunScrPos=GunAxis*500+guns.nextFirePos.position;
		
		
		// Both collections must exist before the first Update ranks the players.
		playerPositions=new List<Vector2>();
		OtherPlayerProgress=new Dictionary<string,float>();
		
		

	}
	
	//Main KI function
	private void KIFunction() {
		
		
		// Target speed drops with distance from the track line: at a TrackOffset of 50 the KI
		// accelerates only below 350 KMH.
		float MaxSpeed=400-TrackOffset;
		
		if (KMH<MaxSpeed) {
			KIAcc=true;
		} else {
			KIAcc=false;
		}
		
		// Plane through the vehicle with its right vector as normal; the signed distance of the
		// aim point from it tells which way to steer.
		Plane rightPlane=new Plane(NR.rigidbody.transform.right,NR.rigidbody.transform.position);
		// Aim point: a spline point 50 + KMH/4 ahead, pushed further along the track direction by
		// KMH*4, pushed ahead along the vehicle nose in proportion to the angle between velocity
		// and the track 100 units on, and pulled back toward the centre line by 20 times the
		// offset.
		Vector3 aimPoint=RC.getPosByDist((int)(LapProgress+50+KMH/4))+RC.getForwByDist((int)(LapProgress+50+KMH/8))*KMH*4+NR.rigidbody.transform.forward*KMH/10*Vector3.Angle(NR.rigidbody.velocity,RC.getForwByDist(LapProgress+100))-TrackOffVect*20;
		// Debug lines for the track direction, the velocity and the aim line; they only show in
		// the editor.
		Debug.DrawLine(NR.rigidbody.transform.position,NR.rigidbody.transform.position+RC.getForwByDist(LapProgress+100)*100,Color.red);
		Debug.DrawLine(NR.rigidbody.transform.position,NR.rigidbody.transform.position+NR.rigidbody.velocity,Color.green);
		Debug.DrawLine(NR.rigidbody.transform.position,aimPoint);
		// Steering input is the distance divided by 20 + KMH/50, clamped to -1..1: 30 units at 100
		// KMH gives 30/22, clamped to 1, and 10 units at rest gives 0.5.
		KIHor=rightPlane.GetDistanceToPoint(aimPoint)/(20+KMH/50);
		KIHor=Mathf.Sign(KIHor)*Mathf.Min(Mathf.Abs(KIHor),1);

	}
	
	private void Update() {
		
		// Respawn after death: passing resetPenalty as the penalty backdates resetTime so the lock
		// window is already over and only invulnerability remains.
		if (gotKilled && Time.fixedTime>killTime+resetPenalty) {
			gotKilled=false;
			resetVehicle(resetPenalty);
		}
		
		// The model collider stays off for resetPenalty + invunerableTime after a reset; resetTime
		// 0 means no reset yet.
		if (Time.fixedTime-resetTime<resetPenalty+invunerableTime && resetTime!=0) {
			modellCollider.enabled=false;
		} else if (modellCollider!=null && !gotKilled) {
			Invunerable=false;
			NR.Invunerable=false;
			modellCollider.enabled=true;
		}
		
		// After a reset the model colour fades from green back to its own colour over the window;
		// Lerp clamps past the end, the green values match, and the fade stops.
		Color c=mr.material.color;
		if (c.g!=mainMeshColor.g) {
			mr.material.SetColor("_Color",Color.Lerp(Color.green,mainMeshColor,(Time.fixedTime-resetTime)/(resetPenalty+invunerableTime)));
		}
		
		deathAnim.enableEmission=DeathAnimOn;
		
		
		// Only the local vehicle fades its shield flash, which GotHit sets to alpha 0.8, toward 0
		// a fraction each frame.
		if (NR!=null && NR.myVehicle) {
			Color c2=shieldRenderer.material.color;
			if (c2.a>0) {
				shieldRenderer.material.SetColor("_Color",new Color(1,1,1,Mathf.Lerp(shieldRenderer.material.GetColor("_Color").a,0,Time.deltaTime)));
			}
		}
		
		if (systemsOnline) {
			//Timed and energy dependend start up of boosters and shields
			if (BoosterEnergy<MaxEnergyBooster) {
				// Rate is factor times GeneratorRate per second: factor 0.5 with GeneratorRate 20
				// adds 10 energy a second; an overshoot is clamped on the next frame.
				BoosterEnergy+=EnergyDistibution[selectedDistibution].x*GeneratorRate*Time.deltaTime;
				if (BoosterEnergy>BoosterUpEnergy) {
					boosterCooldown=false;
				}
			} else {
				BoosterEnergy=MaxEnergyBooster;
			}
			if (ShieldEnergy<MaxShieldPoints) {
				ShieldEnergy+=EnergyDistibution[selectedDistibution].y*GeneratorRate*Time.deltaTime;
			} else {
				ShieldEnergy=MaxShieldPoints;
			}
			// The shield collider comes back only outside the first three seconds after a reset,
			// and the check below turns it off again inside that window.
			if (ShieldEnergy>ShieldUpEnergy) {
				shieldDown=false;
				if (!(Time.fixedTime-resetTime<3) || resetTime==0) {
					Shield.collider.enabled=true;
				}
			}
			if (ShieldEnergy<ShieldDownEnergy) {
				shieldDown=true;
				Shield.collider.enabled=false;
			}
			if (Time.fixedTime-resetTime<3&& resetTime!=0) {
				Shield.collider.enabled=false;
			}
			// Weapon energy refills only in mode 1.
			if (Mode==1) {
				if (WeaponEnergy<MaxEnergyWeapon) {
					WeaponEnergy+=EnergyDistibution[selectedDistibution].z*GeneratorRate*Time.deltaTime;
				} else {
					WeaponEnergy=MaxEnergyWeapon;
				}
			}
		}
		
		
		
	//Main Key commands
		
		if (!showCountdown && Input.GetKeyDown(KeyCode.P)) {
			// P toggles the in-game menu, except while the countdown is showing.
			IngameMenue=!IngameMenue;
		}
		
		//Raise Options of hover machine
		if (Input.GetKeyDown(KeyCode.W) && contact && HoverLevel<2 ) {
			// Hover level can change only on the ground; in the air W and S pitch the vehicle in
			// FixedUpdate instead.
			HoverLevel++;
			selectedHoverLevel=HoverLevel;
		}
		if (Input.GetKeyDown(KeyCode.S) && contact && HoverLevel>0) {
			HoverLevel--;
			selectedHoverLevel=HoverLevel;
		}

		//distribute energy
		if (contact) {
			// D and A cycle the distribution 0 to 3 with wrap; in mode 0 index 1 is skipped, so D
			// goes 0 to 2 and A goes 2 to 0.
			if (Input.GetKeyDown(KeyCode.D)) {
					selectedDistibution++;
					if (selectedDistibution>3) {
						selectedDistibution=0;
					}
					if (Mode==0 && selectedDistibution==1) {
						selectedDistibution=2;
					}
			}
			if (Input.GetKeyDown(KeyCode.A)) {
					selectedDistibution--;
					if (selectedDistibution<0) {
						selectedDistibution=3;
					}
					if (Mode==0 && selectedDistibution==1) {
						selectedDistibution=0;
					}
			}
		} else {
			// In the air the distribution is forced to index 2.
			selectedDistibution=2;
		}
		
		if (systemsOnline) {
			// Once the penalty since the last reset has passed, the constraints from Init or
			// resetVehicle are lifted.
			if (Time.fixedTime-resetTime>resetPenalty) {
				locked=false;
				Vehicle.rigidbody.constraints=RigidbodyConstraints.None;
			}
			
			//quick respawn
			if (Input.GetKeyDown(KeyCode.Return) || KIReset) {
				// Manual or KI respawn at the current LapProgress with no penalty, allowed only
				// outside a running penalty window.
				if (Time.fixedTime-resetTime>resetPenalty) {
					KIReset=false;
					resetVehicle(0);
				}
			}
		}
		
		//resetting options of hover machine
		if (contact) {
			// Restores the chosen level on landing; in the air the highest level's gains and
			// setpoint are used.
			HoverLevel=selectedHoverLevel;
		} else {
			HoverLevel=2;
		}
		
		// The race ends when lap passes the lap count: control goes to the KI, the finishing place
		// is frozen, and the profile is stored once.
		if (lap>laps && !RaceFinished) {
			((IngameGUI)GameObject.Find("IngameGUI").GetComponent("IngameGUI")).show=false;
			KI=true; //no more user control
			RaceFinished=true;
			FinishedOnPos=Pos;

			character.RacesFinished++;
			character.storeCharacter();
		}
		if(!systemsOnline){
			SecondaryWait=1;
		}else{
			// Example: Rate 4, activated one second ago, so 3 seconds remain and SecondaryWait is
			// 0.75.
			SecondaryWait=(nextFireSecondary-Time.fixedTime)/equip.Rate;
			if (SecondaryWait<0) {
				SecondaryWait=0;
			}
		}

		if (NR!=null) {
			// Ranking restarts at 1 each frame and goes up once for every stored player ahead of
			// us.
			Pos=1;
			int PlayerCounter=1;
			
			List<Vector2> tempList=new List<Vector2>();
			
			GameObject levelOrigin=GameObject.Find("LevelOrigin");
			GameObject levelMax=GameObject.Find("LevelMax");
			
			// Map coordinates are the offset from LevelOrigin divided by the level size on each
			// axis: with origin x 0, max x 1000 and vehicle x 250, the x coordinate is 0.25.
			Vector2 pos=new Vector2((Vehicle.transform.position.x-levelOrigin.transform.position.x)/Mathf.Abs(levelMax.transform.position.x-levelOrigin.transform.position.x),(Vehicle.transform.position.z-levelOrigin.transform.position.z)/Mathf.Abs(levelMax.transform.position.z-levelOrigin.transform.position.z));
            tempList.Add(pos); //Mappointer to self
			
			// The tag search also returns the own vehicle; it is skipped for the count and
			// progress table.
			foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player")) {

			NetworkVehicle PlayerNR=(NetworkVehicle)player.GetComponent("NetworkVehicle");
			Vector2 posTemp=new Vector2((PlayerNR.transform.position.x-levelOrigin.transform.position.x)/Mathf.Abs(levelMax.transform.position.x-levelOrigin.transform.position.x),(PlayerNR.transform.position.z-levelOrigin.transform.position.z)/Mathf.Abs(levelMax.transform.position.z-levelOrigin.transform.position.z));
			
			if (player!=Vehicle) {
					tempList.Add(posTemp);
				PlayerCounter++;
				
				if (!OtherPlayerProgress.ContainsKey(((PhotonView)player.GetComponent("PhotonView")).viewID.ID.ToString())) {
					OtherPlayerProgress.Add(((PhotonView)player.GetComponent("PhotonView")).viewID.ID.ToString(),PlayerNR.Progress);
				} else {
					OtherPlayerProgress[((PhotonView)player.GetComponent("PhotonView")).viewID.ID.ToString()]=PlayerNR.Progress;
				}
			}
			
		}
		// Counts every stored entry with greater Progress, including players stored on earlier
		// frames.
		foreach (KeyValuePair<string,float> KeyVal in OtherPlayerProgress) {
			if (KeyVal.Value>Progress) {
				Pos++;
			}
		}
			// NumberOfPlayers is raised to Pos when the table holds more players ahead than tagged
			// vehicles counted.
			NumberOfPlayers=PlayerCounter;
			if(NumberOfPlayers<Pos){
				NumberOfPlayers=Pos;}

			playerPositions=tempList;
		}
		
		// Lap time counts from lastLapStart once the first lap has begun; total time counts from
		// the GO moment.
		if (lap>0) {
			actLapTime=Time.fixedTime-lastLapStart;
		}
		if (startTime>0) {
			allTime=Time.fixedTime-startTime;
		}
		
	}
	

	private void FixedUpdate () {
		
		// A dead vehicle gets no forces or input until Update respawns it.
		if (gotKilled) {
			return;
		}
		
		// The KI drives only when unlocked; without KI its outputs are zeroed so the shared input
		// checks below read them as idle.
		if (KI) {
			if (!locked) {
				KIFunction();
			}
		} else {
			//Needed for no errors in the KI-less movement functions
			KIHor=0;
			KIAcc=false;
			KIfire=false;
			KIReset=false;
			KIboost=false;
		}

		if (Vehicle!=null) {
			
			// The shield flash alpha is copied to the network record for remote display.
			NR.ShieldAlpha=shieldRenderer.material.GetColor("_Color").a;
			float earoll=0;
			float eapitch=0;
			float eaheight=0;
		
			speed = Vehicle.rigidbody.velocity;
			localSpeed=Vehicle.rigidbody.transform.worldToLocalMatrix*Vehicle.transform.rigidbody.velocity;
			// The local velocity is used for the roll setpoints, radial force and air braking.
			KMH = speed.magnitude*3.6f;
			// Trails appear above 400 KMH and shrink as the nose turns from the velocity: at 1000
			// KMH heading straight, alpha is 600/1200 = 0.5; at 55 degrees or more it is 0.
			if (KMH>=400) {
				trail.Alpha=(KMH-400)/1200*(Mathf.Max(55-Vector3.Angle(Vehicle.rigidbody.transform.forward,speed),0)/55);
			} else {
				trail.Alpha=0;
			}

			// A small random height target gives a floating motion; setpointAct eases toward it at
			// five times the frame time.
			if ((Mathf.Abs(setpointAct-setpointRandom)<0.05)) {
				setpointRandom=Setpoint[HoverLevel]+Random.Range(-setpointRandomMax,setpointRandomMax);
			}
			setpointAct=Mathf.Lerp(setpointAct,setpointRandom,Time.deltaTime*5);
		
			// Divisor is 100 at level 2, 200 at level 1 and 300 at level 0: sideways speed 50 at
			// level 2 sets left 0.5 below and right 0.5 above setpointAct.
			actSetLeft=setpointAct-localSpeed.x/(100+(2-HoverLevel)*100);
			actSetRight=setpointAct+localSpeed.x/(100+(2-HoverLevel)*100);

			float Horizontal = Input.GetAxis("Horizontal");
			if (KI) {
				Horizontal=KIHor;
			}
			// Steering is negated before it becomes yaw torque about the vehicle's up axis; in the
			// air it is scaled by InAirYawMod.
			Horizontal*=-1;
			
			if (contact) {
				Vehicle.rigidbody.AddTorque(Vehicle.transform.up*-TorqueYaw*Horizontal);
			} else {
				Vehicle.rigidbody.AddTorque(Vehicle.transform.up*-TorqueYaw*InAirYawMod*Horizontal);
			}
			// Each ray updates its distance only when it hits something other than the vehicle's
			// own shield or model.
			Ray landingRay = new Ray(FrontLeftRay.transform.position, -FrontLeftRay.transform.up);
            Physics.Raycast(landingRay, out hitInfoFrontLeft, RayLengthFront);
			if (hitInfoFrontLeft.collider!=null && hitInfoFrontLeft.collider.name!="Shield" && hitInfoFrontLeft.collider.name!="modell") {
                distFrontLeft = hitInfoFrontLeft.distance+FrontOffset;
			}
			
		
			landingRay = new Ray(FrontRightRay.transform.position, -FrontRightRay.transform.up);
            Physics.Raycast(landingRay, out hitInfoFrontRight, RayLengthFront);
			if (hitInfoFrontRight.collider!=null && hitInfoFrontRight.collider.name!="Shield" && hitInfoFrontRight.collider.name!="modell") {
                distFrontRight = hitInfoFrontRight.distance+FrontOffset;
			}

		
			landingRay = new Ray(RearRightRay.transform.position, -RearRightRay.transform.up);
            Physics.Raycast(landingRay, out hitInfoRearRight, RayLengthRear);
			if (hitInfoRearRight.collider!=null && hitInfoRearRight.collider.name!="Shield" && hitInfoRearRight.collider.name!="modell") {
                distRearRight = hitInfoRearRight.distance+RearOffset;
			}

		
			landingRay = new Ray(RearLeftRay.transform.position, -RearLeftRay.transform.up);
            Physics.Raycast(landingRay, out hitInfoRearLeft, RayLengthRear);
			if (hitInfoRearLeft.collider!=null && hitInfoRearLeft.collider.name!="Shield" && hitInfoRearLeft.collider.name!="modell") {
                distRearLeft = hitInfoRearLeft.distance+RearOffset;
			}
			
            // Ground contact needs all four hits. The radial force pushes along velocity crossed
            // with up, scaled by sideways speed, RadialForce and KMH, so it grows when sliding
            // fast.
            if (hitInfoFrontRight.collider!=null && hitInfoFrontLeft.collider!=null && hitInfoRearLeft.collider!=null && 
				hitInfoRearRight.collider!=null && HoverActive) {
                //Radial force when speeding
				Vehicle.rigidbody.AddForce(localSpeed.x*Vector3.Cross(Vehicle.transform.rigidbody.velocity.normalized,Vehicle.transform.up)*RadialForce*KMH);
                // forze added first to force
                eaheight = getForce((actSetLeft+actSetRight) / 2, (float)(distFrontLeft + distFrontRight + distRearLeft + distRearRight) / 4, ref eOldHeight, ref eSumHeight, KPHeight[HoverLevel], KDHeight[HoverLevel], KIHeight[HoverLevel]);

                // Height output uses mean setpoint against mean distance; roll compares left and
                // right side means; pitch compares front and rear means.
                Vehicle.rigidbody.AddForce(Vehicle.rigidbody.transform.up * eaheight);

                earoll = getRoll(actSetLeft, actSetRight, (float)(distFrontLeft + distRearLeft) / 2, (float)(distFrontRight + distRearRight) / 2, ref eOldRoll, ref eSumRoll, KPRoll[HoverLevel], KDRoll[HoverLevel], KIRoll[HoverLevel]);
                Vehicle.rigidbody.AddTorque(Vehicle.rigidbody.transform.forward * earoll);
                // torque added for roll motion
                eapitch = getPitch(setpointAct, (float)(distFrontLeft + distFrontRight) / 2, (float)(distRearLeft + distRearRight) / 2, ref eOldPitch, ref eSumPitch, KPPitch[HoverLevel], KDPitch[HoverLevel], KIPitch[HoverLevel]);
                Vehicle.rigidbody.AddTorque(Vehicle.rigidbody.transform.right * eapitch);
			
				// lastContactTime feeds the five-second no-contact reset below.
				contact=true;
				lastContactTime=Time.time;
				
				// Each hover jet emits height/2 plus or minus roll and pitch, divided by 50, so
				// the jets on the side being pushed up glow brighter.
				hover.Emission[0]=(eaheight/2-earoll-eapitch)/50;
				hover.Emission[1]=(eaheight/2+earoll-eapitch)/50;
				hover.Emission[2]=(eaheight/2-earoll+eapitch)/50;
				hover.Emission[3]=(eaheight/2+earoll+eapitch)/50;
				
			} else {
				
				contact=false;
				// Integral terms are cleared in the air so they do not carry over into the
				// landing.
				eSumHeight=0;
				eSumRoll=0;
				eSumPitch=0;
				
				//Slow down in air
				Vector3 crossSpeed=new Vector3(localSpeed.x,localSpeed.y,0);
				// In the air the sideways and vertical local velocity is opposed, scaled by how
				// aligned velocity is with the nose and by KMH*4.
				float slowDownFactor=Mathf.Abs(Vector3.Dot(Vehicle.transform.rigidbody.velocity.normalized,Vehicle.transform.forward));
				Vehicle.rigidbody.AddForce(-(Vehicle.transform.localToWorldMatrix*crossSpeed)*slowDownFactor*KMH*4);
                
				hover.Emission[0]=0;
				hover.Emission[1]=0;
				hover.Emission[2]=0;
				hover.Emission[3]=0;
			}
			if (contact) {
				// Ground drag falls by 0.02 per place: drag 0.5 in third place gives 0.44. In the
				// air it is almost zero.
				Vehicle.rigidbody.drag=drag[HoverLevel]-Pos*.02f;
				if (slowDown) {
					Vehicle.rigidbody.drag*=10;
				}
			} else {
				Vehicle.rigidbody.drag=0.01f;
			}

			// slowDown lasts only one physics step and must be set again to keep braking.
			slowDown=false;
			
			// All control below is skipped while locked, though the current Propulsion still
			// applies.
			if (!locked) {//User control only allowed when not locked
				//Acceleration and deceleration
				if (Input.GetKey(KeyCode.UpArrow) && contact && Propulsion < MaxProp && Propulsion >=0) {
					// Forward thrust grows only from zero or above, so reverse must bleed off to
					// zero before forward builds.
					Propulsion += MaxProp/100;
				}
				if (KI && KIAcc && contact && Propulsion < MaxProp && Propulsion >=0) {
					Propulsion += MaxProp/100;
				}
				
				if ((Input.GetKey(KeyCode.Q) || KIboost) && contact && !boosterCooldown) {
						// Boost drains BoosterDrainRate per second, fades its sound in up to about
						// 0.33, and starts cooldown once energy drops below BoosterDownEnergy.
						if (BoosterEnergy>=BoosterDrainRate*Time.fixedDeltaTime) {
							BoosterEnergy-=BoosterDrainRate*Time.fixedDeltaTime;
							boost=true;
							engines.BoosterOn=true;
							if (!BoosterSound.isPlaying) {
								BoosterSound.Play();
							}
							if (BoosterSoundVolume<0.33f) {
								BoosterSoundVolume+=Time.fixedDeltaTime;
							}
							BoosterSound.volume=BoosterSoundVolume;
							if (BoosterEnergy<BoosterDownEnergy) {
								boosterCooldown=true;
							}
						} else {
							if (BoosterSoundVolume>0) {
								BoosterSoundVolume-=Time.fixedDeltaTime;
							}
							BoosterSound.volume=BoosterSoundVolume;
							// The volume steps down by fixedDeltaTime and can pass zero without
							// equalling it, so the sound stops at or below zero.
							if (BoosterSoundVolume<=0) {
								BoosterSound.Stop();
							}
							boost=false;
							engines.BoosterOn=false;
						}
				} else {
						if (BoosterSoundVolume>0) {
							BoosterSoundVolume-=Time.fixedDeltaTime;
						}
						BoosterSound.volume=BoosterSoundVolume;
						if (BoosterSoundVolume<=0) {
							BoosterSound.Stop();
						}
						boost=false;
						engines.BoosterOn=false;
				}
				
				// The booster volume is mirrored to the network record.
				NR.BoosterVol=BoosterSoundVolume;
				
				// Reverse thrust grows only from zero or below, down to -MaxProp.
				if (Input.GetKey(KeyCode.DownArrow) && contact && Propulsion > -MaxProp && Propulsion <=0) {
					Propulsion -= MaxProp/100;
				}
				
				
				// Firing needs mode 1 and systems online; fireWeapon itself checks the fire rate
				// and weapon energy.
				if (Mode==1) {
					if (Input.GetKey(KeyCode.Space) || KIfire) {
						if (systemsOnline) {
							fireWeapon();
						}
					}
				}
				
				// Equipment use needs systems online; the KI's request counts only while KI is
				// set.
				if (systemsOnline) {
					if ((Input.GetKey(KeyCode.E) || (KIsecondary && KI))) {
						activateEquipment();
					}
				}
				
				
				
				//Pitch when not in contact with ground
				if (Input.GetKey(KeyCode.W) && !contact) {
					// W, S, A and D pitch and roll only in the air, where they do not change hover
					// level or energy split.
					Vehicle.rigidbody.AddTorque(Vehicle.transform.right*TorquePitch);
				}
				if (Input.GetKey(KeyCode.S) && !contact) {
					Vehicle.rigidbody.AddTorque(Vehicle.transform.right*-TorquePitch);
				}
				
				//Roll when not in contact with ground
				if (Input.GetKey(KeyCode.A) && !contact) {
					Vehicle.rigidbody.AddTorque(Vehicle.transform.forward*TorqueRoll);
				}
				if (Input.GetKey(KeyCode.D) && !contact) {
					Vehicle.rigidbody.AddTorque(Vehicle.transform.forward*-TorqueRoll);
				}
				//Slowing down
			
				if (!Input.GetKey(KeyCode.UpArrow) && !KIAcc || !contact) {
					// Releasing throttle, or leaving the ground, bleeds thrust by MaxProp/20 per
					// step and snaps it to zero at the end: with MaxProp 1000, 130 becomes 80, 30,
					// then 0.
					if (Propulsion >0) {
						if (Propulsion <MaxProp/20) {
							Propulsion=0;
						} else {
							Propulsion-=MaxProp/20;
						}
					}
				}
				// The same bleed applies to reverse thrust when the down key is released or in the
				// air.
				if (!Input.GetKey(KeyCode.DownArrow) || !contact) {
					if (Propulsion <0) {
						if (Propulsion >-MaxProp/20) {
							Propulsion=0;
						} else {
							Propulsion+=MaxProp/20;
						}
					}
				}
				
			}
			// On the ground thrust and boost act along the nose; in the air only thrust, scaled by
			// PropMod.
			if (contact) {
				Vehicle.rigidbody.AddForce(Vehicle.transform.forward*Propulsion);
				if (boost) {
					Vehicle.rigidbody.AddForce(Vehicle.transform.forward*BoosterPropulsion);
				}
			} else {
				Vehicle.rigidbody.AddForce(Vehicle.transform.forward*Propulsion*PropMod);
			}
			
			// Engine effects run only with non-zero thrust on the ground.
			if (Mathf.Abs(Propulsion)>0 && contact) {
				engines.EnginesOn=true;
			} else {
				engines.EnginesOn=false;
			}
			

			
			if (EngineSound!=null)
			{
				// Pitch rises 1 per 2000 KMH, so 500 KMH gives 1.25; volume goes from 0.75 up to
				// 0.85 at full thrust.
				EngineSound.pitch = 1f+(KMH/2000f);
				EngineSound.volume = 0.75f+(Mathf.Abs(Propulsion)/(10*(MaxProp)));
				NR.Pitch = EngineSound.pitch;
				NR.Volume = EngineSound.volume;
			}
		
			//Where does the progress bar point at?
			if (RC!=null) {
				// Plane through the spline point at LapProgress, normal to the track direction;
				// positive distance means the vehicle is past it.
				Vector3 RCForw=RC.getForwByDist(LapProgress);
				Vector3 RCPos=RC.getPosByDist(LapProgress);
				
				nextCP=GameObject.Find("Checkpoint"+nextWaypoint);

				Plane tempPlane=new Plane(RCForw,RCPos);
				
				float dist=tempPlane.GetDistanceToPoint(Vehicle.transform.position);
				
				//Move forward to find new progress position
				while (dist>0) {
					// LapProgress steps forward one unit at a time until the vehicle is no longer
					// in front of the plane, so it never moves backwards here.
					LapProgress++;
					RCForw=RC.getForwByDist(LapProgress);
					RCPos=RC.getPosByDist(LapProgress);
					tempPlane=new Plane(RCForw,RCPos);
					dist=tempPlane.GetDistanceToPoint(Vehicle.transform.position);
				}
				
				// Progress may not pass the next checkpoint's distOnTrack, or the track length
				// while the next waypoint is 0.
				Checkpoint tempCP=(Checkpoint)nextCP.GetComponent("Checkpoint");
				if (nextWaypoint!=0) {
					if (tempCP.distOnTrack<LapProgress) {
						LapProgress=(int)tempCP.distOnTrack;
						RCForw=RC.getForwByDist(LapProgress);
						RCPos=RC.getPosByDist(LapProgress);
					}
				} else {
					if (RC.getMaxDist()<LapProgress) {
						LapProgress=RC.getMaxDist();
						RCForw=RC.getForwByDist(LapProgress);
						RCPos=RC.getPosByDist(LapProgress);
					}
				}
				
				// Moving the position back by dist along the track direction puts it on the plane;
				// subtracting the spline point leaves the sideways offset.
				TrackOffVect=Vehicle.transform.position+-dist*RCForw-RCPos;
				TrackOffset=TrackOffVect.magnitude;
				
				// Resets at the current track point when more than 250 units off the line or out
				// of ground contact for five seconds.
				if (TrackOffset>250 || Time.time-lastContactTime>5) {
					lastContactTime=Time.time;
					resetVehicle(0);
				}
				
				// Example: track length 5000, lap 2, LapProgress 1200 and dist -3 give Progress
				// 6197.
				Progress=RC.getMaxDist()*(lap-1)+LapProgress+dist;
				if (NR!=null) {
					NR.Progress=Progress;
				}
				
				
				// The hint points at the spline 100 units ahead, using the vehicle's up, and keeps
				// its place in front of the camera.
				DirHint.transform.LookAt(RC.getPosByDist(LapProgress+100),Vehicle.transform.up);
				DirHint.transform.localPosition=new Vector3(0,1,5);
				
				// Angle between the hint and the camera view; above 60 degrees the hint fades in
				// and turns red, below it fades out toward green.
				float camDirection=Vector3.Angle(DirHint.transform.forward,Camera.main.transform.forward);
				
				if (camDirection>60) {
					if (!FREERIDE) {
						Vector3 RGB=new Vector3();
						Color c=DirHintMR.material.GetColor("_Emission");
						float alpha;
						// Alpha rises three times faster than it falls. Colour is red =
						// min(angle/80, 1) and green = min(2 - angle/80, 1): at 120 degrees that
						// is full red and half green.
						if (camDirection/180>c.a) {
							alpha=Mathf.Lerp(c.a,camDirection/180,Time.deltaTime*3);
						} else {
							alpha=Mathf.Lerp(c.a,camDirection/180,Time.deltaTime);
						}
						RGB=Vector3.Lerp(new Vector3(c.r,c.g,c.b),new Vector3(Mathf.Min(camDirection/80,1),Mathf.Min(2-camDirection/80,1),0),Time.deltaTime*3);
						DirHintMR.material.SetColor("_Emission",new Color(RGB.x, RGB.y,RGB.z,alpha));
						DirHintMR.material.color=new Color(RGB.x, RGB.y,RGB.z,alpha);
					}
					
				} else {
					Vector3 RGB=new Vector3();
					Color c=DirHintMR.material.GetColor("_Emission");
					
					float alpha=Mathf.Lerp(c.a,0,Time.deltaTime);
					RGB=Vector3.Lerp(new Vector3(c.r,c.g,c.b),new Vector3(0,1,0),Time.deltaTime);
					DirHintMR.material.SetColor("_Emission",new Color(RGB.x, RGB.y,RGB.z,alpha));
					DirHintMR.material.color=new Color(RGB.x, RGB.y,RGB.z,alpha);
				}
			}
		}
	}
	
	//Get force for HoverHeight
	private float getForce(float Setpoint, float Value, ref float eOld, ref float eSum, float KP, float KD, float KI) {
		// Error is target minus measured height. When too low the proportional term is quadratic,
		// otherwise linear; KP 100 gives 25 at e = 0.5 and -50 at e = -0.5. Derivative divides the
		// error change by frame time; integral is the sum times frame time.
		float e=Setpoint-Value;
		eSum=eSum+e;
		float y;
		if (e>0) {
			y=Mathf.Sign(e)*KP*e*e+KD*(e - eOld)/Time.deltaTime+KI*eSum*Time.deltaTime;
		} else  {
			y=KP*e+KD*(e - eOld)/Time.deltaTime+KI*eSum*Time.deltaTime;
		}
        // Stores the error for the next step's derivative; eOld and eSum belong to the caller's
        // fields through ref.
        eOld =e;
		return y;
	}

	//Get force for Roll
	//is not forze, but torque (calculation in FixedUpdate())
	private float getRoll(float SetpointLeft, float SetpointRight, float ValueLeft, float ValueRight, ref float eOld, ref float eSum, float KP, float KD, float KI) {
		// Error is the left-right height gap minus the gap between the actSetLeft and actSetRight
		// fields, so a banked target is held, not a level one.
		float e=ValueLeft-ValueRight-(actSetLeft-actSetRight);
		eSum=eSum+e;
		// Sign times KP times e squared keeps the direction while making the push grow with the
		// square of the error.
		float y=Mathf.Sign(e)*KP*e*e+KD*(e - eOld)/Time.deltaTime+KI*eSum*Time.deltaTime;
        eOld =e;
		return y;
	}
	//Get force for Pitch
	//is not forze, but torque (calculation in FixedUpdate())
	private float getPitch(float Setpoint, float ValueFront, float ValueRear, ref float eOld, ref float eSum, float KP, float KD, float KI) {
		// Error is front minus rear height, so the controller holds the vehicle level front to
		// back.
		float e=ValueFront-ValueRear;
		eSum=eSum+e;
		float y=Mathf.Sign(e)*KP*e*e+KD*(e - eOld)/Time.deltaTime+KI*eSum*Time.deltaTime;
        eOld =e;
		return y;
	}
	
	//Draw GUI
	private void OnGUI()
	{
		//Draw menus
		if (RaceFinished) {
			// Once finished, only the finish screen is drawn, and the pause menu is closed.
			IngameMenue=false;
			ShowRaceFinishedGUI();
			return;	
		}
		if (IngameMenue) {
			ShowIngameMenueGUI();
		}

		
		// Everything below is laid out in 1280 by 768 units, scaled to the real screen by the
		// matrix.
		GUI.skin=guiSkin;
		
		GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, new Vector3( Screen.width/1280.0f, Screen.height/768.0f, 1)); 
		
		// Aiming and lock run only in mode 1 after systems are online.
		if (Mode==1 && !RaceFinished && systemsOnline) {
			bool insideLock=false;
			Vector3 targetVector=calcLeadAngle(ref insideLock);
			
			//calc lock vector
			if (systemsOnline) {
				// The lock builds while an enemy stays inside maxLeadAngle, up to MaxTargetLock
				// minus TargetValue, and the gun axis turns from forward to the lead vector in
				// step with it. Once full, the lock holds until the target is lost. It builds and
				// decays by the frame's time, once a frame, at the repaint.
				if (TargetInLock==MaxTargetLock-TargetValue || TargetLocked) {
					GunAxis=targetVector;
					TargetLocked=true;
				} else {
					// Before the lock is full the gun axis sits part way, by the lock fraction,
					// between the nose and the lead vector.
					GunAxis=Vector3.Lerp(Vehicle.transform.forward,targetVector,TargetInLock/(MaxTargetLock-TargetValue));
				}
				
				
				float lockStep=Event.current.type==EventType.Repaint ? Time.deltaTime : 0;
				if (ClosestEnemyPosition==Vector3.zero || !insideLock) {
					TargetLocked=false;
					TargetInLock-=lockStep;
					if (TargetInLock<0) {
						TargetInLock=0;
					}
				} else {
					TargetInLock+=lockStep;
					if (TargetInLock>MaxTargetLock-TargetValue) {
						TargetInLock=MaxTargetLock-TargetValue;
					}
				}
				
				
				
				//Draw on GUI
				if (ClosestEnemyPosition!=Vector3.zero && Vehicle!=null) {
					
					
					// The gun marker is the point at enemy distance along GunAxis, from the
					// vehicle centre at no lock and from the muzzle at full lock; Lerp clamps
					// TargetInLock at 1. Its screen position is eased at five times the frame
					// time.
					Vector3 gunPos=GunAxis*(ClosestEnemyPosition-guns.nextFirePos.position).magnitude+guns.nextFirePos.position;
					Vector3 VehicleGunPos=GunAxis*(ClosestEnemyPosition-guns.nextFirePos.position).magnitude+Vehicle.rigidbody.transform.position;
					
					gunScrPos=Vector3.Lerp(gunScrPos,Camera.mainCamera.WorldToScreenPoint(Vector3.Lerp(VehicleGunPos,gunPos,TargetInLock)),Time.deltaTime*5);
					Vector3 enemyScrPos=Camera.mainCamera.WorldToScreenPoint(ClosestEnemyPosition);
					
					// Screen y runs up and GUI y runs down, so y is flipped before converting to
					// GUI space.
					Vector2 gunGUIPos=GUIUtility.ScreenToGUIPoint(new Vector2(gunScrPos.x,Screen.height-gunScrPos.y));
					Vector2 targetGUIPos=GUIUtility.ScreenToGUIPoint(new Vector2(enemyScrPos.x,Screen.height-enemyScrPos.y));
					
					
					// Twelve dots, 30 degrees apart, mark the edge of the lock cone at the enemy's
					// distance; each uses a temporary GameObject that is destroyed at once.
					for (int i=0;i<12;i++) {
						GameObject circleObj = new GameObject ("tempObj"); 
						circleObj.transform.position=NR.rigidbody.transform.position;
						circleObj.transform.rotation=NR.rigidbody.transform.rotation;
						circleObj.transform.RotateAround(circleObj.transform.position,circleObj.transform.right,maxLeadAngle);
						circleObj.transform.RotateAround(circleObj.transform.position,NR.rigidbody.transform.forward,i*30);
						circleObj.transform.position+=circleObj.transform.forward*(ClosestEnemyPosition-Vehicle.transform.position).magnitude;
						Vector3 circlePoint=Camera.mainCamera.WorldToScreenPoint(circleObj.transform.position);
						Vector2 circleGUIPoint=GUIUtility.ScreenToGUIPoint(new Vector2(circlePoint.x,Screen.height-circlePoint.y));
						
						
						if (insideLock) {
							GUI.Box(new Rect(circleGUIPoint.x-10,circleGUIPoint.y-10,20,20),DotLocked);
						} else {
							GUI.Box(new Rect(circleGUIPoint.x-10,circleGUIPoint.y-10,20,20),Dot);
						}
						DestroyImmediate(circleObj);
						
					}
					
					//Aiming
					if (TargetLocked) {
						// The locked variants of the target box and gun hash are drawn once the
						// lock is full.
						GUI.Box(new Rect(targetGUIPos.x-30,targetGUIPos.y-30,60,60),TargetRectLock);
						GUI.Box(new Rect(gunGUIPos.x-30,gunGUIPos.y-30,60,60),GunHashLock);
					} else {
						GUI.Box(new Rect(targetGUIPos.x-30,targetGUIPos.y-30,60,60),TargetRect);
						GUI.Box(new Rect(gunGUIPos.x-30,gunGUIPos.y-35,60,60),GunHash);
					}
					// Lock percentage, for example 1.5 of 3 seconds gives 50.0; the second label
					// is the distance to the enemy.
					GUI.Label(new Rect(targetGUIPos.x-10,targetGUIPos.y-55,100,30),(100*(TargetInLock/(MaxTargetLock-TargetValue))).ToString("F1"),GUI.skin.customStyles[30]);
					GUI.Label(new Rect(targetGUIPos.x-10,targetGUIPos.y+25,100,30),(ClosestEnemyPosition-Vehicle.transform.position).magnitude.ToString("F1"),GUI.skin.customStyles[30]);
					
				}
			}
		}
		
		//Race starting
		GUILayout.BeginArea(new Rect(540,284,200,200));
		
			// Countdown timeline in seconds from its start: 0-1 "3", 1-2 "2", 2-3 "1", at 3 the
			// vehicle is unlocked and timing starts, 3-4 "GO!", after 4 it ends and the start is
			// recorded in the profile.
			if (showCountdown) {
				if (Time.fixedTime-countdown >= 0 && Time.fixedTime-countdown < 1) {
					GUILayout.Label("3",GUI.skin.customStyles[47]);
				} 
				if (Time.fixedTime-countdown >= 1 && Time.fixedTime-countdown < 2) {
					GUILayout.Label("2",GUI.skin.customStyles[47]);
				} 
				if (Time.fixedTime-countdown >= 2 && Time.fixedTime-countdown < 3) {
					GUILayout.Label("1",GUI.skin.customStyles[47]);
				} 
				// The unlock happens here in OnGUI, so the race starts only while the GUI is being
				// drawn.
				if (Time.fixedTime-countdown >= 3 && locked) {
					Vehicle.rigidbody.constraints=RigidbodyConstraints.None;
					locked=false;
					((CameraController)Camera.mainCamera.GetComponent("CameraController")).lerping=false;
					((CameraController)Camera.mainCamera.GetComponent("CameraController")).ForcePosition();
					startTime=Time.fixedTime;
				} 
				if (Time.fixedTime-countdown >= 3 && Time.fixedTime-countdown <= 4) {
					GUILayout.Label("GO!",GUI.skin.customStyles[47]);
				} 
				// The player count is recorded here for the finish reward.
				if (Time.fixedTime-countdown > 4 && showCountdown) {
					showCountdown=false;
					PlayerOnStartUp=NumberOfPlayers;
					
					character.RacesStarted++;
					character.storeCharacter();
				}
			}
		GUILayout.EndArea();

		//All Systems online message
		GUILayout.BeginArea(new Rect(240,334,800,100));
			// The message blinks in three half-second windows after offlineTime; with 5 seconds it
			// shows at 5-5.5, 6-6.5 and 7-7.5, and the first GUI call inside a window sets
			// systemsOnline.
			if (!locked) {	
				if (Time.fixedTime-startTime>offlineTime && Time.fixedTime-startTime<offlineTime+.5 || 
					Time.fixedTime-startTime>offlineTime+1 && Time.fixedTime-startTime<offlineTime+1.5 || 
					Time.fixedTime-startTime>offlineTime+2 && Time.fixedTime-startTime<offlineTime+2.5) {
					GUILayout.Label("All systems online",GUI.skin.customStyles[48]);
					systemsOnline=true;
				}
			}
		GUILayout.EndArea();
		
		//Fade of hud and make blur
		if (!FREERIDE) {
			// The target is below zero while within 200 units of the line, and reaches 1 at 250.
			whiteOutAlpha=Mathf.Lerp(whiteOutAlpha,(TrackOffset-200)/50,Time.deltaTime*3);
			Color c=new Color(1,1,1,whiteOutAlpha);
			whiteTex.SetPixel(0,0,c);
			whiteTex.Apply();
			GUI.DrawTexture(fullScreen, whiteTex);
		}
	}
	
	
	//Put vehicle back on track after pressing RETURN
	private void resetVehicle(float penalty) {
		// Puts the vehicle on the spline at LapProgress, raised by the hover setpoint along the
		// track's up, facing the track direction, with velocities and integral sums cleared.
		DeathAnimOn=false;
		HoverActive=true;
		Invunerable=true;
		NR.Invunerable=true;
		
		
		
		// Half-transparent white marks the invulnerable window until Update fades the colour back.
		mr.material.SetColor("_Color",new Color(1,1,1,0.5f));
		modellCollider.enabled=false;
		
		Vehicle.transform.position=RC.getPosByDist(LapProgress)+RC.getUpByDist(LapProgress)*Setpoint[HoverLevel];
		Vehicle.transform.rotation=Quaternion.LookRotation(RC.getForwByDist(LapProgress),RC.getUpByDist(LapProgress));
		
		// A penalty of 0 gives the full resetPenalty lock; passing resetPenalty backdates
		// resetTime so the lock has already expired.
		resetTime=Time.fixedTime-penalty;
		
		Vehicle.rigidbody.velocity=new Vector3();
		Vehicle.rigidbody.angularVelocity=new Vector3();
		
		eSumHeight=0;
		eSumRoll=0;
		eSumPitch=0;
		
		// Looks up the camera again if Init's reference is missing, then snaps it to the new
		// position.
		if (camControl==null) {
			GameObject mainCamera=GameObject.Find("Main Camera");
			camControl=(CameraController)mainCamera.GetComponent("CameraController");
		}
		if (camControl!=null) {
			camControl.ForcePosition();
		}

		// Locked and frozen again; Update lifts both once the penalty window has passed.
		locked=true;
		Vehicle.rigidbody.constraints=RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationY;
	}
	
	//Handling of weapon firering
	private void fireWeapon() {
		// A shot needs the fire interval passed and at least one shot's Drain of weapon energy,
		// and it goes along GunAxis.
		if (Time.fixedTime>nextFire && WeaponEnergy>=guns.Drain) {
				WeaponEnergy-=guns.Drain;
				guns.fire(false, GunAxis, ref Vehicle);
				nextFire=Time.fixedTime+guns.FireRate;
			}
	}
	
	//Handling of equipment activation
	private void activateEquipment() {
		// Equipment costs no energy here; it is limited by its Rate only.
		if (Time.fixedTime>nextFireSecondary) {
				equip.Activate();
				nextFireSecondary=Time.fixedTime+equip.Rate;
			}
	}
	
	//Used to remote start the countdown
	public void StartRace() {
		// Both entry points go through Countdown, so repeated calls start the countdown once.
		Countdown();
	}
	
	private void StartRaceLocal() {
		Countdown();
		
	}
	
	private void Countdown() {
		// countdown starts at -1, so only the first call stores a time.
		if (countdown<0) {
			countdown=Time.fixedTime;
			showCountdown=true;
		}
	}
	
	//called if vehicle gets hit
	public bool GotHit(int Damage) {
		// Damage hits the shield first and any overflow hits the hull: shield 10 and damage 25
		// leave shield 0 and hull 15 lower. With the shield down, all damage hits the hull.
		float tempDMG=0;
		if (!Invunerable) {
			if (!shieldDown) {
				ShieldEnergy-=Damage;
				if (ShieldEnergy<=0) {
					tempDMG=-ShieldEnergy;
					ShieldEnergy=0;
					shieldRenderer.material.SetColor("_Color",new Color(1,1,1,0));
				} else {
					shieldRenderer.material.SetColor("_Color",new Color(1,1,1,0.8f));
				}
				
				HullPoints-=(int)tempDMG;
			} else {
				shieldRenderer.material.SetColor("_Color",new Color(1,1,1,0));
				HullPoints-=Damage;
			}

			
			// Death needs the hull below zero, so exactly 0 survives; the hull refills at once,
			// hover stops and true is returned to the caller.
			if (HullPoints<0) {
				HullPoints=MaxHullPoints;
				HoverActive=false;
				DeathAnimOn=true;
				gotKilled=true;
				Invunerable=true;
				killTime=Time.fixedTime;
				return true;
			}	
		}
		return false;
	}
	
	private void OnCollisionEnter (Collision collision) {
		// Impacts with a summed force above 50 count as hits; shieldDown is forced so the damage,
		// a third of the force, goes to the hull: 90 deals 30. Update works shieldDown out again
		// from energy.
		if(enabled) {
			//Crash damage
			double Damage = collision.impactForceSum.magnitude;
			//Killed by impact
			if (Damage>50 && !gotKilled) {
				shieldDown=true;
				GotHit((int)(Damage/3));
			}
		}
	}
	
	//Calculates direction in which the enemy is to be aimed
	//working with planes
	//enemy position in space is a plane, with normal towards the direction to the enemy and the crossproduct of vector to the enemy
	//and its velocity vetor as the lookrotation vector of that plane
	//2. a new gameobject is created local to the players machine
	//3. its lookrotation is set according to the plane described in one 
	//4. and the new object is rotated about its axis so that it does not only aim where the player is, but also where he is 
	//going to be whe nthe projectile reaches him
	private Vector3 calcLeadAngle(ref bool insideLock) {
		// Picks the nearest vehicle that is not the local player's and is in front of the plane
		// through our nose; only one within 500 units gets a lead vector.
		Vector3 result=new Vector3(0,0,0);
		float distToOtherPlayer=float.MaxValue;
		NetworkVehicle otherPlayer=null;
		foreach (GameObject otherNVC in GameObject.FindGameObjectsWithTag("Player")) {
			NetworkVehicle NVC=(NetworkVehicle)otherNVC.GetComponent("NetworkVehicle");
			if (!NVC.myVehicle) {
				Vector3 otherPlayerPos=NVC.rigidbody.transform.position;
				Vector3 distToTemp=otherPlayerPos-Vehicle.rigidbody.position;
				if (distToTemp.magnitude<distToOtherPlayer) {
					Plane tempPlane=new Plane(Vehicle.rigidbody.transform.forward,Vehicle.rigidbody.transform.position);
					if (tempPlane.GetSide(otherPlayerPos)) {
						distToOtherPlayer=(otherPlayerPos-Vehicle.rigidbody.position).magnitude;
						otherPlayer=NVC;
					}
				}
			}
		}

		if (distToOtherPlayer<500) { //if something is close enough

			// The temporary object looks at the target with up set to offset crossed with target
			// velocity, so the velocity lies in its local x-z plane.
			GameObject go = new GameObject("tempPlane");
			Vector3 muzzle=guns.nextFirePos.position;
			Vector3 targetPos=otherPlayer.rigidbody.position;
			go.transform.position=muzzle;
			go.transform.LookAt(targetPos,Vector3.Cross(targetPos-muzzle,otherPlayer.rigidbody.velocity));
			Matrix4x4 matrix = go.transform.worldToLocalMatrix;
			
			//Scaling a bit down to reduce aiming errors (the enemy has to "earn" aiming)
			Vector3 localTargetVel=matrix * (otherPlayer.rigidbody.velocity*1.2f);
			Vector3 localTargetPosition=matrix * (targetPos-muzzle);

//quadratic formula
			float projectileSpeed=guns.Speed*.8f;
			
			// e and f scale the projectile speed by the target's local z and x offsets; g is the
			// target's velocity crossed with its offset on those axes (x is zero, as go looks at it).
			float e=projectileSpeed*localTargetPosition.z;
			float f=projectileSpeed*localTargetPosition.x;
			
			float g=localTargetVel.x*localTargetPosition.z-localTargetVel.z*localTargetPosition.x;
			
			// Lead angle (its tangent) from the quadratic in local target space; Sqrt of a negative
			// discriminant, a target faster across than the projectile, gives NaN.
			float angle=Mathf.Atan(1/(2*(e*e-g*g))*(2*e*f+Mathf.Sqrt(4*f*f*g*g+4*e*e*g*g-4*g*g*g*g)));
			
			go.transform.RotateAround(go.transform.up,angle);
			result=go.transform.forward;
			ClosestEnemyPosition=otherPlayer.rigidbody.position;
			
			// insideLock is true when the enemy is within maxLeadAngle degrees of the nose; the
			// lock timer in OnGUI builds only then.
			if (Vector3.Angle(Vehicle.transform.forward,otherPlayer.rigidbody.position-Vehicle.transform.position)<=maxLeadAngle) {
				insideLock=true;
			} else {
				insideLock=false;
			}
			DestroyImmediate(go);
		} else {
			// No enemy in range: the zero sentinel is stored and the nose direction returned.
			ClosestEnemyPosition=Vector3.zero;
			result=Vehicle.transform.forward;
		}
		return result;
	}
	
	//Shows Race finished menu
	private void ShowRaceFinishedGUI() {
		
		
		// Rewards are computed, stored and submitted once, on the first finish-screen draw; later
		// draws reuse XP and Credits.
		if (!CharacterUpdated) {
			CharacterUpdated=true;
			
			Vector2 XPandCredits=character.CalcCreditsAndXP(PlayerOnStartUp,Pos,Kills,Mode);
			character.storeCharacter();
			XP=(int)XPandCredits.x;
			Credits=(int)XPandCredits.y;
			
			// Sends XP, credits, kills, the level name, best lap and total time in milliseconds,
			// and the profile's Miles to the component on the object found by name.
			KongregateAPI Kong=((KongregateAPI)GameObject.Find("KongregateAPI").GetComponent("KongregateAPI"));
			Kong.submitStats(XP,Credits,Kills,Application.loadedLevelName,(int)(bestLapTime*1000),character.Miles,(int)(allTime*1000));
		}
		
		GUI.skin=guiSkin;
		
		GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, new Vector3( Screen.width/1280.0f, Screen.height/768.0f, 1)); 
		
		// Flexible spaces on both axes centre the column of result boxes in the area.
		GUILayout.BeginArea(new Rect(50,50,1180,668));
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Box("Position: "+FinishedOnPos,GUI.skin.customStyles[48]);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Box("Gained XP: "+XP);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Box("Gained Credits: "+Credits);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Box("Number of Kills: "+Kills);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Box("Fastest lap: "+bestLapTime+" sec");
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if(GUILayout.Button("EXIT",GUI.skin.customStyles[47])) {
			ExitLevel();
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		
	}
	
	//Shows ingame menu
	private void ShowIngameMenueGUI() {
		// Two-step exit: EXIT asks for confirmation; YES leaves the network, destroys the "Code"
		// object and loads "Main"; NO closes the menu.
		GUI.skin=guiSkin;
		
		GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, new Vector3( Screen.width/1280.0f, Screen.height/768.0f, 1)); 
		
		GUILayout.BeginArea(new Rect(240,120,800,300));
		
		if (IngameExit) {
			GUILayout.TextArea("EXIT?",GUI.skin.customStyles[48]);
			GUILayout.BeginHorizontal();
			if(GUILayout.Button("YES",GUI.skin.customStyles[47])) {
				HRNetwork HRNW=(HRNetwork)GameObject.Find("Code").GetComponent("HRNetwork");
				HRNW.DisconnectFromPhoton();
				Destroy(GameObject.Find("Code"));
				Application.LoadLevel("Main");
			}
			GUILayout.FlexibleSpace();
			if(GUILayout.Button("NO",GUI.skin.customStyles[47])) {
				IngameExit=false;
				IngameMenue=false;
			}
			GUILayout.EndHorizontal();
		} else {
			if(GUILayout.Button("EXIT",GUI.skin.customStyles[48])) {
				IngameExit=true;
			}
			if(GUILayout.Button("RESUME",GUI.skin.customStyles[48])) {
				IngameMenue=false;
			}
			
		}
		
		GUILayout.EndArea();

	}
	
	//called when exiting level, detroy unnecessary stuff
	private void ExitLevel() {

		
		// Leaving the network and destroying the "Code" object before loading "Main" clears the
		// session state.
		HRNetwork HRNW=(HRNetwork)GameObject.Find("Code").GetComponent("HRNetwork");
		HRNW.DisconnectFromPhoton();
		Destroy(GameObject.Find("Code"));
		
		Application.LoadLevel("Main");
	}
	
}
