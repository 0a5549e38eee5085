/*
 * Holds the player's progression: XP and level, credits, five upgrade levels with their
 * multipliers, unlock flags, current selections and race history counters. Awake sizes the unlock
 * arrays and grants the starter items. loadCharacter then reads everything from PlayerPrefs,
 * recomputes the level through AddXP, rebuilds the unlock arrays from stored bitmasks, falls back
 * to default selections if any is locked, and writes the normalized state back. After a race,
 * CalcCreditsAndXP turns the result into rewards, applies them and saves.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class CharacterProfile : MonoBehaviour {
	
	//player properties
	private FileStream myCharachterFile;
	public string PlayerName;
	public string id;
	
	public int xp;											// experience points
	public int xp2NextLvl;									// XP needed to reach next level
	public int credits;
	public int level;										// ingame level
	public int selectedVehicle;
	public int selectedTexture;
	
	public int selectedWeapon;
	public int selectedWeaponDescrip;
	public int selectedEquip;
	public int selectedEquipDescrip;
	public int selectedQuality;
	//ship modifyer levels
	public int speedLevel;
	public float speedMod;
	public int handlingLevel;
	public float handlingMod;
	public int generatorLevel;
	public float generatorMod;
	public int targetLevel;
	public float targetMod;
	public int energyLevel;
	public float energyMod;
	
	//History
	public int RacesStarted;								// User's started Races
	public int RacesFinished;								// User's finished Races
	public int LapsFinished;								// User's finished laps
	public int Kills;										// User's amount of kills
	public int Deaths;										// User's amount of deaths
	public int Miles;										// User's flown miles
	public int RaceTime;									// Time in Races
	public float AverageSpeed;								// User's average speed
	public float AveragePosition;							// User's average Race rank
	
	
	/// <summary>
	/// XP thresholds, one per level. AddXP reads indexes up to 49, so the list needs fifty
	/// ascending entries for a maxed player.
	/// </summary>
	public List<int> LevelXP = new List<int>();
	public bool[] unlockedVehicles;
	public bool[] unlockedColors;
	public bool[] unlockedWeapons;
	public bool[] unlockedEquipment;
	
	public List<float> BestTimes = new List<float>();
	// Use this for initialization
	void Awake () {
		
		// loadCharacter and checkSelection depend on these lengths, so Awake must run before
		// either of them.
		unlockedVehicles = new bool[6];
		unlockedColors = new bool[9];
		unlockedWeapons = new bool[6];
		unlockedEquipment = new bool[6];
		unlockedVehicles[0] = true;
		unlockedVehicles[2] = true;
		unlockedColors[2] = true;
		unlockedColors[4] = true;
		unlockedColors[5] = true;
		unlockedWeapons[0] = true;
		unlockedWeapons[1] = true;
		unlockedWeapons[2] = true;
		unlockedEquipment[0] = true;
		unlockedEquipment[1] = true;
	}
	
	// Update is called once per frame
	void Update () {
		
	
	}
	public void AddXP (int XP){				//Add XP for events and update level
		xp = xp + XP;
		int temp = 0;
		// Counts the thresholds that xp exceeds. Example: with LevelXP starting 100, 300 and xp
		// 150, temp stops at 1, so the level is 1. The temp < 50 guard keeps the level at most 50.
		while(temp < 50 && xp > LevelXP[temp]){temp++;}
		level = temp;
		
		// At level 49 or 50 there is no next threshold to read, so xp2NextLvl keeps its old value.
		// Example: xp 150 and LevelXP[1] 300 give 150.
		if(level < 49){
			xp2NextLvl = LevelXP[level] - xp;
		}
		
		
	}
	public int getUnsetPoints(){
		// Each level grants one upgrade point. The result is negative if more points are spent
		// than the level allows.
		int pointsLeft = level - (speedLevel + handlingLevel + generatorLevel + targetLevel + energyLevel);
		return pointsLeft;
	}
	public void AddCredits (int Credits){			//Add your credits
		credits = credits + Credits;
	}
	public void SubtractCredits (int Credits){		//Remove Credits
		credits = credits - Credits;
	}
	
	/// <summary>
	/// The getter packs the flags into a bitmask with bit i set for index i. The Awake defaults,
	/// indexes 0 and 2, give 1 + 4 = 5, which matches the default that loadCharacter reads for
	/// "uV".
	/// </summary>
	public int UnlockedVehicles {
		get {
			int temp = 0;
			for(int i=0; i < unlockedVehicles.Length;i++){
				if(unlockedVehicles[i]==true){
					temp = temp + (int)Mathf.Pow(2,i);
				}
			}
			return temp;
		}
		// The setter takes an index, not a mask. It only ever unlocks, and an out-of-range index
		// throws.
		set{
			unlockedVehicles[value] = true;
		}
	}
	/// <summary>
	/// Same packing as UnlockedVehicles. The starter colors 2, 4 and 5 give 4 + 16 + 32 = 52.
	/// </summary>
	public int UnlockedColors {
		get {
			int temp = 0;
			for(int i=0; i < unlockedColors.Length;i++){
				if(unlockedColors[i]==true){
					temp = temp + (int)Mathf.Pow(2,i);
				}
			}
			return temp;
		}
		set{
			unlockedColors[value] = true;
		}
	}
	/// <summary>
	/// Starter weapons 0, 1 and 2 pack to 7, and starter equipment 0 and 1 packs to 3.
	/// </summary>
	public int UnlockedWeapons {
		get {
			int temp = 0;
			for(int i=0; i < unlockedWeapons.Length;i++){
				if(unlockedWeapons[i]==true){
					temp = temp + (int)Mathf.Pow(2,i);
				}
			}
			return temp;
		}
		set{
			unlockedWeapons[value] = true;
		}
	}
	public int UnlockedEquipment {
		get {
			int temp = 0;
			for(int i=0; i < unlockedEquipment.Length;i++){
				if(unlockedEquipment[i]==true){
					temp = temp + (int)Mathf.Pow(2,i);
				}
			}
			return temp;
		}
		set{
			unlockedEquipment[value] = true;
		}
	}
	
	/// <summary>
	/// Each upgrade level adds one step of the per-level modifier to a base of 1. Example:
	/// speedLevel 3 with speedMod 0.1 gives 1.3.
	/// </summary>
	public float SpeedMod{
		get{return 1+speedLevel*speedMod;}
		
	}
	public float HandlingMod{
		get{return 1+handlingLevel*handlingMod;}
		
	}
	public float GeneratorMod{
		get{return 1+generatorLevel*generatorMod;}
		
	}
	public float TargetMod{
		get{return 1+targetLevel*targetMod;}
		
	}
	public float EnergyMod{
		get{return 1+energyLevel*energyMod;}
		
	}

	/// <summary>
	/// Unlocks are saved as bitmasks through the properties above, and loadCharacter decodes them
	/// back into the arrays.
	/// </summary>
	public void storeCharacter(){
		PlayerPrefs.SetInt("speedLevel", speedLevel);
		PlayerPrefs.SetInt("energyLevel", energyLevel);
		PlayerPrefs.SetInt("generatorLevel", generatorLevel);
		PlayerPrefs.SetInt("handlingLevel", handlingLevel);
		PlayerPrefs.SetInt("targetLevel", targetLevel);
		
		
		PlayerPrefs.SetInt("xp", xp);
		PlayerPrefs.SetInt("level", level);
		PlayerPrefs.SetInt("credits", credits);
	
		PlayerPrefs.SetInt("uV", UnlockedVehicles);
		PlayerPrefs.SetInt("uC", UnlockedColors);
		PlayerPrefs.SetInt("uW", UnlockedWeapons);
		PlayerPrefs.SetInt("uE", UnlockedEquipment);
		
		PlayerPrefs.SetInt("Q", selectedQuality);
		
	}
	
	public void loadCharacter(){
		
		// Needs a scene object named "KongregateAPI" that carries that component.
		if(GameObject.Find("KongregateAPI").GetComponent<KongregateAPI>().isKongregate){ // if connected to the kongregate chat, load users PlayerName from there
			PlayerName = GameObject.Find("KongregateAPI").GetComponent<KongregateAPI>().username;
				PlayerPrefs.SetString("playerName", PlayerName);
		} else { // if not connected, load "Guest" as PlayerName
			PlayerPrefs.SetString("playerName", "Guest");
			// The guest name is written before it is read, so this always yields "Guest".
			PlayerName = PlayerPrefs.GetString("playerName","Guest");
		}
		
		
		selectedVehicle = PlayerPrefs.GetInt("selectedVehicle",0);
		selectedTexture = PlayerPrefs.GetInt("selectedTexture",2);
		selectedWeapon = PlayerPrefs.GetInt("selectedWeapon",0);
		selectedWeaponDescrip = PlayerPrefs.GetInt("selectedWeapon",0);
		selectedEquip = PlayerPrefs.GetInt("selectedEquip",0);
		selectedEquipDescrip = PlayerPrefs.GetInt("selectedEquip",0);
		xp = PlayerPrefs.GetInt("xp",0);
		level = PlayerPrefs.GetInt("level",0);
		credits = PlayerPrefs.GetInt("credits",0);
		energyLevel = PlayerPrefs.GetInt("energyLevel",0);
		generatorLevel = PlayerPrefs.GetInt("generatorLevel",0);
		handlingLevel = PlayerPrefs.GetInt("handlingLevel",0);
		speedLevel = PlayerPrefs.GetInt("speedLevel",0);
		targetLevel = PlayerPrefs.GetInt("targetLevel",0);
		
		
		selectedQuality = PlayerPrefs.GetInt("Q",1);
		QualitySettings.SetQualityLevel (selectedQuality);
		
		// Adding zero recomputes level and xp2NextLvl from the loaded xp, overriding the stored
		// level.
		AddXP(0);
		
		// Decodes from the highest index down. For 5, index 2 sees 5/4 = 1 and leaves a remainder
		// of 1, index 1 sees 0, and index 0 sees 1. The result is vehicles 0 and 2.
		int temp = PlayerPrefs.GetInt("uV",5);
		
		for(int i = unlockedVehicles.Length-1;i>=0;i--){
			if(temp/(int)Mathf.Pow(2,i) != 0){
				unlockedVehicles[i] = true;
			} else {
				unlockedVehicles[i] = false;
			}
			temp %= (int)Mathf.Pow(2,i);
		}
		
		
		temp = PlayerPrefs.GetInt("uC",52);
		for(int i = unlockedColors.Length-1;i>=0;i--){
			if(temp/(int)Mathf.Pow(2,i) != 0){
				unlockedColors[i] = true;
			} else {
				unlockedColors[i] = false;
			}
			temp %= (int)Mathf.Pow(2,i);
		}
		temp = PlayerPrefs.GetInt("uW",7);
		for(int i = unlockedWeapons.Length-1;i>=0;i--){
			if(temp/(int)Mathf.Pow(2,i) != 0){
				unlockedWeapons[i] = true;
			} else {
				unlockedWeapons[i] = false;
			}
			temp %= (int)Mathf.Pow(2,i);
		}
		temp = PlayerPrefs.GetInt("uE",3);
		for(int i = unlockedEquipment.Length-1;i>=0;i--){
			if(temp/(int)Mathf.Pow(2,i) != 0){
				unlockedEquipment[i] = true;
			} else {
				unlockedEquipment[i] = false;
			}
			temp %= (int)Mathf.Pow(2,i);
		}
		
		// If any loaded selection points at a locked item, all four fall back to starter items
		// that Awake unlocks.
		if(checkSelection() == false){
			selectedVehicle = 0;
			selectedTexture = 2;
			selectedWeapon = 0;
			selectedEquip = 0;
		}
		
		// Writes back the recomputed level and the decoded unlocks.
		storeCharacter();
	
	}
	
	public Vector2 CalcCreditsAndXP(int numberOfPlayers,int Position, int Kills, int Mode){
		int XP = 0;
		int Credits = 0;
		// Caps the kill bonus at 10 kills, which is 2000 XP.
		if(Kills > 10){Kills = 10;}
		if(Mode == 1){
			// The base XP scales with players / 4. Example: 8 players, second place and 3 kills
			// give 720 × 2 + 600 = 2040 XP and 204 credits. Positions outside 1 to 4 get no base
			// XP.
			if(Position == 1){XP = (int)(820*(0.25*numberOfPlayers));}
			if(Position == 2){XP = (int)(720*(0.25*numberOfPlayers));}
			if(Position == 3){XP = (int)(620*(0.25*numberOfPlayers));}
			if(Position == 4){XP = (int)(520*(0.25*numberOfPlayers));}
			XP = XP + (Kills*200);
		}
		// This mode pays a larger base and no kill bonus. Example: 4 players in first place give
		// 2050 XP.
		if(Mode == 0){
			if(Position == 1){XP = (int)(2050*(0.25*numberOfPlayers));}
			if(Position == 2){XP = (int)(1800*(0.25*numberOfPlayers));}
			if(Position == 3){XP = (int)(1550*(0.25*numberOfPlayers));}
			if(Position == 4){XP = (int)(1300*(0.25*numberOfPlayers));}
		}
		
		
		Credits = XP/10;
		AddXP(XP);
		AddCredits(Credits);
		storeCharacter();
		// Applies and saves the rewards, then returns them as (XP, credits) for display.
		return new Vector2(XP,Credits);
	}
	
	/// <summary>
	/// Each selection must index inside its array, or the lookup throws.
	/// </summary>
	bool checkSelection(){
		bool valid = true;
		if(unlockedVehicles[selectedVehicle]==false){valid=false;}
		if(unlockedColors[selectedTexture] == false){valid=false;}
		if(unlockedWeapons[selectedWeapon] == false){valid=false;}
		if(unlockedEquipment[selectedEquip] == false){valid=false;}
		return valid;
	}
	
}
