/*
 * Keeps the garage preview, the Photon lobby and the race start together in one component that
 * survives scene loads. In the planet orbit scene it reconnects to Photon when needed and counts
 * open rooms per track every 0.2 seconds. Once the master client has a start request, it moves
 * every player into the track scene. The selection methods change indices held in
 * CharacterProfile, save them, and rebuild the preview. In a track scene the master publishes a
 * countdown in its custom properties, and when that countdown ends and every player is READY it
 * calls startRace everywhere, which spawns the networked vehicle and the in-game GUI.
 */
using UnityEngine;
using System.Collections;

public class HRNetwork : MonoBehaviour
{
	/// <summary>
	/// View through which the start and startRace RPCs are sent.
	/// </summary>
	private PhotonView pv;	
	
	
	public GUISkin _interfaceSkin;
	
	/// <summary>
	/// Set from cp.selectedVehicle by a fixed table (0→2, 1→3, 2→2, 3→1, 4→1, 5→3); indices above 5
	/// leave the previous value.
	/// </summary>
	public int vehicleClass=0;
	
	public GameObject GameGUI;
	private IngameGUI gui;
	
	/// <summary>
	/// Set only by startRace; until then OnGUI keeps running the countdown and ready checks.
	/// </summary>
	bool started = false;
	
	private RoomInfo[] rooms;
	
	public bool DEVELOP = false;
	
	/// <summary>
	/// The master computes this from startWaitTime minus time since level load; other clients copy
	/// it from the master's COUNTDOWN property.
	/// </summary>
	public int remainingWaitTime;
	public float startWaitTime;
	/// <summary>
	/// Reconnect attempts in OnGUI wait at least 3 seconds after this.
	/// </summary>
	private float connectionTime;
	/// <summary>
	/// One throttle timestamp shared by the orbit room-list refresh (0.2 s) and the in-race
	/// countdown update (0.1 s).
	/// </summary>
	private float updateTime;
	
	/// <summary>
	/// Becomes true once per track scene and is published as this player's READY property.
	/// </summary>
	bool ready = false;
	
	public string[] Vehicles;
    public string[] VehicleNames;
	public int[] VehiclePrices;
	public string[] Textures;
	public string[] TextureNames;
	public int[] TexturePrices;
	public string[] Weapons; 
	public string[] WeaponNames; 
	public string[] WeaponDescriptions; 
	public int[] WeaponPrices; 
	
	public string[] Equipment; 
	public string[] EquipmentNames; 
	public string[] EquipmentDescriptions; 
	public int[] EquipmentPrices; 
	
	
	public int Mode; // 0 = speed, 1 = death
	public int NumberOfTracks;
	public string trackName;
	/// <summary>
	/// Rebuilt from zero on each refresh, one entry per track.
	/// </summary>
	public int[] roomsPerTrack;
	public string PlanetName;
	
	/// <summary>
	/// The master sends start only while this is above zero, so the default of -1 means no start
	/// has been requested.
	/// </summary>
	public float startRequestTime = -1;
	
	
	public GameObject ModellPos;
	private GameObject VehiclePreview;

	private Guns guns;

	
	private Texture2D VehicleTexture;
	
	
	/// <summary>
	/// While true, ConnectToRace issues no new join or create; the failure callbacks and
	/// ConnectToPhoton clear it.
	/// </summary>
	bool Joining = false;
	
	bool spawned = false;
	private GameObject Track ;
	private RaceController RC;
	private GameObject myVehicle;
	private GameObject MainCamera;
	/// <summary>
	/// Awake sets this back to 20 whatever the inspector holds.
	/// </summary>
	public float scaleFactor = 20;

	private CameraController Follow;
	private CharacterProfile cp;
	
	private VehicleController vc;
	
	/// <summary>
	/// Shared property table pushed with SetCustomProperties; it carries READY and COUNTDOWN.
	/// </summary>
	Hashtable props = new Hashtable();

