/*
 * Connects the game to the Kongregate page API in a web build and submits race stats to it. Start
 * asks the page script to initialise and call OnKongregateAPILoaded back with user details, after
 * which submitStats sends stats.
 */
using UnityEngine;

public class KongregateAPI : MonoBehaviour {
	public bool isKongregate = false;
	public int userId = 0;
	public string username = "";
	public string gameAuthToken = "";
	// Use this for initialization
	void Start () {
		// Kept across scene loads so the login data stays available.
		DontDestroyOnLoad(this);
		// The JavaScript calls back into a GameObject named 'KongregateAPI', so the object must
		// carry that exact name.
		Application.ExternalEval(
			"if(typeof(kongregateUnitySupport) != 'undefined'){" +
			" kongregateUnitySupport.initAPI('KongregateAPI', 'OnKongregateAPILoaded');" +
			"}");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnKongregateAPILoaded(string userInfoString) {
		isKongregate = true;
		// Expects "id|name|token"; int.Parse throws if the first field is not a number.
		string[] userInfoParams = userInfoString.Split("|"[0]);
		userId = int.Parse(userInfoParams[0]);
		username = userInfoParams[1];
		gameAuthToken = userInfoParams[2];
	}
	
	public void submitStats(int xp, int credits, int kills, string trackName, int bestLap, int miles, int raceTime)
	{
		// Does nothing until the page callback has set isKongregate.
		if(isKongregate)
		{
			Application.ExternalCall("kongregate.stats.submit", "Experience", xp);
			Application.ExternalCall("kongregate.stats.submit", "Credits", credits);
			Application.ExternalCall("kongregate.stats.submit", "Kills", kills);
			// Each call counts exactly one finished race.
			Application.ExternalCall("kongregate.stats.submit", "FinishedRaces", 1);	
			Application.ExternalCall("kongregate.stats.submit", trackName + "_BestLapTime", bestLap);
			Application.ExternalCall("kongregate.stats.submit", trackName + "_BestRaceTime", raceTime);
			Application.ExternalCall("kongregate.stats.submit", "DrivenMeters", miles);		
		}
	}
}
