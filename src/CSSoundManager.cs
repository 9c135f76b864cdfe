/*
 * Plays sound effects by name. playSound takes a Sounds value, soundToFileName turns it into a
 * clip name, and the name goes to the static SoundManager.PlaySFX. Awake stores this component in
 * a static field that callers read through Instance. Start then sets the AudioSource volume from
 * sfxVolumen and reads the mute flag into the static sfxOn, which playSound checks before anything
 * plays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CSSoundManager : MonoBehaviour {	
	
	public enum Sounds{
		NONE,
		CATAPULT_FIRE,
		ARCHER_FIRE,
		DRAGONS_FIRE_FIRE,
		LIGHTNING_STORM_FIRE,
		BALLISTA_FIRE,
		SMALL_HIT,
		MEDIUM_HIT,
		LARGE_HIT,
		CORE_DESTRUCTION,
		SLOW_TIME,
		HEAL,
		SHIELD,
		NULL_MAGIC
	}
	
	
	protected static CSSoundManager instance;
	/// <summary>
	/// Static, so the flag is shared by every instance. Start sets it false whenever the SoundMute
	/// key exists, whatever value is stored under it.
	/// </summary>
	public static bool sfxOn = true;
	[SerializeField]private float sfxVolumen=1f;
	
	[SerializeField]private List<AudioClip> sfxList;

	string soundToFileName(Sounds sound){
		
		switch (sound) {
			
		case Sounds.CATAPULT_FIRE:
			return "catapult_fire_var_3";
			
		case Sounds.ARCHER_FIRE:
			return "archer_1_arrow_launch_var_3";
			
		case Sounds.DRAGONS_FIRE_FIRE:
			return "dragon_fire_var_2";

		case Sounds.LIGHTNING_STORM_FIRE:
			return "lightning_var_1";
			
		case Sounds.BALLISTA_FIRE:
			return "ballista_fire_var_2";
			
		case Sounds.SMALL_HIT:
			return "small_projectile_impact_var_2";
			
		case Sounds.MEDIUM_HIT:
			return "medium_projectile_impact_var1";
			
		case Sounds.LARGE_HIT:
			return "large_projectile_var_2";
			
		case Sounds.CORE_DESTRUCTION:
			return "core_destruction_var_4";
			
		case Sounds.SLOW_TIME:
			return "slow_time_activated";
			
		case Sounds.HEAL:
			return "core_heal_activated";
		
		case Sounds.SHIELD:
			return "mystic_shield_activated";
			
		case Sounds.NULL_MAGIC:
			return "null_activated";
			
		// NONE and any unlisted value give an empty name.
		default:
			return string.Empty;
		}
	}
	
	
	public static CSSoundManager Instance {
		get{return instance;}
	}
	
	void Awake(){
		instance = this;
	}

	// Use this for initialization
	void Start() {
		audio.volume = Instance.sfxVolumen;

		if(PlayerPrefs.HasKey("SoundMute"))
			sfxOn=false;
		else
			sfxOn=true;
	}
	
	public void StopAudio()
	{
		audio.Stop ();
	}
	
	public void volumenUpdate(float volumen){
		// Writes only when the value changes, which keeps sfxVolumen equal to the last volume
		// applied.
		if(audio.volume != volumen){
			audio.volume=volumen;
			sfxVolumen=volumen;
		}
	}
	public void playSound(Sounds sound, float delay = 0f, bool allowOverlap = true)
	{
		if(sound == Sounds.NONE)
		{
			return;
		}
		
		if(sfxOn)
		{
			// Positive delays pass through unchanged, while zero or negative ones are sent as 0;
			// for example, -1 becomes 0.
			if(delay > 0f)
			{
				SoundManager.PlaySFX(soundToFileName(sound),false, delay);
				return;
				
			}
			else
			{
				SoundManager.PlaySFX(soundToFileName(sound),false, 0.0f);
				return;
			}
		}
	}
	
	IEnumerator DelayPlay(Sounds sound, float delay)
	{
		if(sfxOn)
		{
			yield return new WaitForSeconds(delay);
			audio.PlayOneShot(sfxList.Find(x => x.name == soundToFileName(sound)));
		}

		yield return null;
	}
}
