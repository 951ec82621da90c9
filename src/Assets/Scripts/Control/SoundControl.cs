/*
 * Plays background music and sound effects through Manager.Audio, picking effect clips by index
 * from two inspector-assigned arrays, and registers itself as Manager.Audio.SoundControl in Start.
 * Enum values serve as array indices, so each enum's order must match the clip order in its array;
 * out-of-range indices and playback exceptions are swallowed.
 */
using System;
using UnityEngine;

public class SoundControl : MonoBehaviour {

	public enum CommonSFX {
		Unlock,
		Message,
		Warning,
		PopupClose,
		Button01,
		Button02
	}
	
	public enum LobbySFX {
		Ready
	}
	
	public enum UpgradeSFX {
		PurchaseSuccess,
		UnlockItem
	}
	
	public enum InGameSFX {
		Victory,
		Fail,
		Summon,
		PickCoin,
		PickMP,
		PickGem,
		PickItem,
		Heal,
		MPLevelUp
	}
	
	public enum HeroSelectSFX {
		HERO01StartVO,
		HERO02StartVO,
		HERO03StartVO
	}
	
	public const string RESOURCE_HERO_VO_DIR = "Sound/VO/StartStage";
	public const string KEY_START_VO_SOUND = "StartVO";
	public const string RESOURCE_HERO_VICTORY_DIR = "Sound/VO/Victory";
	public const string KEY_WIN_SOUND = "Win";
	public const string KEY_LOSE_SOUND = "Lose";
	public const string RESOURCE_SUMMON_SFX_DIR = "Sound/VO/SummonSfx";


	/// <summary>
	/// Indexed by CommonSFX; PlayCommonSFX skips any value at or beyond the array's length.
	/// </summary>
	[SerializeField] private AudioClip[] CommonSFXList;
	[SerializeField] private AudioClip[] SFXList;
	[SerializeField] private AudioClip bgmSound;

	[SerializeField] private bool checkAudioListener;
	[SerializeField] private bool automaticalPlayBGM;

	public AudioClip BgmSound {
		get {
			return bgmSound;
		}
		set {
			bgmSound = value;
		}
	}

	/// <summary>
	/// Volume settings are reloaded before anything plays.
	/// </summary>
	public void Start () {
		Manager.Audio.ReloadSoundVolume();
		
		if (this.checkAudioListener)
		{
			Debug.Log("--- Check audio listener in " + Manager.SceneManager.CurrentScene);
			AudioListener[] listeners 	= FindObjectsOfType(typeof(AudioListener)) as AudioListener[];
			
			foreach(AudioListener listener in listeners)
			{
				Debug.Log( listener.name );
			}
		}
		
		// OnEnable runs before Start on first activation, so with automatic BGM on,
		// PlayBackgroundMusic is called twice at startup.
		if (this.bgmSound != null && automaticalPlayBGM)
		{
			Manager.Audio.PlayBackgroundMusic(this.bgmSound);
		}
		

		Manager.Audio.SoundControl = this;
	}

	public void OnEnable(){
		if(this.bgmSound != null && automaticalPlayBGM){
			Manager.Audio.PlayBackgroundMusic(this.bgmSound);
		}
	}

	public void OnDisable(){
		
	}

	/// <summary>
	/// Plays bgmSound at the given volume even when automatic BGM is off.
	/// </summary>
	public void PlayBGMWithVolume(float volume){
		Manager.Audio.PlayBackgroundMusic(this.bgmSound, volume);
	}

	public void  PlayCommonSFX(CommonSFX sfx)
	{
		if(this.CommonSFXList.Length > (int)sfx)
		{
			this.PlaySFX(this.CommonSFXList[(int)sfx], false);
		}
	}

	public void  PlayCommonSFX(CommonSFX sfx, float volume)
	{
		if(this.CommonSFXList.Length > (int)sfx)
		{
			this.PlaySFX(this.CommonSFXList[(int)sfx], false, volume);
		}
	}	
	
	public AudioSource PlaySFX(int sfx)
	{
		return this.PlaySFX(sfx, false);
	}
	
	/// <summary>
	/// Returns null when sfx is at or past the end of SFXList.
	/// </summary>
	public AudioSource PlaySFX(int sfx, bool loop)
	{
		if(this.SFXList.Length > sfx)
		{
			return this.PlaySFX(this.SFXList[sfx], loop);
		}
		return null;
	}
	
	public AudioSource PlaySFX(int sfx, float volume)
	{
		if(this.SFXList.Length > sfx)
		{
			return this.PlaySFX(this.SFXList[sfx], false, volume);
		}
		return null;
	}
	
	
	/// <summary>
	/// Any exception from Manager.Audio.Play is logged with the scene and clip name and turned into
	/// a null return, so a failed effect does not stop the caller.
	/// </summary>
	private AudioSource PlaySFX(AudioClip clip, bool loop)
	{
		try{
			return Manager.Audio.Play(clip, loop);
		}catch(Exception ex){
			Debug.Log("** EXCEPTION " + ex.Message + "\n" + Manager.SceneManager.CurrentScene + " Fail to play SFX : "+ clip.name);
		}
		
		return null;
	}
	
	
	
	
	private AudioSource PlaySFX(AudioClip clip, bool loop, float volume)
	{
		try{
			return Manager.Audio.Play(clip, loop, Vector3.zero, volume);
		}catch(Exception ex){
			Debug.Log("** EXCEPTION " + ex.Message + "\n" + Manager.SceneManager.CurrentScene + " Fail to play SFX : "+ clip.name);
		}
		
		return null;
	}
}
