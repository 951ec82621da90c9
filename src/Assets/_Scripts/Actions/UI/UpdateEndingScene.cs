/*
 * On entering the ending state, shows the hero renderer that matches the selected hero's stage
 * digit, fills the message label with the localized end-game text, and clears the profile's
 * game-ended flag.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.ScriptControl)]
	[Tooltip("Control a character.")]
	public class UpdateEndingScene : FsmStateAction
	{
		public Renderer[] heroRenderers;
		public UILabel messageLabel;

		public override void Reset()
		{
			heroRenderers = null;
			messageLabel = null;
		}
		
		public override void OnEnter()
		{
			int heroEvolveStage;
			// The fifth character of the hero key is read as a one-based stage, so a digit 2
			// enables renderer index 1. A non-digit character enables nothing.
			if (int.TryParse(Manager.UserProfileManager.GetSelectedProfile().HeroKey.Substring(4, 1), out heroEvolveStage))
			{
				heroEvolveStage--;
				if (heroRenderers.Length > heroEvolveStage)
				{
					heroRenderers[heroEvolveStage].enabled = true;		
				}
			}
			
			if (messageLabel != null)
			{
				Localization local = Localization.instance;
				
				messageLabel.text = local.Get("txt_EndGameMsg");
			}
			
			Manager.UserProfileManager.GetSelectedProfile().IsGameEnded = false;
		}
	}

}