	void Awake() {	
	
		// The component must outlive the LoadLevel calls, because the countdown and startRace run
		// in the scene loaded afterwards.
		DontDestroyOnLoad(this);
		
		pv = (PhotonView)GetComponent("PhotonView");
		
		
		spawned = false;
		// The guards stop Add from throwing if the keys are already present.
		if(!props.ContainsKey("READY")) {
			props.Add("READY", false);
		}
	
		if(!props.ContainsKey("COUNTDOWN")) {
			props.Add("COUNTDOWN", 0);
		}
		
	    scaleFactor= 20f;
		// The profile must be loaded before selectedVehicle is read for the class table and the
		// preview.
		cp = (CharacterProfile)GetComponent("CharacterProfile");	
		cp.loadCharacter();
		if(cp.selectedVehicle==0)
			vehicleClass=2;
		if(cp.selectedVehicle==1)
			vehicleClass=3;
		if(cp.selectedVehicle==2)
			vehicleClass=2;
		if(cp.selectedVehicle==3)
			vehicleClass=1;
		if(cp.selectedVehicle==4)
			vehicleClass=1;
		if(cp.selectedVehicle==5)
			vehicleClass=3;
		
		// Builds the preview at ModellPos straight away, so ModellPos and the item arrays must be
		// set before Awake.
		instantiateVehicle();
		updateTime = Time.time;
	}
	
	
	
