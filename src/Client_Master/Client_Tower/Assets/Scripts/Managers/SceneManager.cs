/*
 * Maps Scene enum values to Unity scene names and changes scenes directly, asynchronously with a
 * time-based progress value, or through an intermediate Loading scene. The loading-screen route
 * runs in stages: LoadSceneWithLoadingScreen remembers the target and fades in, EndFadeIn loads
 * the Loading scene, and LoadNextScene loads the remembered target. OnLevelWasLoaded fades back
 * out after every load. lastScene keeps the last non-Loading scene left, and OnClickContinue and
 * OnClickBack encode the menu navigation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneManager : MonoBehaviour {	
	
	/// <summary>
	/// Scenes absent from this map are ignored by LoadScene and LoadSceneWithLoadingScreen.
	/// </summary>
	private  Dictionary<Scene,string> sceneName;
	
	private Scene currentScene;
	private Scene nextScene;
	private Scene lastScene;
	/// <summary>
	/// True while a loading-screen transition is pending; LoadNextScene acts only then.
	/// </summary>
	private bool  isLoading = false;
	private bool isAsync = false;
	private bool waitTap = true;
	
	public float loadStart;
	public float loadEnd;
	/// <summary>
	/// When false, LoadSceneWithLoadingScreen loads the target directly, with no fade or Loading
	/// scene.
	/// </summary>
	public bool forceLoading = true;
	
	private float loadProgress = 0.0f;
	
	public bool IsAsync
	{
		get{ return isAsync; }
		set{ isAsync = value ; }
	}
	
	public float LoadProgress
	{
		get{ return loadProgress; }
		set{ loadProgress = value; }
	}
	
	public Scene CurrentScene
	{
		// Finds the enum whose name matches the loaded level; if none matches, the value from the
		// last successful lookup is returned.
		get
		{
			foreach(KeyValuePair<Scene,string> kv in sceneName)
			{
					if(kv.Value.Equals(Application.loadedLevelName))
					{
						currentScene = kv.Key;
					}
			}
			return currentScene;
		}
	}
	
	public Scene LastScene
	{
		get
		{
			foreach(KeyValuePair<Scene,string> kv in sceneName)
			{
					if(kv.Value.Equals(lastScene))
					{
						return kv.Key;
					}
			}
			return lastScene;
		}
	}
	
	public void Awake()
  	{
		sceneName = new Dictionary<Scene, string>();
		sceneName.Add(Scene.Title, "Title");
		sceneName.Add(Scene.MapSelection, "Map");
		sceneName.Add(Scene.UserProfile, "Profile");
		sceneName.Add(Scene.UpgradeMenu, "Upgrade");
		sceneName.Add(Scene.SelectionMenu, "SelectMenu");
		sceneName.Add(Scene.PlayGame, "InGame");
		sceneName.Add(Scene.Loading, "Loading");
		sceneName.Add(Scene.Tutorial,"Tutorial");
		sceneName.Add(Scene.OP_Hero1,"OP_garfield");
		sceneName.Add(Scene.OP_Hero2,"OP_odie");
		sceneName.Add(Scene.OP_Hero3,"OP_nermal");
		sceneName.Add(Scene.Lobby,"Lobby");
		sceneName.Add(Scene.Ending,"Ending");
		sceneName.Add(Scene.Option, "Options");
	}
	
	public void LoadScene(Scene scene)
	{
		LoadScene(scene,false);
	}
	
	public void LoadScene(Scene scene, bool isAsync)
	{
		if(sceneName.ContainsKey(scene))
		{
			// Leaving the Loading scene does not overwrite lastScene, so it still names the scene
			// the player came from.
			if(CurrentScene != Scene.Loading)
			{
				lastScene = CurrentScene;
			}
			Debug.Log("LastScene :"+ System.Enum.GetName(typeof(Scene),lastScene));
			this.isLoading = false;
			Manager.PanelManager.ResetPanelManager();
			if(isAsync)
			{
				StartCoroutine(LoadingScene(scene));
			}
			else
			{			
				Application.LoadLevel(sceneName[scene]);
			}
		}
	}
	
	public IEnumerator LoadingScene(Scene scene)
	{
		AsyncOperation async = null;
		
		if(isLoading)
		{
			Application.LoadLevel(sceneName[Scene.Loading]);
			yield return true;
		}
		else
		{
			async = Application.LoadLevelAsync(sceneName[scene]);
		}
		// Progress is time-based rather than read from the operation: it rises linearly over 9
		// seconds and is held at 0.9 until loading ends, so 4.5 s in gives 0.5 and 12 s in still
		// gives 0.9; it becomes 1 when done.
		loadStart = Time.time;
		loadEnd = loadStart + 9.0f;
		LoadProgress = 0.0f;
		while(!async.isDone)
		{
			LoadProgress = Mathf.InverseLerp(loadStart, loadEnd, Time.time);
			
			LoadProgress = Mathf.Clamp(LoadProgress,0.0f,0.9f);
			yield return new WaitForEndOfFrame();
		}
		LoadProgress = 1.0f;
		Resources.UnloadUnusedAssets();
		yield return async;
		Debug.Log(Mathf.RoundToInt(loadProgress*100.0f));
	}

	/// <summary>
	/// Every level load disables the panel tween and starts a fade-out that calls EndFadeOut on
	/// this object by name.
	/// </summary>
	public void OnLevelWasLoaded(int level) {
		Manager.PanelManager.TweenAlpha.enabled = false;
    Manager.PanelManager.FadeOut(this.gameObject, "EndFadeOut");
  }
	public void LoadSceneWithLoadingScreen(Scene scene)
	{
		if(!forceLoading)
		{
			LoadScene(scene);
			return;
		}
		nextScene = scene;
		if(sceneName.ContainsKey(scene))
		{
			Manager.M2Wrapper.LoadAdsWithScene(scene);
			if(sceneName.ContainsKey(Scene.Loading))
			{
				isLoading = true;
			}
			if(CurrentScene != Scene.Loading)
			{
				lastScene = CurrentScene;
			}
			Manager.PanelManager.ResetPanelManager();
			// The scene switch happens in EndFadeIn, called back by name once the fade-in
			// completes.
			Manager.PanelManager.FadeIn(this.gameObject,"EndFadeIn");
			Debug.Log("LoadSceneWithLoadingScreen - LastScene :" + System.Enum.GetName(typeof(Scene),lastScene));
		}
	}
	
	/// <summary>
	/// Called once the Loading scene is up; clearing isLoading first means the target loads only
	/// once per transition.
	/// </summary>
	public void LoadNextScene()
	{
		if(!isLoading)
		{
			return;
		}
		isLoading = false;
		LoadScene(nextScene,isAsync);
	}
	
	public void EndFadeIn()
	{
		Application.LoadLevel(sceneName[Scene.Loading]);
	}
	
	public void EndFadeOut()
	{
		Manager.PanelManager.ScreenPlaneClone.SetActiveRecursively(false);
		Manager.PanelManager.TweenAlpha.enabled = false;
	}
	
	/// <summary>
	/// From the profile screen, players who have not passed the tutorial go straight into the game;
	/// from map selection the mode becomes PVE and the bonus stage skips the upgrade menu. Other
	/// scenes do nothing.
	/// </summary>
	public void OnClickContinue() {
		if(CurrentScene == Scene.UserProfile) {
			if(!Manager.UserProfileManager.isPassedTutorial) {
				LoadSceneWithLoadingScreen(Scene.PlayGame);
			}
			else {
				LoadSceneWithLoadingScreen(Scene.MapSelection);
			}
		}
		
		else if(CurrentScene == Scene.MapSelection)
		{
			Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVE;
			if(Manager.UserProfileManager.GetSelectedProfile().CurrentDungeon != LevelConfiguration.DUNGEON_BOUNS_STAGE)
			{
				LoadSceneWithLoadingScreen(Scene.UpgradeMenu);		
			}
			else 
			{
				LoadSceneWithLoadingScreen(Scene.SelectionMenu);
			}
		}	
		
		else if(CurrentScene == Scene.UpgradeMenu)
		{	
			Manager.UserProfileManager.ReloadPVPProfile();
			LoadSceneWithLoadingScreen(Scene.SelectionMenu);
		}
		
		else if(CurrentScene == Scene.SelectionMenu)
		{		
			if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE) {
				LoadSceneWithLoadingScreen(Scene.PlayGame);		
			}
			else{
				Manager.UserProfileManager.ReloadPVPProfile();
				LoadSceneWithLoadingScreen(Scene.Lobby);
			}
		}
		
		else if(CurrentScene == Scene.Ending) {
			LoadSceneWithLoadingScreen(Scene.MapSelection);	
		}
	}
	
	/// <summary>
	/// Leaving the lobby also calls CreateRoom. A PVP selection menu returns to the upgrade menu
	/// only while the network state is WaitingStartGame, and otherwise to the lobby.
	/// </summary>
	public void OnClickBack() {
		if(CurrentScene == Scene.UserProfile) {
			LoadSceneWithLoadingScreen(Scene.Title);
		}
		
		else if(CurrentScene == Scene.MapSelection) {
			LoadSceneWithLoadingScreen(Scene.UserProfile);
		}
		
		else if(CurrentScene == Scene.Lobby) {
			LoadSceneWithLoadingScreen(Scene.MapSelection);
			Manager.NetworkEventManager.CreateRoom();
		}
		
		else if(CurrentScene == Scene.UpgradeMenu){
			if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE) {
				LoadSceneWithLoadingScreen(Scene.MapSelection);
			}
			else{
				Manager.UserProfileManager.ReloadPVPProfile();
				LoadSceneWithLoadingScreen(Scene.Lobby);
			}
		}
		
		else if(CurrentScene == Scene.SelectionMenu) {
			if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE) {
				if(Manager.UserProfileManager.GetSelectedProfile().CurrentDungeon != LevelConfiguration.DUNGEON_BOUNS_STAGE)
				{
					LoadSceneWithLoadingScreen(Scene.UpgradeMenu);		
				}
				else 
				{
					LoadSceneWithLoadingScreen(Scene.MapSelection);
				}
			}
			else if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP && Manager.NetworkEventManager.StartGameState == StartGameState.WaitingStartGame)
			{
				LoadSceneWithLoadingScreen(Scene.UpgradeMenu);
			}
			else {
				Manager.UserProfileManager.ReloadPVPProfile();
				LoadSceneWithLoadingScreen(Scene.Lobby);
			}
		}
		else if(CurrentScene == Scene.Option)
		{
			LoadSceneWithLoadingScreen(Scene.Title);
		}
	}
}
