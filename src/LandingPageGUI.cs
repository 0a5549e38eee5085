/*
 * Shows the title screen over a full background image, scaled from 1280x768 to the screen, with a
 * Play button that loads the scene named "Main".
 */
using UnityEngine;

public class LandingPageGUI : MonoBehaviour {
		
	public GUISkin _interfaceSkin;
	public Texture2D back;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnGUI() {
		// Fix the skin to the current skin :-)
		GUI.skin = _interfaceSkin;
	
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width / 1280.0f, Screen.height / 768.0f, 1f));
		GUI.DrawTexture(new Rect(0,0,1280,768),back);

		GUILayout.BeginArea(new Rect(100, 100, 800, 200));
		GUILayout.BeginVertical();
		GUILayout.Label("Vortex I.S.",GUI.skin.customStyles[47]);
		GUILayout.Box("- a sci-fi hover racing game");
		GUILayout.Box("Beta Version 1.91");
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		
		GUILayout.BeginArea(new Rect(100, 650, 1080, 268));
		if (GUILayout.Button("Play",GUI.skin.customStyles[47]))
		{
			// Scene "Main" must be in the build settings for this load to succeed.
			Application.LoadLevel("Main");
		}
		GUILayout.EndArea();
	}
}
