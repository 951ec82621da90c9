/*
 * Starts the game through the test harness, loads the Title scene and checks the sound setup.
 * SoundControl should play the background music and common sound effects at the volumes saved in
 * the user profile. AndroidMessage's OnPause messages should pause and mute the AudioListener, and
 * later restore it. Each test calls Game.Start before it touches Manager or loads a scene.
 */
using UnityEngine;
using Xunit;

// Audio: the scene's SoundControl with the saved volumes, AudioManager's music and SFX, AndroidMessage's pause.
public class AudioTests
{
	[Fact]
	public void SceneMusicPlaysAtTheSavedVolumeAndSfxGoAfterTheirClip()
	{
		Game.Start();
		// Both volumes are set before the scene loads, and the sources built afterwards are
		// expected to carry 0.3 and 0.6 to three decimal places.
		Manager.UserProfileManager.BackgroundMusicVolume = 0.3f;
		Manager.UserProfileManager.SoundEffectVolume = 0.6f;
		Game.Load("Title");
		SoundControl sound = new GameObject("SoundControl").AddComponent<SoundControl>();
		// Set returns its target, so the two calls chain. The common SFX list then holds only the
		// Unlock and Message clips, which leaves Warning without a clip.
		UpgradeTests.Set(UpgradeTests.Set(sound, "automaticalPlayBGM", true), "CommonSFXList", new[] { new AudioClip { name = "Unlock" }, new AudioClip { name = "Message" } });
		// One frame lets the component start and create the Background Music object.
		Engine.Frame();
		AudioSource music = GameObject.Find("Background Music").GetComponent<AudioSource>();
		Assert.Equal(0.3f, music.volume, 3);
		Assert.Same(sound.BgmSound, music.clip);
		Assert.True(music.isPlaying);
		sound.PlayCommonSFX(SoundControl.CommonSFX.Message);
		AudioSource sfx = GameObject.Find("Audio: Message").GetComponent<AudioSource>();
		Assert.Equal(0.6f, sfx.volume, 3);
		sound.PlayCommonSFX(SoundControl.CommonSFX.Warning);
		// Warning has no clip in the list, so no Audio: Warning object is expected.
		Assert.Null(GameObject.Find("Audio: Warning"));
		Engine.Frame();
		// Unity's overloaded == treats a destroyed component as null, so this checks that the
		// Message effect object is gone after its clip.
		Assert.True(sfx == null);
		Game.Load("Profile");
		// The music object is expected to outlive the load of another scene.
		Assert.True(music != null);
	}

	[Fact]
	public void AndroidPauseMutesTheListenerAndResumeRestoresIt()
	{
		Game.Start();
		GameObject android = new GameObject("AndroidMessage");
		android.AddComponent<AndroidMessage>();
		Game.Load("Title");
		Assert.True(android != null);
		android.SendMessage("OnPause", "true");
		Assert.True(AudioListener.pause);
		Assert.Equal(0f, AudioListener.volume);
		android.SendMessage("OnPause", "false");
		Assert.False(AudioListener.pause);
		Assert.Equal(1f, AudioListener.volume);
	}
}
