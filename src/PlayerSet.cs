/*
 * Holds the chosen vehicle, texture, weapon and equipment numbers behind plain properties. Start
 * sets all four to 1, so values assigned before Start runs are overwritten.
 */
using UnityEngine;

public class PlayerSet : MonoBehaviour {
	
	private int selectedVehicle;
	private int selectedTexture;
	private int selectedWeapon;
	private int selectedEquip;

	void Start () {
		this.selectedVehicle = 1;
		this.selectedTexture = 1;
		this.selectedWeapon = 1;
		this.selectedEquip = 1;
	}
	
	void Update () {
	}
	
	public int SelectedVehicle {
		get {
			return selectedVehicle;
		}
		set {
			selectedVehicle = value;
		}
	}

	public int SelectedTexture {
		get {
			return selectedTexture;
		}
		set {
			selectedTexture = value;
		}
	}

	public int SelectedWeapon {
		get {
			return selectedWeapon;
		}
		set {
			selectedWeapon = value;
		}
	}

	public int SelectedEquip {
		get {
			return selectedEquip;
		}
		set {
			selectedEquip = value;
		}
	}
}
