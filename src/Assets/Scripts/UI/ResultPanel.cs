/*
 * Fills in the end-of-match result panel. Start caches the level and item managers from the
 * GameCore object and picks the award text for the game mode. SetupResult needs Start to have run
 * first; it sets the title and the award, collected and total rows from the win or lose state.
 * resultInfo holds the award, collected and total labels in that order.
 */
using UnityEngine;

public class ResultPanel : MonoBehaviour
{
	public UISprite resultTitle;
	public UISprite award;
	public UISprite awardGoldIcon;
	public UISprite collected;
	public UISprite collectedGoldIcon;
	public GameObject result;
	public UILabel[] resultInfo;
	
	UserProfile userProfile;
	LevelManager levelMgr;
	ItemManager itemMgr;
	
	string awardValue;
	
	// Use this for initialization
	public void Start ()
	{
		levelMgr = GameObject.Find("GameCore").GetComponent<LevelManager>();
		itemMgr = GameObject.Find("GameCore").GetComponent<ItemManager>();
		userProfile = Manager.UserProfileManager.GetSelectedProfile();
		// PVE takes the award from the current level setting; PVP and FakePVP hide the collected
		// row and use a fixed award of 999.
		switch(  userProfile.GameMode ) {
			case GamePlayMode.PVE:
				Definition levelConfig = Manager.LevelConfig.GetLevelSetting( userProfile.CurrentDungeon, userProfile.CurrentStage );
				this.awardValue = (string)levelConfig.AttributeMap[ "award" ];
				break;
			case GamePlayMode.PVP:
			case GamePlayMode.FakePVP:
				this.collected.enabled = false;
				this.collectedGoldIcon.enabled = false;
				this.resultInfo[1].enabled = false;		// collect
				this.resultInfo[1].text = "0";
				this.awardValue = "999";
				break;
		}
	}
	
	public void SetupResult()
	{
		// A win shows the victory title and puts the award in row 0.
		if(levelMgr.playerWinLose == PlayerWinLose.Win) {
			resultTitle.spriteName = "result_title_victory";
			this.resultInfo[0].text = awardValue;
			
			switch( userProfile.GameMode ) {
				case GamePlayMode.PVE:
					resultInfo[1].text = itemMgr.CollectedCoin.ToString();
					// Total is the award plus the collected coins, so an award of "100" and 35
					// coins gives 135; a non-numeric award makes int.Parse throw.
					resultInfo[2].text = (int.Parse( resultInfo[0].text ) + int.Parse(resultInfo[1].text)).ToString();
					break;
				case GamePlayMode.PVP:
				case GamePlayMode.FakePVP:
					// With no collected row, the block moves up 60 and the award row moves down 45
					// to close the gap; the total equals the award.
					this.result.transform.localPosition += new Vector3( 0, 60, 0 );
					this.award.transform.localPosition += new Vector3( 0, -45, 0 );
					this.awardGoldIcon.transform.localPosition += new Vector3( 0, -45, 0 );
					this.resultInfo[0].transform.localPosition += new Vector3( 0, -45, 0 );
					resultInfo[2].text = int.Parse(resultInfo[0].text).ToString();
					break;
			}
		} else if(levelMgr.playerWinLose == PlayerWinLose.Lose) {
			// A loss pays nothing and the total is 0; PVE hides the award row but still shows the
			// coins collected.
			switch( userProfile.GameMode ) {
				case GamePlayMode.PVE:
					this.award.enabled = false;
					this.awardGoldIcon.enabled = false;
					this.resultInfo[0].enabled = false;
					resultInfo[1].text = itemMgr.CollectedCoin.ToString();
					break;
				case GamePlayMode.PVP:
				case GamePlayMode.FakePVP:
					resultInfo[0].text = "0";
					this.award.transform.localPosition += new Vector3( 0, -45, 0 );
					this.awardGoldIcon.transform.localPosition += new Vector3( 0, -45, 0 );
					this.resultInfo[0].transform.localPosition += new Vector3( 0, -45, 0 );
					break;
			}
			resultInfo[2].text = 0.ToString();
			Vector3 offset = this.result.transform.localPosition;
			offset.y += 60;
			this.result.transform.localPosition = offset;
			resultTitle.spriteName = "result_title_fail";
		} else {
			this.resultInfo[0].enabled = false;
			this.award.enabled = false;
			this.awardGoldIcon.enabled = false;
			this.collected.enabled = false;
			this.collectedGoldIcon.enabled = false;				
			this.resultInfo[1].enabled = false;		// collect
			this.resultInfo[2].enabled = false;		// total coin
			resultTitle.spriteName = "result_title_fail";
		}
		// Resizes the title sprite to fit the image just chosen.
		resultTitle.MakePixelPerfect();
	}
}
