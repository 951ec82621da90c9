/*
 * PlayMaker action for picking a level. OnEnter reads the level count from the level configuration
 * and the profile manager from Manager, then resets the dungeon page and the tap selection. OnGUI2
 * draws an immediate-mode toggle and a grid of level buttons from that state.
 */
using UnityEngine;
using System.Linq;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("Game Logic - Level Selection")]
	[Tooltip("Select level from UI")]
	public class SelectLevel : FsmStateAction {
		[RequiredField]
		[TooltipAttribute("Level Configuration")]
		[CheckForComponent( typeof(LevelConfiguration) )]
		public FsmOwnerDefault levelConfigObject;

		[RequiredField]
		[CheckForComponent(typeof(global::UserProfileManager))]
		[Tooltip("UserProfileManager")]
		public FsmOwnerDefault userProfileMgrObject;

		public FsmEvent sendEvent;
		
		public bool showLevels;
		
		UserProfileManager userProfileMgr;
		int currentDungeon;
		
		int totalLevel;
		
		/// <summary>
		/// -1 means no level has been tapped yet; otherwise it holds the last tapped level number.
		/// </summary>
		int lastTouchLevel;
		
		public override void Reset() {
			sendEvent = null;
			
			currentDungeon = 0;
			
			totalLevel = 0;
			
			this.showLevels = false;
		}

		public override void OnEnter() {
			LevelConfiguration levelConfig = Manager.LevelConfig;
			this.totalLevel = levelConfig.DefParser.GetTotalChildren();
			userProfileMgr = Manager.UserProfileManager;
			
			currentDungeon = 0;
			
			this.lastTouchLevel = -1;
			
			showLevels = false;
		}
		
		private void OnGUI2()
		{
			string showLevelsLabel;
			if( !showLevels ) {
				showLevelsLabel = "Shows Levels";
			} else {
				showLevelsLabel = "Hide Levels";
			}
			if( GUI.Button( new Rect( Screen.width / 2 + 10, 10, 150, 30 ), showLevelsLabel ) ) {
				showLevels = !showLevels;
			}
			
			if(!showLevels)
				return;
			
			Vector2 pos = new Vector2( Screen.width / 2 - 225, 50 );
			GUI.Label( new Rect(110, 10, 200, 20), "Dungeon :" + (currentDungeon + 1) );
			if( userProfileMgr != null && userProfileMgr.GetSelectedHero() != null ) {
				GUI.Label( new Rect( Screen.width - 150, 10, 200, 20), "Selected Hero:" + userProfileMgr.GetSelectedHero() );
			}
			
			if( lastTouchLevel != -1 ) {
				GUI.Label( new Rect( 10, 30, 200, 20), "Confirm to level " + lastTouchLevel
							+ "?\ntap again to confirm" );
			}
			
			// Buttons cover the levels from this dungeon's first level onward, 10 per row at 45 px
			// spacing: with 25 levels and dungeon 0 that gives Lv 1 to Lv 25 in three rows.
			int maxLevel = totalLevel - currentDungeon * 10;
			
			for( int i = 0; i < maxLevel; i++ ) {
				int level = currentDungeon * 10 + i + 1;
				if( GUI.Button( new Rect( pos.x + ( 45  * ( i % 10 ) ), pos.y + ( 45 * ( i / 10 ) ), 40, 40),  "Lv " + level ) ) {
					// Each tap saves the profile and records the level; a second tap on the same
					// level saves it again.
					LoadNextDungeon( level );
					if( lastTouchLevel != level )
						lastTouchLevel = level;
					else if( lastTouchLevel == level )
						LoadNextDungeon( level );
				}
			}
		}
		
		void LoadNextDungeon( int nextDungeon )
		{
			// Saves the selected profile; this needs userProfileMgr, which OnEnter sets.
			userProfileMgr.GetSelectedProfile().SaveUserProfile();
		}
	}
}