	void OnGUI() {
		GUI.skin = _interfaceSkin;
		// All GUI coordinates use a virtual 1280x768 screen; on 1920x1080 the scale is 1.5 by
		// 1.40625.
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width / 1280.0f, Screen.height / 768.0f, 1)); 
		
		
		// Planet Orbit
		if(Application.loadedLevelName.StartsWith("PlanetOrbit")) {


				// Reconnects only when not connected, not already connecting, and more than 3
				// seconds after the last attempt.
				if(!PhotonNetwork.connected && Time.time > connectionTime+3 && PhotonNetwork.connectionStateDetailed != PeerState.Connecting)
					ConnectToPhoton();
				if(!PhotonNetwork.connected || Time.timeSinceLevelLoad < 1.0f)
					return;
			// The scene name is PlanetName_trackName; start is sent to all players, and the master
			// also loads the scene itself.
			if(PhotonNetwork.room != null && PhotonNetwork.player.isMasterClient && !started && startRequestTime>0) {
				PhotonNetwork.RPC(pv,"start", PhotonTargets.All, PlanetName+"_"+trackName);
				Application.LoadLevel(PlanetName+"_"+trackName);
			}
		
		
			if(Time.time > updateTime + 0.2)
			{
				updateTime = Time.time;
				rooms = PhotonNetwork.GetRoomList();					
				// While joining, counting is skipped and roomsPerTrack keeps its last values.
				if(PhotonNetwork.connectionStateDetailed != PeerState.Joining) {
					roomsPerTrack = new int[NumberOfTracks];				
					foreach(RoomInfo r in rooms) {
						// With PlanetName "P" and Mode 0, a room named "P_01_S123" adds one to
						// roomsPerTrack[0], because track i is written as two digits of i+1.
						for(int i=0;i<NumberOfTracks;i++) {			
							if(r.name.StartsWith(PlanetName) && r.open)
							{														
								if(Mode==0) {																	
									if(r.name.StartsWith(PlanetName+"_"+(i+1).ToString("D2")+"_S")) { 
								 		roomsPerTrack[i] += 1;
								    }
								}
								if(Mode==1) {
									if(r.name.StartsWith(PlanetName+"_"+(i+1).ToString("D2")+"_D")) { 
										roomsPerTrack[i] += 1;
									}
								}
							}
						}
					}
				}
			}
		} 
		else
		{
		// Marks this player ready once, in any scene other than Main or an orbit scene, after one
		// second and once loading has finished.
		if(!started && Application.loadedLevelName != "Main" && !Application.loadedLevelName.StartsWith("PlanetOrbit") && Time.time > 1f && !Application.isLoadingLevel && !ready) {			
			ready = true;
			
			// Sending on group 1 was paused by the start RPC; spawn instantiates vehicles in this
			// group.
			PhotonNetwork.SetSendingEnabled(1,true);
			
			props["READY"] = ready;
			PhotonNetwork.player.SetCustomProperties(props);
		}	
			
		// Ingame	
		if(!started) {			
			if(PhotonNetwork.player.isMasterClient) {
				// With startWaitTime 30 and 12.4 seconds since load, the cast truncates 17.6 to
				// 17.
				remainingWaitTime = (int)(startWaitTime - Time.timeSinceLevelLoad);
				// Late joiners are kept out once four players are in or fewer than 5 seconds
				// remain.
				if(PhotonNetwork.room.playerCount >= 4 || remainingWaitTime < 5)
					PhotonNetwork.room.open = false;
					
				if(Time.time > updateTime+0.1) {
					updateTime = Time.time;
					props["COUNTDOWN"] = remainingWaitTime;					
					PhotonNetwork.player.SetCustomProperties(props);

					// At zero or below, each player's READY is checked and a missing value counts
					// as false; the check repeats every 0.1 s until all are ready.
					if(!started && remainingWaitTime <= 0) {						
						PhotonNetwork.room.open = false;
						bool globalReady = true;
						foreach(PhotonPlayer p in PhotonNetwork.playerList) {
							if(!(bool)(p.customProperties["READY"] ?? false))
								globalReady = false;
						}
						if(globalReady)
							PhotonNetwork.RPC(pv, "startRace", PhotonTargets.All);
					}
				}
				if(remainingWaitTime > 0)
					ShowConnectingGUI();
			}						
			else {
				// Countdown handling waits until this client has actually joined the room.
				if(PhotonNetwork.connectionStateDetailed == PeerState.Joined) {
					
					if(Time.time > updateTime+0.1) {
						updateTime = Time.time;
						
						// Non-master clients copy the master's countdown and never compute their
						// own; until the master has published one, the last value stays.
						remainingWaitTime = (int)(PhotonNetwork.masterClient.customProperties["COUNTDOWN"] ?? remainingWaitTime);
					}
					
					if(remainingWaitTime > 0)
						ShowConnectingGUI();
				}
			}
		}		
		}
	}
	
	private void ShowConnectingGUI() 
	{
		// Centred in virtual coordinates: x = (1280-800)/2 = 240, y = (768-100)/2 = 334.
		GUILayout.BeginArea(new Rect((1280 - 800)/2, (768 - 100)/2, 800, 200));
			GUILayout.BeginVertical();
			
			// The skin must define at least 49 custom styles.
			GUILayout.Label("Starting race in", GUI.skin.customStyles[48]);
	 	    GUILayout.Label(remainingWaitTime.ToString(), GUI.skin.customStyles[48]);
				
			GUILayout.EndVertical();
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// Clearing Joining lets the next ConnectToRace call try again.
	/// </summary>
	void OnPhotonJoinRoomFailed() {
		Joining = false;			
	}
	void OnPhotonCreateRoomFailed() {
		Joining = false;		
	}
	
	/// <summary>
	/// Moves back one vehicle and wraps from 0 to the last index (with six vehicles, 0 becomes 5).
	/// It saves the choice to the profile and PlayerPrefs, reapplies the class table and rebuilds
	/// the preview. VehicleNames must be at least as long as Vehicles.
	/// </summary>
	public string decreaseVehicleNumber() {
        cp.selectedVehicle--;
        if (cp.selectedVehicle < 0)
        {
            cp.selectedVehicle = Vehicles.Length - 1;
        }
        cp.storeCharacter();
		PlayerPrefs.SetInt("selectedVehicle", cp.selectedVehicle);
		if(cp.selectedVehicle==0)
			vehicleClass=2;
		if(cp.selectedVehicle==1)
			vehicleClass=3;
		if(cp.selectedVehicle==2)
			vehicleClass=2;
		if(cp.selectedVehicle==3)
			vehicleClass=1;
		if(cp.selectedVehicle==4)
			vehicleClass=1;
		if(cp.selectedVehicle==5)
			vehicleClass=3;
			
		instantiateVehicle();
		
		return VehicleNames[cp.selectedVehicle];
	}	
	/// <summary>
	/// Moves forward one vehicle and wraps past the last index back to 0; it otherwise mirrors
	/// decreaseVehicleNumber.
	/// </summary>
	public string increaseVehicleNumber() {
		
		cp.selectedVehicle++;
        if (cp.selectedVehicle > Vehicles.Length-1)
        {
            cp.selectedVehicle = 0;
        }
        cp.storeCharacter();
		PlayerPrefs.SetInt("selectedVehicle", cp.selectedVehicle);
		if(cp.selectedVehicle==0)
			vehicleClass=2;
		if(cp.selectedVehicle==1)
			vehicleClass=3;
		if(cp.selectedVehicle==2)
			vehicleClass=2;
		if(cp.selectedVehicle==3)
			vehicleClass=1;
		if(cp.selectedVehicle==4)
			vehicleClass=1;
		if(cp.selectedVehicle==5)
			vehicleClass=3;
			
		instantiateVehicle();
		
		return VehicleNames[cp.selectedVehicle];
	}	

	public string SelectedVehicleName {
		get {
			return VehicleNames[cp.selectedVehicle];
		}
	}



	
	/// <summary>
	/// Cycles the texture index within Textures, wrapping at both ends, and rebuilds the preview so
	/// the new texture shows.
	/// </summary>
	public string decreaseTextureNumber() {
        cp.selectedTexture--;
        if (cp.selectedTexture < 0)
        {
            cp.selectedTexture = Textures.Length - 1;
        }
        cp.storeCharacter();
		PlayerPrefs.SetInt("selectedTexture", cp.selectedTexture);
		
		instantiateVehicle();
		
		return TextureNames[cp.selectedTexture];
	}	
	public string increaseTextureNumber() {
		
		cp.selectedTexture++;
        if (cp.selectedTexture > Textures.Length-1)
        {
            cp.selectedTexture = 0;
        }
        cp.storeCharacter();
		PlayerPrefs.SetInt("selectedTexture", cp.selectedTexture);
		
		instantiateVehicle();
		
		return TextureNames[cp.selectedTexture];
	}	

	public string SelectedTextureName {
		get {
			return TextureNames[cp.selectedTexture];
		}
	}

	/// <summary>
	/// The description index is kept equal to the weapon index, so SelectedWeaponDescription
	/// follows the selection.
	/// </summary>
	public string decreaseWeaponNumber()
	{
		cp.selectedWeapon--;
		if(cp.selectedWeapon<0)
		{
			cp.selectedWeapon = Weapons.Length - 1;
		}
		cp.storeCharacter();
		PlayerPrefs.SetInt("selectedWeapon", cp.selectedWeapon);
		cp.selectedWeaponDescrip = cp.selectedWeapon;

		instantiateVehicle();
		
		return this.WeaponNames[cp.selectedWeapon];
	}
	public string increaseWeaponNumber()
	{
		cp.selectedWeapon++;
		if(cp.selectedWeapon > Weapons.Length-1)
		{
			cp.selectedWeapon = 0;
		}
		cp.storeCharacter();
		PlayerPrefs.SetInt("selectedWeapon", cp.selectedWeapon);
		cp.selectedWeaponDescrip = cp.selectedWeapon;

		instantiateVehicle();
		
		return this.WeaponNames[cp.selectedWeapon];
	}

	public string SelectedWeaponName {
		get {
			return WeaponNames[cp.selectedWeapon];
		}
	}

	public string SelectedWeaponDescription {
		get {
			return WeaponDescriptions[cp.selectedWeaponDescrip];
		}
	}

	public string returnWeaponDescription()
	{
		
		return this.WeaponDescriptions[cp.selectedWeaponDescrip];
	}
	
	/// <summary>
	/// Same cycle as for weapons, over Equipment, with the description index kept in step.
	/// </summary>
	public string decreaseEquipmentNumber()
	{
		cp.selectedEquip--;
		if(cp.selectedEquip<0)
		{
			cp.selectedEquip = this.Equipment.Length - 1;
		}
		cp.storeCharacter();
		PlayerPrefs.SetInt("selectedEquip", cp.selectedEquip);
		cp.selectedEquipDescrip = cp.selectedEquip;
								
		instantiateVehicle();
		
		return this.EquipmentNames[cp.selectedEquip];
	}
	public string increaseEquipmentNumber()
	{
		cp.selectedEquip++;
		if(cp.selectedEquip > this.Equipment.Length-1)
		{
			cp.selectedEquip = 0;
		}
		cp.storeCharacter();
		PlayerPrefs.SetInt("selectedEquip", cp.selectedEquip);
		cp.selectedEquipDescrip = cp.selectedEquip;
		
		instantiateVehicle();
		
		return this.EquipmentNames[cp.selectedEquip];
	}

	public string SelectedEquipmentName {
		get {
			return EquipmentNames[cp.selectedEquip];
		}
	}

	public string SelectedEquipmentDescription {
		get {
			return EquipmentDescriptions[cp.selectedEquipDescrip];
		}
	}
	
	public string returnEquipmentDescription()
	{
		return this.EquipmentDescriptions[cp.selectedEquipDescrip];
	}
	
	/// <summary>
	/// Replaces the preview with a fresh copy of the selected prefab. It turns off gravity, the
	/// shield collider, the network and controller scripts and the particle emission, so the copy
	/// stays a static display. The prefab must have "Shield" and "modell" children and these
	/// components.
	/// </summary>
	private void instantiateVehicle() {
		
		DestroyImmediate(VehiclePreview);
            // The same field first holds the loaded prefab, then its instance.
            VehiclePreview = (GameObject)Resources.Load(Vehicles[cp.selectedVehicle]);
            VehiclePreview = (GameObject)Instantiate(VehiclePreview, ModellPos.transform.position, ModellPos.transform.rotation); 
		VehiclePreview.transform.localScale= new Vector3(scaleFactor, scaleFactor, scaleFactor);
	        VehiclePreview.rigidbody.useGravity = false;
				((MeshCollider)VehiclePreview.transform.FindChild("Shield").GetComponent("MeshCollider")).enabled=false;
		((NetworkVehicle)VehiclePreview.GetComponent("NetworkVehicle")).enabled=false;
		((VehicleController)VehiclePreview.GetComponent("VehicleController")).enabled=false;
		((ParticleSystem)VehiclePreview.transform.FindChild("modell").GetComponent("ParticleSystem")).enableEmission = false;
	        // Guns gets the texture and weapon indices before Mount attaches the weapon to the
	        // preview.
	        guns= (Guns)VehiclePreview.GetComponent("Guns");                
		guns.selectedTexture = cp.selectedTexture;
		guns.selectedWeapon = cp.selectedWeapon;
		guns.Mount(VehiclePreview.transform);
	        VehicleTexture= (Texture2D)Resources.Load(Textures[cp.selectedTexture]);
       		((MeshRenderer)VehiclePreview.transform.FindChild("modell").GetComponent("MeshRenderer")).material.SetTexture("_MainTex", VehicleTexture);
		
		
	}	
	
	/// <summary>
	/// Records the attempt time for OnGUI's 3-second retry, clears Joining and sets the player name
	/// on every call.
	/// </summary>
	public void ConnectToPhoton() {
	
		connectionTime = Time.time;
		Joining = false;
		if(!PhotonNetwork.connected) {
			PhotonNetwork.ConnectUsingSettings("v1.1");
		}
		PhotonNetwork.playerName = cp.PlayerName;		
	}
	
	/// <summary>
	/// The room prefix is PlanetName_trackName followed by _S for speed or _D for death.
	/// </summary>
	public void ConnectToRace() {
		string currRoom = string.Empty;
		
		if(Mode==0)
			currRoom = PlanetName+"_"+trackName+"_S";
		if(Mode==1)
			currRoom = PlanetName+"_"+trackName+"_D";
		
		bool foundRoom = false;
        // Joins the first open room with the prefix, or else creates one with a random suffix from
        // 1 to 999998, for example "P_01_S4821".
        if (!Joining)
        {				
            rooms = PhotonNetwork.GetRoomList();
            foreach (RoomInfo info in rooms)
            {
                if (info.name.StartsWith(currRoom) && info.open) 
                {
                    foundRoom = true;
                    PhotonNetwork.JoinRoom(info);
                    Joining = true;
                }
                if (foundRoom)
                {
                    break;
                }
            }
            if (!foundRoom)
            {
                PhotonNetwork.CreateRoom(currRoom + UnityEngine.Random.Range(1, 999999).ToString());
                Joining = true;
            }
        }
	}
	
	/// <summary>
	/// This player's networked objects are removed before disconnecting.
	/// </summary>
	public void DisconnectFromPhoton() {
		PhotonNetwork.DestroyPlayerObjects(PhotonNetwork.player);
		if(PhotonNetwork.connected) PhotonNetwork.Disconnect();
	}
	
	#region RPCs
	
	/// <summary>
	/// Pauses sending on group 1 during the load; OnGUI turns it back on when this player becomes
	/// ready.
	/// </summary>
	[RPC]
	void start(string trackName) {
		PhotonNetwork.SetSendingEnabled(1,false);
		Application.LoadLevel(trackName);
	}
	
	/// <summary>
	/// Spawning happens here at most once, and vc.StartRace needs the controller that spawn sets
	/// up.
	/// </summary>
	[RPC]
	void startRace() {
		if(!spawned)
			spawn();
		vc.StartRace();		
		started = true;
	}
	
	#endregion
	
	/// <summary>
	/// Places this player's vehicle at the slot RaceController gives for its player ID, points the
	/// camera at it, prepares its controller, then creates the in-game GUI. The scene needs objects
	/// named "Track" and "Main Camera".
	/// </summary>
	void spawn() {
		PhotonNetwork.sendRate = 20;
		PhotonNetwork.sendRateOnSerialize = 20;
		
		
		Track = GameObject.Find("Track");
		RC = (RaceController)Track.GetComponent("RaceController");
		Transform Slot = RC.getSlot(PhotonNetwork.player.ID);
		
		CharacterProfile myProfile = (CharacterProfile)GetComponent("CharacterProfile");
		
		myVehicle = PhotonNetwork.Instantiate(Vehicles[myProfile.selectedVehicle], Slot.position, Slot.rotation, 1);
		
		
		MainCamera = GameObject.Find("Main Camera");
		Follow = (CameraController)MainCamera.GetComponent("CameraController");
		Follow.target = myVehicle.transform;
		Follow.lerping = true;
		
		vc = ((VehicleController)myVehicle.GetComponent("VehicleController"));
		vc.enabled=true;
		vc.Vehicle=myVehicle;
		vc.Mode=Mode;
		
		vc.character = (CharacterProfile)GetComponent("CharacterProfile");
		
		// Init runs after Vehicle, Mode and character are assigned.
		vc.Init();
		
		// The prefab field is replaced by its instance.
		GameGUI = (GameObject)Instantiate(GameGUI);
		gui = (IngameGUI)GameGUI.GetComponent("IngameGUI");
		gui.name = "IngameGUI";
		gui.myVC = vc;
		gui.show = true;
		
		spawned = true;
	}
	
	/// <summary>
	/// Sends start to each newly joined player so that late joiners load the same track scene.
	/// </summary>
	void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		if (PhotonNetwork.player.isMasterClient)
		{
			PhotonNetwork.RPC(pv, "start", player, PlanetName+"_"+trackName);
		}
	}
	
}
