/*
 * PlayMaker state action that shows the tutorial's current step as a dialog and moves through
 * steps as the player answers. Confirm runs the step's action, advances tutorialID, and shows the
 * next step in the same popup while that step has a "message"; otherwise it raises checkEvent.
 * Close may show the pointer, runs the action, loads the next section, and then raises checkEvent
 * for a check step or opens a new popup. A step with "endTutorial" raises endTutorial on close and
 * finishes the state.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Game Logic - Tutorial")]
	public class TutorialPopupControl : FsmStateAction
	{
		public FsmOwnerDefault ownerDefault;
		public FsmEvent checkEvent;
		public FsmEvent endTutorial;
		
		private TutorialObjectCollector collector;
		private DialogPopup tutorialPopup;
		
		private Definition tutorialDef;
		
		/// <summary>
		/// The owner object must carry the TutorialObjectCollector whose tutorialManager was
		/// assigned by InitTutorial.
		/// </summary>
		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(ownerDefault);
			collector = go.GetComponent<TutorialObjectCollector>();			
			ShowDialog(true);
		}
		
		/// <summary>
		/// Sets the step definition's Key to the tutorial popup type before the popup manager shows
		/// it. Passing false reuses the dialog already open instead of opening a new one.
		/// </summary>
		public void ShowDialog(bool newPopup){
			collector.tutorialManager.showPointer (false);
			collector.tutorialManager.setArrowPoint (true);
			tutorialDef = collector.tutorialManager.GetTutorialDefinition ();
			tutorialDef.Key = ((int)PopupType.Tutorial).ToString ();
			if (tutorialDef.AttributeMap["cameraTarget"] != null) {
				string value = tutorialDef.GetAttributeValue("cameraTarget");
				TutorialManager.CameraTarget target = (TutorialManager.CameraTarget)Enum.Parse(typeof(TutorialManager.CameraTarget), value);
				collector.tutorialManager.ChangeCameraTarget(target);
			}
			if (newPopup) {
				tutorialPopup = (DialogPopup) Manager.PopupManager.ShowPopup(PressNextPopup, tutorialDef);
			} else {
				tutorialPopup.SetupPopUp(PressNextPopup, tutorialDef);
			}
		}
		
		/// <summary>
		/// Cancel and any other response leave the step unchanged.
		/// </summary>
		private void PressNextPopup(PopupResponse response)
		{
			Debug.Log("TutorialPopupControl - Popup - "+collector.tutorialManager.tutorialSection+":"+collector.tutorialManager.tutorialID);
			switch (response)
			{
			case PopupResponse.Confirm:
				HandelPopupConfirmed();
				break;
			case PopupResponse.Cancel:
				break;
			case PopupResponse.Close:
				HandelPopupClosed();
				break;
			default:
				break;
			}
		}
		
		/// <summary>
		/// Enum.Parse accepts the enum's exact name or its number, for example "SETUP_SKILL" or
		/// "1"; anything else throws ArgumentException.
		/// </summary>
		private void HandelPopupClosed(){
			collector.tutorialManager.setArrowPoint (false);		
			if (tutorialDef.AttributeMap["endTutorial"] != null) {
				Fsm.Event(endTutorial);
				Finish();
				return;
			}
			if (tutorialDef.AttributeMap["pointerPosition"] != null) {
				collector.tutorialManager.showPointer (true);
			}
			if (tutorialDef.AttributeMap["tutorialAction"] != null) {
				string value =  tutorialDef.GetAttributeValue("tutorialAction");
				TutorialManager.TutorialAction action = (TutorialManager.TutorialAction)Enum.Parse(typeof(TutorialManager.TutorialAction), value);
				collector.tutorialManager.DoTutorialAction (action);
			}
			
			if (tutorialDef.AttributeMap["tutorialChecking"] != null) {
				string value =  tutorialDef.GetAttributeValue("tutorialChecking");
				TutorialManager.TutorialChecking checking = (TutorialManager.TutorialChecking)Enum.Parse(typeof(TutorialManager.TutorialChecking), value);
				collector.tutorialManager.tutorialChecking = checking;
				collector.tutorialManager.LoadNextSection();
				Fsm.Event(checkEvent);
			} else {
				collector.tutorialManager.LoadNextSection();
				ShowDialog(true);
			}
		}

		private void HandelPopupConfirmed()
		{
			if (tutorialDef.AttributeMap["tutorialAction"] != null) {
				
				string value =  tutorialDef.GetAttributeValue("tutorialAction");
				TutorialManager.TutorialAction action = (TutorialManager.TutorialAction)Enum.Parse(typeof(TutorialManager.TutorialAction), value);
				collector.tutorialManager.DoTutorialAction (action);
			}
			
			// The "message" check below reads the newly current step, not the one just confirmed.
			collector.tutorialManager.tutorialID++;
			tutorialDef = collector.tutorialManager.GetTutorialDefinition ();
			if (tutorialDef.AttributeMap["message"] != null) {
				ShowDialog(false);
			} else {
				Fsm.Event(checkEvent);
			}
		}

	}
}
