using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays music clips from mxList by their file name; a MusicManager key in PlayerPrefs toggles
/// mute.
/// </summary>
public class MusicManager : MonoBehaviour {	
	
	public enum Themes{
		MAIN_THEME,
		DEFEAT,
		VICTORY,
	}
	
	
	protected static MusicManager instance;
	bool playingMusic=false;
	public bool mxON = true;
	public float mxVolumen=1f;
	
	public List<AudioClip> mxList;

	// Names of the songs that came from the asset bundles, by the scene kind they are for.
	public List<string> CDNBuildSongs = new List<string>();
	public List<string> CDNCraftSongs = new List<string>();
	public List<string> CDNBattleSongs = new List<string>();
	public List<string> CDNDefeatSongs = new List<string>();
	public List<string> CDNVictorySongs = new List<string>();
	
	string musicToFileName(Themes music){
		
		switch (music) {
			
		case Themes.MAIN_THEME:
			return "fortress_fallout_main_loop";
			
		case Themes.DEFEAT:
			return "fortress_fallout_defeated_cue";
			
		case Themes.VICTORY:
			return "fortress_fallout_victory_cue";
			
		default:
			return string.Empty;
		}
	}
	
	
	public static MusicManager Instance {
		get{
			if( instance == null)
			{
				instance = new MusicManager();
			}
			return instance;
		}
	}
	
	void Awake(){
		instance = this;
	}

	// Use this for initialization
	void Start() {
		if(PlayerPrefs.HasKey("MusicMute"))
		{
			audio.volume = 0;
		}
		else{
			audio.volume = Instance.mxVolumen;	
		}
	}
	
	void Update(){
		playingMusic = audio.isPlaying;
	}
	
	public void StopAudio()
	{
		StopAllCoroutines();
		audio.Stop ();
		playingMusic = false;
	}

	/// <summary>
	/// Toggles mute and saves it; unmuting sets the volume to 1, not mxVolumen.
	/// </summary>
	public void MuteMusic()
	{
		if(!PlayerPrefs.HasKey("MusicMute"))
		{
			audio.volume = 0;
			PlayerPrefs.SetString("MusicMute", "true");
			PlayerPrefs.Save();
		}
		else{
			audio.volume = 1;
			PlayerPrefs.DeleteKey("MusicMute");
			PlayerPrefs.Save();
		}
	}

	public void volumenUpdate(float volumen){
		if(audio.volume != volumen){
			audio.volume=volumen;
			mxVolumen=volumen;
		}
	}
	
	public void playMusic(Themes music, bool loop=false, float delay = 0f)
	{
		if(mxON)
		{
			StopAudio();
			StartCoroutine(playAndLoop(music, loop, delay));
		}
	}
	IEnumerator playAndLoop(Themes music,bool loop=false, float delay = 0f)
	{
		//This will make sure we have an audioclip with the same name as the file in question already.
		if(mxList.Exists(x => x.name == musicToFileName(music)))
		{
			// Runs until StopAudio or the next playMusic call; after the clip plus delay ends, Update clears playingMusic
			// and this loop restarts the same clip, so non-looping themes also repeat.
			while(true)
			{
				if(!playingMusic)
				{
					//Sets the clip to the existing audiofile.
					audio.clip = mxList.Find(x => x.name == musicToFileName(music));
					audio.loop = loop;
					audio.Play();
					playingMusic = true;
					
					// Holds for the clip length plus delay before checking again.
					yield return new WaitForSeconds(audio.clip.length+delay);
				}
				yield return null;
			}
		}
		else
		{
			Debug.Log("MUSICMANAGER: Sound requested not found. ("+musicToFileName(music)+")");
			yield return null;
		}
	}
}
