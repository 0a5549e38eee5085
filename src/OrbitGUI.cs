/*
 * Track and league selection screen for one planet. Start finds HRNetwork on the Code object,
 * passes the planet code and track count, and connects to Photon. OnGUI rebuilds the track list
 * each frame, mirrors room counts from HRNetwork, and shows hints that depend on whether a league
 * and track are chosen. "Grab the race!" hands the track and mode to HRNetwork and connects, and
 * Close disconnects and returns to Main.
 */
using UnityEngine;

public class OrbitGUI : MonoBehaviour {

	private GameObject code;
	private HRNetwork hrnet;
	/// <summary>
	/// -1 means nothing chosen; selectedMode becomes 0 for Speed and 1 for Demolition.
	/// </summary>
	private int selectedTrack = -1;
	private int selectedMode = -1;
	/// <summary>
	/// Once a race is requested, Close stops working.
	/// </summary>
	private bool grabbed = false;
	public GUISkin _interfaceSkin;
	/// <summary>
	/// Starts at 0 while selectedTrack starts at -1, so the first Update prints "clicked: -1".
	/// </summary>
	private int checkInt = 0;
	
	private bool selectedSpeed = false;
	private bool selectedDemolition = false;
	/// <summary>
	/// Must hold at least trackNames.Length entries, since OnGUI indexes it per track.
	/// </summary>
	public string[] roomsPerTrack;

	public string planetCode;
	public string planetName;
	public string planetDescription;

	
	/// <summary>
	/// trackNames, trackDescription and trackPictures are parallel arrays indexed by track, so they
	/// need matching lengths.
	/// </summary>
	public string[] trackNames;
	public string[] trackDescription;
	public Texture2D[] trackPictures;
	
	private GUIContent[] tracks;

	void Start () 
	{
		code = GameObject.Find("Code");
		hrnet = (HRNetwork) code.GetComponent("HRNetwork");
		hrnet.PlanetName = planetCode;
		hrnet.NumberOfTracks = trackNames.Length;
		hrnet.ConnectToPhoton();
	}
	
	void Update () 
	{
		if (selectedTrack != checkInt) {
			print ("clicked: " + selectedTrack);
			checkInt = selectedTrack;
		}
	}
	
