/*
 * Handles the ending screen while its state is active. Continue-button clicks are received through
 * the assigned dispatchers, which are subscribed on enter and unsubscribed on exit. Escape hides
 * the top popup if one is showing, and otherwise continues.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.ScriptControl)]
	[Tooltip("Control a character.")]
	public class HandleEndingButtons : FsmStateAction
	{
		public UIButtonEventDispatcher[] buttonEventDispatchers;
		
		public override void Reset()
		{
			buttonEventDispatchers = null;
		}
		
		public override void OnEnter()
		{
			foreach (UIButtonEventDispatcher btnEventDispatcher in buttonEventDispatchers)
			{
				btnEventDispatcher.ClickHandler += HandleButtonClick;
			}
		}
		
		public override void OnExit()
		{
			foreach (UIButtonEventDispatcher btnEventDispatcher in buttonEventDispatchers)
			{
				btnEventDispatcher.ClickHandler -= HandleButtonClick;
			}
		}
		
		private void HandleButtonClick(GameObject sender)
		{
			// The continue button is found by its position in the array, given by the
			// EndingButtons enum, so the array must be ordered to match.
			if (sender == buttonEventDispatchers[(int)Enumeration.EndingButtons.ContinueButton].gameObject)
			{
				Manager.SceneManager.OnClickContinue();
			}
		}
		
		public override void OnUpdate()
		{
			
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				PopupManager popupMgr = Manager.PopupManager;
				if (popupMgr.IsShowing)
				{
					popupMgr.HideLastPopup();	
				}
				else
				{
					Manager.SceneManager.OnClickContinue();
				}
			}
		}
	}
}
