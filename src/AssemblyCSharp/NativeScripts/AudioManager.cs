/*
 * Plays game audio. A single static AudioSource, kept across scene loads, serves as background
 * music for every AudioManager, while each sound effect gets its own GameObject. Default volumes
 * come from the user profile and are cached by ReloadSoundVolume in Start. The shorter Play and
 * PlayBackgroundMusic overloads fill in those cached volumes, a pitch of 1 and the world origin.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	public const float DEFAULT_SFX_VOL = 1f;
	public const float DEFAULT_BGM_VOL = 0.5f;
	
	private SoundControl soundControl;
	private static AudioSource backgroundMusic;
	private float currentBGMVolume = DEFAULT_SFX_VOL;
	private float currentSFXVolume = DEFAULT_SFX_VOL;
	
	public SoundControl SoundControl
	{
		get {return soundControl;}
		set {soundControl = value;}
	}	
	
	public void ResumeBackgroundMusic() {
		if(backgroundMusic != null) {
			backgroundMusic.Play();
		}
	}
	
	public void StopBackgroundMusic() {
		if(backgroundMusic != null) {
			backgroundMusic.Stop();
		}
	}
	
	// Use this for initialization
	void Start()
	{
		ReloadSoundVolume();
	}
	
	/// <summary>
	/// Call this again after the profile's volume settings change; sounds started earlier keep the
	/// volume they were given.
	/// </summary>
	public void ReloadSoundVolume() {
		currentBGMVolume = Manager.UserProfileManager.BackgroundMusicVolume;
		currentSFXVolume = Manager.UserProfileManager.SoundEffectVolume;
	}
	
	public AudioSource PlayBackgroundMusic(AudioClip clip) 
	{
		return PlayBackgroundMusic(clip, currentBGMVolume);
	}
	
	public AudioSource PlayBackgroundMusic(AudioClip clip, bool loop) 
	{
		return PlayBackgroundMusic(clip, currentBGMVolume, loop);
	}
	
	public AudioSource PlayBackgroundMusic(AudioClip clip, float volume) 
	{
		return PlayBackgroundMusic(clip, volume, DEFAULT_SFX_VOL, true);
	}
	
	public AudioSource PlayBackgroundMusic(AudioClip clip, float volume, bool loop) 
	{
		return PlayBackgroundMusic(clip, volume, DEFAULT_SFX_VOL, loop);
	}
	
	public AudioSource PlayBackgroundMusic(AudioClip clip, float volume, float pitch, bool loop)
	{
		if(backgroundMusic == null) 
		{
			GameObject gameObject = new GameObject("Background Music");
			DontDestroyOnLoad(gameObject);
			backgroundMusic = gameObject.AddComponent<AudioSource>();
			backgroundMusic.loop = loop;
		}
		
		// Settings are replaced only when the clip or volume differs, so a call with the same clip
		// and volume but another loop or pitch keeps the old ones.
		if(backgroundMusic.clip != clip || backgroundMusic.volume != volume) {
			backgroundMusic.clip = clip;
			backgroundMusic.loop = loop;
			backgroundMusic.volume = volume;
			backgroundMusic.pitch = pitch;
		}
		
		// A call for music that is already playing does not restart it.
		if(!backgroundMusic.isPlaying) {
			backgroundMusic.enabled = true;
			backgroundMusic.Play();
		}
	
		
		return backgroundMusic;
	}
	
	public AudioSource Play(AudioClip clip)
	{
		return Play(clip, false);
	}
	
	public AudioSource Play(AudioClip clip, bool loop)
	{
		return Play(clip, loop, Vector3.zero);
	}
	
	public AudioSource Play(AudioClip clip, bool loop, Vector3 position)
	{
		return Play(clip, loop, position, currentSFXVolume);
	}
	
	public AudioSource Play(AudioClip clip, bool loop, Vector3 position, float volume)
	{
		return Play(clip, loop, position, volume, DEFAULT_SFX_VOL);
	}
	
	public AudioSource Play(AudioClip clip, bool loop, Vector3 position, float volume, float pitch)
	{
		GameObject gameObject = new GameObject("Audio: " + clip.name);
		gameObject.transform.position = position;
		
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.Play();
		
		// Looping effects are never destroyed here, so the caller owns the returned source.
		// One-shot effects remove their GameObject after the clip's length in seconds.
		if(loop)
		{
			source.loop = loop;
		}
		else {
			Destroy(gameObject, clip.length);
		}
		return source;
	}

}
