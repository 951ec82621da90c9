/*
 * PlayMaker state action that starts the tutorial. It clones the tutorial manager object,
 * initialises the clone, locks every item, skill and summon button, and sets the MP generator to
 * level 0 with 30 MP required. TutorialManager's setupSkill and setupSummon later unlock single
 * buttons as steps call for them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Game Logic - Tutorial")]
	[Tooltip("Setup Tutorial")]
	public class TutorialSetup : FsmStateAction
	{
		public FsmOwnerDefault ownerDefault;
		public FsmOwnerDefault tutorialManObj;
		public bool lockAll;
		
		private UserProfile userProfile;
		
		public override void OnEnter()
		{
			// InitTutorial runs on the clone rather than on the referenced object.
			GameObject tutorialManager = Fsm.GetOwnerDefaultTarget(tutorialManObj);
			GameObject managerObj = (GameObject) UnityEngine.Object.Instantiate (tutorialManager);
			managerObj.GetComponent<TutorialManager>().InitTutorial();
			

			userProfile = Manager.UserProfileManager.GetSelectedProfile();

			setupItem ();
			setupSkill ();
			setupSummon ();

			GameObject go = Fsm.GetOwnerDefaultTarget(ownerDefault);
			TutorialObjectCollector collector = go.GetComponent<TutorialObjectCollector>();
			collector.mpGenerator.CurrentMPLevel = 0;
			collector.mpGenerator.RequireMP = 30;				
		}

		private void setupItem()
		{
			SlotItemButton[] buttons = GameObject.Find ("ItemControl").GetComponentsInChildren<SlotItemButton>();
			for (int i=0; i<buttons.Length; i++) {
				buttons[i].LockButton();
			}
		}

		private void setupSkill(){
			SkillButton[] skillButtons = GameObject.Find ("SkillControl").GetComponentsInChildren<SkillButton>();
			for (int i=0; i<skillButtons.Length; i++) {
				skillButtons[i].LockButton();
			}
		}
		
		/// <summary>
		/// Auto-hero buttons and normal summon buttons all get summonIndex -1 and are locked, with
		/// both the component and its collider disabled. TutorialManager.setupSummon undoes this
		/// for the "Summon01" button.
		/// </summary>
		private void setupSummon() {
			AutoHeroSummonButton [] assisSummonButton = GameObject.Find ("AutoHeroControl").GetComponentsInChildren<AutoHeroSummonButton>();
			SummonButton [] summonButtons = GameObject.Find ("SummonControl").GetComponentsInChildren<SummonButton>();
			List <SummonButton> summonButtonList = new List<SummonButton>(assisSummonButton);
			summonButtonList.AddRange (summonButtons);
			for (int i=0; i<summonButtonList.Count; i++) {
				summonButtonList[i].summonIndex = -1;
				summonButtonList[i].LockButton();
				summonButtonList[i].enabled = false;
				summonButtonList[i].collider.enabled = false;
			}
		}
	
	}

}
