using UnityEngine;

public class BGSoundBehavior : MonoBehaviour {

	AudioSource[] audios; 
		
	void Start () {
	
		Object[] players = FindObjectsOfType(typeof(BGSoundBehavior));
	
		// If another music player already exists, this copy removes itself, so only one
		// music player survives level loads.
		if(players.Length > 1)
			{
				DestroyImmediate(gameObject);
			}
			
		else
			{
				audios = gameObject.GetComponents<AudioSource>();
				DontDestroyOnLoad(this);
			}
	}

	void Update() {
		//we are in the loading level or menu
		
		if(Application.loadedLevelName.StartsWith("0"))
		{
			foreach(AudioSource source in audios)
				{
					// Lerp at deltaTime*0.3 fades the volume exponentially; below 0.01 the source
					// is stopped.
					source.volume = Mathf.Lerp (source.volume, 0.0f, Time.deltaTime * 0.3f);
					if(source.volume < 0.01)
					{
						source.Stop();
					}
				}
		}
		else
		{
			foreach(AudioSource source in audios)
				{
					if(!source.isPlaying)
					{
						source.Play();
					}
				
					if(source.clip.name == "MainMenuBGSound")
					{
						source.volume = Mathf.Lerp (source.volume, 0.2f, Time.deltaTime * 0.5f);
					}
				
					else
					{
						source.volume = Mathf.Lerp (source.volume, 0.75f, Time.deltaTime * 0.5f);
					}
				}
		}	
	}
}
