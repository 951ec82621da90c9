/*
 * Moves from the current scene to the next one on click, each time through the loading screen.
 * From the user profile scene it goes to map selection if the tutorial is passed, or else to the
 * selected hero's opening scene. Map selection leads to the upgrade menu in PVE mode, the upgrade
 * menu to the selection menu, and the ending back to map selection.
 */
using UnityEngine;

/// <summary>
/// this is button wrapper, sholud use inside UserProfile panel.
/// </summary>
public class ContinueButton : MonoBehaviour 
{
	/// <summary>
	/// Raises the click event.
	/// </summary>
	public virtual void OnClick() 
	{
		if (Manager.SceneManager.CurrentScene == Scene.UserProfile) 
		{
			if (Manager.UserProfileManager.isPassedTutorial) 
			{
				Manager.SceneManager.LoadSceneWithLoadingScreen (Scene.MapSelection);
			}
			else
			{
				// A hero name other than Hero1, Hero2 or Hero3 matches no branch, so the click
				// loads no scene.
				string heroName = Manager.UserProfileManager.GetSelectedHero ();

				if (heroName == "Hero1")
				{
					Manager.SceneManager.LoadSceneWithLoadingScreen (Scene.OP_Hero1);
				}
				else if (heroName == "Hero2")
				{
					Manager.SceneManager.LoadSceneWithLoadingScreen (Scene.OP_Hero2);
				}
				else if (heroName == "Hero3")
				{
					Manager.SceneManager.LoadSceneWithLoadingScreen (Scene.OP_Hero3);
				}
			}
		}
		else if (Manager.SceneManager.CurrentScene == Scene.MapSelection) 
		{
			Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVE;

			Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.UpgradeMenu);
		}
		else if (Manager.SceneManager.CurrentScene == Scene.UpgradeMenu) 
		{
			// load pvp profile before entering select npc menu.!
			Manager.UserProfileManager.ReloadPVPProfile();

			Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.SelectionMenu);
		}
		else if (Manager.SceneManager.CurrentScene == Scene.Ending) 
		{
			Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);
		}
	}

}  // end class
