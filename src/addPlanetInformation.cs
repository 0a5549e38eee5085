using UnityEngine;
using System.Collections.Generic;

public class addPlanetInformation : MonoBehaviour
{
	public TextAsset asset;
	public GUISkin interfaceSkin;
	
	string selectedTrack;
	Dictionary<string,string> planetInfos = new Dictionary<string, string>();

	void Start() 
	{
		// A trailing newline yields an empty last line, which has no comma and is skipped.
		string[] lines = asset.text.Split('\n');
		
		foreach (string str in lines)
		{
			string[] vals = str.Split(new char[] {','}, 2);
			
			// A line without a comma is skipped; the value keeps its own commas; a repeated key
			// makes Add throw.
			if(vals.Length > 1) planetInfos.Add(vals[0], vals[1]);
		}
	}
	
	void OnGUI()
	{
		GUI.skin = interfaceSkin;
		
		// Layout is written for 1280x768 and scaled; at 1920x1080 the scale is 1.5 by about 1.41.
		GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, new Vector3 (Screen.width / 1280.0f, Screen.height / 768.0f, 1));
		
		//The planet name banner
		GUI.Box(new Rect(780, 200, 300, 25), planetInfos["Name"], GUI.skin.customStyles[0]);
		
		//The description box
		GUI.Box(new Rect(800, 280, 335, 300), planetInfos["Description"], GUI.skin.customStyles[1]);
		
		//Select track header
		GUI.Box(new Rect(780, 400, 300, 25), "Select Track", GUI.skin.customStyles[0]);
		
		//Track Select buttons
		if (GUI.Button(new Rect(800, 480, 250, 22), planetInfos["RaceTrack1"], GUI.skin.customStyles[2]))
		{
			selectedTrack = "01_test_track";
			
			loadLevel(selectedTrack);
		}
		
		if (GUI.Button(new Rect(800, 520, 250, 22), planetInfos["RaceTrack2"], GUI.skin.customStyles[2]))
		{
			selectedTrack = "01_test_track";
			
			loadLevel(selectedTrack);
		}
		
		if (GUI.Button(new Rect(800, 560, 250, 22), planetInfos["RaceTrack3"], GUI.skin.customStyles[2]))
		{
			selectedTrack = "01_test_track";
			
			loadLevel(selectedTrack);
		}
		
		//Return to ship button
		if (GUI.Button(new Rect(780, 700, 300, 25), "Return to Ship"))
		{
			Application.LoadLevel("main_menu");
		}
		
		
	}
	
	void loadLevel(string level)
	{
		Application.LoadLevel(level);	
	}
	
	void Update() 
	{
		
	}
}
