/*
 * Runs the opening animation scene. EnableSkip and DisableSkip control whether Escape can skip the
 * animation. Ending or skipping freezes every animation state, then loads the profile scene if the
 * tutorial was passed, or otherwise marks the opening watched, saves, and loads gameplay.
 * StartTutorial's Cancel resumes a skipped animation at normal speed.
 */
using UnityEngine;

public class OpeningEventListener : MonoBehaviour
{
	private Animation opening;

	private bool isPaused = false;
	private bool canSkip = false;
	
	private void Awake()
	{
		this.opening = this.GetComponent<Animation>();
		Manager.Audio.PlayBackgroundMusic(Manager.Audio.SoundControl.BgmSound, false);
	}
	
	private void Update()
	{
		if( Input.GetKeyDown( KeyCode.Escape ) )
		{
			PopupManager popupManager = Manager.PopupManager;
			if( popupManager.IsShowing )
			{
				popupManager.HideLastPopup();
			}
			else
			{
				this.SkipAnimation();
			}
		}
	}
	
	public void EnableSkip()
	{
		this.canSkip = true;
	}
	
	public void DisableSkip()
	{
		this.canSkip = false;
	}
	
	public void AnimationStart() {
		
	}
	
	public void AnimationEnd() {
		
		foreach(AnimationState state in this.opening)
		{
			state.speed = 0;
		}
		
		if(Manager.UserProfileManager.isPassedTutorial == true) 
		{
			Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.UserProfile);
		} else {
			LoadTutorialScene();
		}
	}

	/// <summary>
	/// Ignored until EnableSkip has run. isPaused lets a later Cancel in StartTutorial restore
	/// speed 1.
	/// </summary>
	public void SkipAnimation()
	{
		if(this.canSkip)
		{
			this.isPaused = true;
			foreach(AnimationState state in this.opening)
			{
				state.speed = 0;
			}

			this.AnimationEnd();
		}
	}
	
	public void LoadTutorialScene()
	{
		Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVE;
		Manager.UserProfileManager.isWatchedOpening = true;
		Manager.UserProfileManager.GetSelectedProfile().SaveUserProfile();
		this.opening.Stop();
		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.PlayGame);
	}
	
	public void StartTutorial(PopupResponse response)
	{
		switch (response)
		{
		case PopupResponse.Confirm:
			this.LoadTutorialScene();
			break;
			
		case PopupResponse.Cancel:
			if(this.isPaused == true) {
				this.isPaused = false;
				foreach(AnimationState state in this.opening)
				{
					state.speed = 1f;
				}
			} else {
				this.LoadTutorialScene();	
			}
			break;
		}
	}
}