	void OnGUI()
	{
		
		GUI.skin = _interfaceSkin;	
		// Layout uses a 1280x768 reference; at 1920x1080 it scales by 1.5 horizontally and 1.40625
		// vertically.
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width/1280.0f, Screen.height/768.0f,1.0f));


		tracks = new GUIContent[trackNames.Length];
		for (int i = 0; i < trackNames.Length; i++) {
			tracks[i] = new GUIContent(trackNames[i], trackPictures[i]);
			// Room counts are copied only when HRNetwork's array exists and matches the track
			// count; otherwise the previous strings stay.
			if (hrnet.roomsPerTrack != null) {
				if (hrnet.roomsPerTrack.Length == trackNames.Length) {
					roomsPerTrack[i] = ""+hrnet.roomsPerTrack[i] ;
				}
			}
		}
		

	
		GUILayout.BeginArea(new Rect(50, 50, 565, 668));
			GUILayout.BeginVertical();
			// The skin needs at least 58 custom styles, since index 57 is the highest used.
			GUILayout.Label(planetName, GUI.skin.customStyles[55]);
			GUILayout.TextArea(planetDescription, GUI.skin.customStyles[56]);
			
			// The three hint blocks are mutually exclusive, and the track description is added
			// whenever a track is chosen.
			if ((selectedMode == -1) && (selectedTrack == -1)) {
								GUILayout.BeginVertical();
					GUILayout.Space(10);
					GUILayout.Label ("Choose a league and a track.", GUI.skin.customStyles[57]);
					GUILayout.TextArea ("Select Speed or demolition league. \n\nSelect one of the given tracks.", GUI.skin.customStyles[56]);
					GUILayout.EndVertical();
			}
			if (selectedMode > -1 && selectedTrack == -1) {
				GUILayout.BeginVertical();
				GUILayout.Space(10);
				GUILayout.Label ("Choose a track.", GUI.skin.customStyles[57]);
				GUILayout.TextArea ("Select one of the given tracks.", GUI.skin.customStyles[56]);
				GUILayout.EndVertical();
			}
			if (selectedMode == -1 && selectedTrack > -1) {
				GUILayout.BeginVertical();
				GUILayout.Space(10);
				GUILayout.Label ("Select a league.", GUI.skin.customStyles[57]);
				GUILayout.TextArea ("Select Speed or demolition league.", GUI.skin.customStyles[56]);
				GUILayout.EndVertical();
			}
			if (selectedTrack > -1) {
				GUILayout.BeginVertical();
				GUILayout.Space(10);
				GUILayout.Label ("Track Description", GUI.skin.customStyles[57]);
				GUILayout.TextArea (trackDescription[selectedTrack], GUI.skin.customStyles[56]);
				GUILayout.EndVertical();
			}
		GUILayout.EndVertical();
		GUILayout.EndArea();
		
		GUILayout.BeginArea(new Rect(615, 50, 565, 668));
			GUILayout.BeginVertical();
			GUILayout.Label("Select a League", GUI.skin.customStyles[57]);
			
			GUILayout.FlexibleSpace();
			  GUILayout.BeginHorizontal();
			    GUILayout.FlexibleSpace();
				// The toggles act like radio buttons. Unchecking one leaves selectedMode
				// unchanged, so once a league is picked the mode never returns to -1.
				selectedSpeed = GUILayout.Toggle(selectedSpeed, "Speed", GUI.skin.customStyles[52]);
				if (selectedSpeed) {
					selectedMode = 0;
					hrnet.Mode = 0;
					selectedDemolition = false;
				}
				GUILayout.FlexibleSpace();
				selectedDemolition = GUILayout.Toggle(selectedDemolition, "Demolition", GUI.skin.customStyles[53]);
				if (selectedDemolition) {
					selectedMode = 1;
					hrnet.Mode = 1;
					selectedSpeed = false;
				}
				GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space(25);
			
			GUILayout.Label("Select a track", GUI.skin.customStyles[57]);
			GUILayout.Space(10);
			
			GUILayout.BeginHorizontal();
			GUILayout.BeginVertical();
			for (int i = 0; i < tracks.Length; i++) {
				// One room-count label per track, drawn in a column beside the grid.
				GUILayout.Label("(" + roomsPerTrack[i] + ")", GUI.skin.customStyles[54]);
			}
			GUILayout.EndVertical();
			GUILayout.Space(12);
			// Single-column grid returning the clicked index, or the previous one if nothing was
			// clicked.
			selectedTrack = GUILayout.SelectionGrid(selectedTrack, tracks, 1, GUI.skin.customStyles[54], GUILayout.Width(565), GUILayout.Height(500));
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space(25);
			GUILayout.BeginHorizontal();

			GUILayout.FlexibleSpace();
			// The button is evaluated first, so it always draws, but the request goes out only
			// when both choices are made. Index 2 becomes the track name "03".
			if (GUILayout.Button("Grab the race!", GUI.skin.customStyles[24]) && selectedTrack > -1 && selectedMode > -1) {
				grabbed = true;
				
				hrnet.trackName = (selectedTrack + 1).ToString("D2");
				hrnet.ConnectToRace();
				hrnet.startRequestTime = Time.time;
			}
			GUILayout.FlexibleSpace();
			// The Code object is destroyed immediately, before Main loads.
			if (GUILayout.Button("Close", GUI.skin.customStyles[9]) && !grabbed){

				hrnet.DisconnectFromPhoton();
				DestroyImmediate(code);
				Application.LoadLevel ("Main");
			}
			GUILayout.Space (80);
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
}
