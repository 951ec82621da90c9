/*
 * PlayMaker state action that, on entering its state, resolves the configured object and caches
 * its UserProfileManager component in userProfileMgr; Reset leaves every field as it is.
 */
using UnityEngine;
using System.Linq;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("Game Logic - Level Selection")]
	[Tooltip("Select level from UI")]
	public class LoadGameLevel : FsmStateAction {
		private UserProfileManager userProfileMgr;

		[RequiredField]
		[CheckForComponent(typeof(global::UserProfileManager))]
		[Tooltip("UserProfileManager")]
		public FsmOwnerDefault userProfileMgrObject;
		
		public override void Reset() {

		}

		public override void OnEnter() {
			GameObject go = Fsm.GetOwnerDefaultTarget(userProfileMgrObject);
			userProfileMgr = go.GetComponent<global::UserProfileManager>();
		}
	}
}
