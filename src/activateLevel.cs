using UnityEngine;

public class activateLevel : MonoBehaviour 
{
	/// <summary>
	/// Must be assigned in the Inspector; the hover handlers throw if it is left empty.
	/// </summary>
	public ParticleRenderer particleRenderer;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	void OnMouseDown () 
	{
		Application.LoadLevel("level_splash_test");
	}
	
	void OnMouseOver ()
	{
		particleRenderer.enabled = true;	
	}
	
	void OnMouseExit ()
	{
		particleRenderer.enabled = false;
	}
}
