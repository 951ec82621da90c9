/*
 * Builds a scrolling map of stage points joined by lines, up to the player's current stage, and
 * animates the newest point in when one has appeared since the last visit. Awake caches the
 * configuration, the profile and empty lists. Start runs Init, which sets the profile's current
 * dungeon and stage to the last one reached and calls CreateMap. Start then scrolls to the current
 * point and either plays NewStageAnimation or goes straight to NewStageAnimationFinshed, which
 * records the shown point count and may show the unlock message or the rating popup. OnEnable and
 * OnDisable add and remove the button click handlers in matching pairs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapPanel : MonoBehaviour {
	public GameObject linePrefabs;
	public GameObject pointPrefabs;
	public GameObject lineGroup;
	public GameObject pointGroup;
	
	[SerializeField]
	private UISprite freeCoinsBtn;
	
	[SerializeField]
	private UILabel freeCoinsLabel;

	[SerializeField]
	private UIEnhancedImageButton lastPointSP;
	
	[SerializeField]
	private UIEnhancedImageButton currentPointSP;
	
	[SerializeField]
	private UIEnhancedImageButton growPointSP;
	 
	/// <summary>
	/// Regular stage points in creation order; extra-stage points are never added here, so the
	/// count only grows with regular stages.
	/// </summary>
	private List<UIEnhancedImageButton> pointList;
	/// <summary>
	/// Line i joins pointList[i] to pointList[i+1]; ResetLine depends on that pairing. Lines to
	/// extra stages are not stored here.
	/// </summary>
	private List<UISprite> lineList;
	/// <summary>
	/// The line ending at the current point, which NewStageAnimation grows in.
	/// </summary>
	private UISprite lastLineSP;
	private Transform mapPanelTran;
	private UserProfileManager userProfileMgr;
	private UserProfile userProfile;
	
	private DungeonConfiguration config;
	
	/// <summary>
	/// Each entry maps a regular point count to a pair of an extra-stage Definition and its "x,y"
	/// draw position; DrawExtraStage matches the key against pointList.Count.
	/// </summary>
	private List<KeyValuePair<int, KeyValuePair<Definition, string>>> drawExtraStages;
	
	private int lastDungeon;
	private int lastStage;
	/// <summary>
	/// Global stage level from GetStageLevel; CreateMap stops adding points once pointList reaches
	/// this count.
	/// </summary>
	private int currentPoint;
	
	private int totalLevel;
	
	/// <summary>
	/// Set only in Init, when the last stage is above 20 and the dungeon has a ComingSoon
	/// attribute.
	/// </summary>
	private bool comingSoon = false;
	
	private const string POINT_CURRENT = "icon_current";
	private const string POINT_PAST = "icon_past";
	
	[SerializeField]
	private PVPAlert pvpAlert;
	
	[SerializeField]
	private UISprite pvpArrow;
	
	[SerializeField]
	private UIButtonEventDispatcher rewardButton;
	
	[SerializeField]
	private UIButtonEventDispatcher backBtn;
	
	[SerializeField]
	private UIButtonEventDispatcher continueBtn;
	
	[SerializeField]
	private UIDraggablePanel mapDraggablePanel;
	
	/// <summary>
	/// MovePanelToPoint clamps the panel's y so that it stays between this value and
	/// MAP_PANEL_MAX_Y.
	/// </summary>
	public static int MAP_PANEL_START_Y = 360;
	
	public static int MAP_PANEL_MAX_Y = 1790;
	
	/// <summary>
	/// Runs before Start, so Init and CreateMap can use the cached profile and the lists created
	/// here.
	/// </summary>
	private void Awake() {
		this.config = Manager.DungeonConfig;
		this.userProfileMgr = Manager.UserProfileManager;
		this.userProfile = this.userProfileMgr.GetSelectedProfile();		
		this.pointList = new List<UIEnhancedImageButton>();
		this.lineList = new List<UISprite>();
	}
	
	/// <summary>
	/// Each subscription here is removed in OnDisable, so disabling and enabling again does not
	/// attach a handler twice.
	/// </summary>
	private void OnEnable() {
		if (this.backBtn != null) {
			this.backBtn.ClickHandler += new UIButtonEventDispatcher.EventHandler(this.HandleBackButtonClick);
		}
		if (this.continueBtn != null) {
			this.continueBtn.ClickHandler += new UIButtonEventDispatcher.EventHandler(this.HandleContinueButtonClick);
		}
		if (this.rewardButton != null) {
			this.rewardButton.ClickHandler += new UIButtonEventDispatcher.EventHandler(this.HandleRewardButtonClick);
		}
	}

	private void OnDisable() {
		if (this.backBtn != null) {
			this.backBtn.ClickHandler -= new UIButtonEventDispatcher.EventHandler(this.HandleBackButtonClick);
		}
		if (this.continueBtn != null) {
			this.continueBtn.ClickHandler -= new UIButtonEventDispatcher.EventHandler(this.HandleContinueButtonClick);
		}
		if (this.rewardButton != null) {
			this.rewardButton.ClickHandler -= new UIButtonEventDispatcher.EventHandler(this.HandleRewardButtonClick);
		}
	}
	
	private void HandleBackButtonClick( GameObject sender )
	{
		Manager.SceneManager.OnClickBack();
	}
	
	private void HandleContinueButtonClick( GameObject sender )
	{
		Manager.SceneManager.OnClickContinue();
	}
	
	/// <summary>
	/// Hides the button once the popup opens; RefreshRewardButton shows it again whenever a daily
	/// reward is available.
	/// </summary>
	private void HandleRewardButtonClick( GameObject sender )
	{
		Manager.DailyRewardManager.ShowDailyRewardPopup();
		this.rewardButton.gameObject.SetActiveRecursively(false);
	}

    /// <summary>
    /// Callback for the one-time announcement banner; no response needs any action.
    /// </summary>
    private void OnClickBannerPopup(PopupResponse response)
    {
        switch (response)
        {
            case PopupResponse.Confirm:
                break;
            case PopupResponse.Cancel:
                break;
            case PopupResponse.Close:
                break;
        }
    }

    /// <summary>
    /// Escape closes the top popup first and only goes back a scene when no popup is showing.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            PopupManager popupManager = Manager.PopupManager;
            if (popupManager.IsShowing)
            {
                popupManager.HideLastPopup();
            }
            else
            {
                Manager.SceneManager.OnClickBack();
            }
        }
    }
	
	/// <summary>
	/// Forces PVE mode, then points the profile at the last dungeon and stage reached before the
	/// map is built.
	/// </summary>
	private void Init()
	{
		Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVE;

		this.mapPanelTran = this.transform;
		
		this.lastDungeon = this.userProfile.GetLastDungeon();
		this.lastStage = this.userProfile.GetLastStage(this.lastDungeon);
		
		// When the profile was left on the bonus-stage dungeon, it is reloaded before the current
		// dungeon and stage are overwritten.
		if( this.userProfile.CurrentDungeon == LevelConfiguration.DUNGEON_BOUNS_STAGE )
		{
			Manager.UserProfileManager.ReloadUserProfile();
		}
		
		this.userProfile.CurrentDungeon = this.lastDungeon;
		this.userProfile.CurrentStage = this.lastStage;
		
		Definition dungeonSetting = this.config.getDungeonSetting(this.userProfile.CurrentDungeon);
		
		// Computed before the clamp below, so a last stage of 21 still gives the level of stage
		// 21, while CurrentStage becomes 20.
		this.currentPoint = this.config.GetStageLevel(this.userProfile.CurrentDungeon , this.userProfile.CurrentStage);
		
		if( this.lastStage > 20 ) {
			if(dungeonSetting.AttributeMap["ComingSoon"] != null) {
				this.comingSoon = bool.Parse(dungeonSetting.GetAttributeValue("ComingSoon"));
			}
			this.lastStage = 20;
			this.userProfile.CurrentStage = this.lastStage;
		}
		
		// Must be set before CreateMap, because DrawExtraStage iterates it.
		drawExtraStages = Manager.DungeonConfig.ExtraStages;
		
		this.CreateMap(userProfile.CurrentDungeon);
	}

	// Use this for initialization
	void Start () {
		Init();
		
		Debug.Log("currentPoint - "+currentPoint);
		this.currentPointSP = pointList[currentPoint-1];
		
		MovePanelToPoint(this.currentPointSP.transform.localPosition.y);
		
		// Animates only while currentPoint is below 60 and the point count saved at the last
		// finished animation is smaller than the count now. For example, LastMapPoint 7 and 8
		// points means one new point to reveal.
		if(this.currentPoint < 60 && userProfile.LastMapPoint < pointList.Count)
		{
			//time to animated;
			NewStageAnimation();
		}else{
			NewStageAnimationFinshed();
		}

		RefreshRewardButton();
				
		// Refresh Free Coins button.
		if(!Manager.M2Wrapper.HasOffers())
		{
			this.freeCoinsBtn.enabled = false;
			this.freeCoinsLabel.enabled = false;
			
			this.freeCoinsBtn.transform.parent.parent.collider.enabled = false;
		}
		
		// The flag is set right after the popup is shown, so the announcement appears once.
		if(!this.userProfileMgr.isWatchedBounsStageAnnounce)
		{
			System.Collections.Hashtable attribute = new System.Collections.Hashtable();
			attribute.Add("bannerImgName", "icon_popup_BS");
			attribute.Add("ImgTitle", Localization.instance.Get("txt_ExAnnounceTitle"));
			attribute.Add("Message", Localization.instance.Get("txt_ExAnnounceContent"));
			attribute.Add("CloseButtonVisible","True");
			string childIndex = ((int)PopupType.Banner).ToString();
			Definition popupOBJ = new Definition(childIndex);
			popupOBJ.AttributeMap = attribute;
			Manager.PopupManager.ShowPopup(OnClickBannerPopup, popupOBJ);
			this.userProfileMgr.isWatchedBounsStageAnnounce= true;
		}
	}
	
	/// <summary>
	/// Scrolls so that the point's y lands at zero in the panel's parent space, clamped to the
	/// panel range. Example: with the panel at y 400 and the point at 200, moveY is -600, which is
	/// limited to 360-400 = -40, so the panel stops at 360. With the point at -1000, moveY is 600,
	/// which is within the 1790-400 = 1390 limit.
	/// </summary>
	private void MovePanelToPoint(float pointY) {
		float diff = this.mapDraggablePanel.transform.localPosition.y;
		
		float moveY = -(diff + pointY);
		if(moveY > 0) moveY = Mathf.Min(moveY, MAP_PANEL_MAX_Y - diff);
		if(moveY < 0) moveY = Mathf.Max(moveY, MAP_PANEL_START_Y - diff);
		
		this.mapDraggablePanel.MoveRelative(new Vector3(0, moveY, 0));
	}
	
	/// <summary>
	/// Runs on both pause and resume, so the reward button matches the current reward state when
	/// the app returns.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		RefreshRewardButton();
	}
	
	/// <summary>
	/// Shows the button and runs its scale and alpha tweens only while a daily reward is available.
	/// </summary>
	private void RefreshRewardButton()
	{
		bool hasDailyReward = Manager.DailyRewardManager.HasDailyReward();
		this.rewardButton.gameObject.SetActiveRecursively( hasDailyReward );
		
		TweenScale tween = this.rewardButton.GetComponent<TweenScale>();
		if( tween != null )
		{
			tween.enabled = hasDailyReward;
		}
		
		TweenAlpha alphaTween = this.rewardButton.GetComponentInChildren<TweenAlpha>();
		if( alphaTween != null )
		{
			alphaTween.enabled = hasDailyReward;
		}
	}

	#region Animation
	/// <summary>
	/// Hides the current point, grows the line leading to it, then fades the point in. The 1.5 s
	/// delay matches the line tween's 1 s delay plus 0.5 s duration; without a previous point, the
	/// fade starts after 0.5 s.
	/// </summary>
	private void NewStageAnimation() {
		this.currentPointSP.target.alpha = 0;
		this.currentPointSP.lable.enabled = false;
		
		if(lastPointSP != null && lastLineSP!=null)
		{
			StartLineAnimation(lastLineSP);
		}
		
		this.currentPointSP.target.spriteName = POINT_CURRENT;
		this.currentPointSP.normalSprite = POINT_CURRENT;
		this.currentPointSP.pressedSprite = POINT_CURRENT;
		this.currentPointSP.hoverSprite = POINT_CURRENT;
		
		TweenColor ncol = this.currentPointSP.target.gameObject.AddComponent<TweenColor>();
		ncol.from = new Vector4(1,1,1,0);
		ncol.to = Vector4.one;
		ncol.delay = lastPointSP == null ? 0.5f : 1.5f;
		ncol.duration = 0.5f;
		ncol.method = UITweener.Method.EaseInOut;
		ncol.style = UITweener.Style.Once;
		ncol.eventReceiver = gameObject;
		// The finish callback is found by method name, so renaming NewStageAnimationFinshed would
		// silently stop it.
		ncol.callWhenFinished = "NewStageAnimationFinshed";
		ncol.Reset();
	}
	
	/// <summary>
	/// Saving the point count stops the reveal from replaying on the next visit. A dungeon newer
	/// than the last recorded unlock notification takes priority over the rating popup.
	/// </summary>
	private void NewStageAnimationFinshed() {
		userProfile.LastMapPoint = pointList.Count;
		this.currentPointSP.lable.enabled = true;
		Debug.Log("lastDungeon:" + lastDungeon + " UnlockNotif:" + userProfile.UnlockNotificationDungeon);
		if(lastDungeon > userProfile.UnlockNotificationDungeon)
		{
			ShowNewDungeonMessage();
		}else{
			//maybe ask player to rate new at new stage!
			this.DisplayRatingPopup();
		}
	}
	
	#endregion
	#region UnlockDungeon
	/// <summary>
	/// The notified dungeon is saved only when it is not marked coming soon, so for such a dungeon
	/// the check repeats on later visits.
	/// </summary>
	private void ShowNewDungeonMessage()
	{
		Localization localization = Localization.instance;
		if (this.comingSoon == false) {
			userProfile.UnlockNotificationDungeon = lastDungeon;	
            userProfile.SaveUserProfile ( );
		}
	}
	
	public void ConfirmUnlockDungeon(PopupResponse response)
	{
	}
	
	private void LoadNextDungeon(int nextDungeon)
	{
	}
	#endregion
	
	#region Event
	public void FreeGemPressed()
	{
		Debug.Log("on FreeGemPressed!!!");
		Manager.M2Wrapper.ShowOffers();
	}
	#endregion
	#region Test
	public bool showLevels = false;
	public bool canSelectLevel = false;
	
	private int lastTouchLevel = -1;
	/// <summary>
	/// Debug overlay: buttons for dumping point positions, rebuilding lines, and a grid of level
	/// buttons that set and save the current dungeon and stage.
	/// </summary>
	private void OnGUI2() {
		string toggleBtnLabel;
		if(showLevels == false) toggleBtnLabel = "Shows Levels";
		else toggleBtnLabel = "Hide Levels";
		
		if( GUI.Button( new Rect( 150, 10, 150, 30 ), "PointPos" ) )
		{
			PrintPos();
		}
		
		if( GUI.Button( new Rect( 300, 10, 150, 30 ), "ResetLine" ) )
		{
			ResetLine();
		}
		
		if(GUI.Button(new Rect(Screen.width/2 + 10, 10, 150, 30), toggleBtnLabel)) 
		{
			showLevels = !showLevels;
		}
		
		if( !showLevels )
		{
			return;
		}
		
		// The grid is 10 buttons wide at a 45 px pitch, centred: x starts at half the screen width
		// minus 225.
		Vector2 offset = new Vector2(Screen.width/2 - 45 * 5, 50);
		
		GUI.Label( new Rect(110, 10, 200, 20), "Dungeon :" + (userProfile.CurrentDungeon + 1));
		if(userProfileMgr != null && userProfileMgr.GetSelectedHero()!=null)
		{
		    GUI.Label( new Rect(Screen.width - 150, 10, 200,20), "Selected Hero:" + userProfileMgr.GetSelectedHero() );
		}
		
		if(lastTouchLevel != -1)
		{
			GUI.Label( new Rect(Screen.width/2 - 150, 10, 150, 40), "Confirm to level " + lastTouchLevel + "?\ntap again to confirm");
		}
		this.totalLevel = Manager.LevelConfig.DefParser.GetTotalChildren();
		//note. as we know the dimenstion is 10 x 2 , so i don't write that as computable way.
		int n = 0;
		int dungeons = Manager.DungeonConfig.GetTotalDungeons();
		for(int i = 0; i < dungeons; i++)
		{
			Definition dungeonDef = Manager.DungeonConfig.getDungeonSetting(i + 1);
			
			Definition levelConfig = dungeonDef.ChildObjectMap["levelConfig"] as Definition;
			if(levelConfig != null)
			{
				n = 0;
				// Stage keys run "1" to the attribute count. Each dungeon takes two rows (i * 2),
				// and n / 10 picks the row within them.
				for(int stageLevel = 1; stageLevel < levelConfig.AttributeMap.Keys.Count + 1; stageLevel++)
				{
					int mLevel = int.Parse(levelConfig.AttributeMap[stageLevel.ToString()] as string);
					if( GUI.Button( new Rect( offset.x + 45 * (n % 10), offset.y + 45 * (n / 10 + i * 2), 40, 40), "Lv " + mLevel ) )
					{
						userProfile.CurrentDungeon = i + 1;
						userProfile.CurrentStage = stageLevel;
						lastTouchLevel = mLevel;
						userProfileMgr.GetSelectedProfile().SaveUserProfile();
					}
					n++;
				}
			}
		}
		
		// Extra-stage buttons start below every dungeon's two rows.
		offset.y += 45 * (dungeons*2);
		n = 0;
		foreach(KeyValuePair<int, KeyValuePair<Definition, string>> level in drawExtraStages)
		{
			string key = level.Value.Key.Key;
			if( GUI.Button( new Rect( offset.x + 45 * (n % 10), offset.y + 45 * (n / 10), 40, 40), "Lv " + key ) )
			{
				userProfile.CurrentDungeon = LevelConfiguration.DUNGEON_BOUNS_STAGE;
				// The stage number is parsed from the key's characters after the first six.
				userProfile.CurrentStage = int.Parse(key.Substring(6));
				
				userProfile.LoadPresetUserProfile(userProfile.CurrentDungeon , userProfile.CurrentStage);
			}
			n++;
		}
	}
	#endregion
	
	#region RatingFunction
	/// <summary>
	/// Skipped entirely for the "Others" store or when the percentage has dropped to zero.
	/// Otherwise it may show only at stage levels 5, 10 and 15, each time with probability
	/// RatingPopupPercentage.
	/// </summary>
	private void DisplayRatingPopup()
	{
		UserProfileManager userProfileManager = Manager.UserProfileManager;

		if (Manager.CurrentStore == System.Enum.GetName ( typeof(Manager.Store) , Manager.Store.Others ) )
		{
			return;
		}
		
		if(userProfileManager.RatingPopupPercentage == 0)
		{
			return;
		}
		UserProfile userProfile = userProfileManager.GetSelectedProfile();
		int level = Manager.DungeonConfig.GetStageLevel(userProfile.CurrentDungeon , userProfile.CurrentStage);
		
		Localization localization = Localization.instance;
		Debug.Log("DisplayRatingPopup - "+userProfileManager.RatingPopupPercentage);
		Debug.Log("DisplayRatingPopup - "+level);
		switch(level)
		{
		case 5:
		case 10:
		case 15:
			float random = UnityEngine.Random.Range(0f,1.0f);
			if(random < userProfileManager.RatingPopupPercentage)
			{
				Debug.Log("DisplayRatingPopup - Popup");
				System.Collections.Hashtable attribute = new System.Collections.Hashtable();
				attribute.Add("Title", " ");
				attribute.Add("Message", localization.Get("txt_askRatingMsg"));
				attribute.Add("OKButtonLabel", " ");
				attribute.Add("CancelButtonLabel", " ");
				attribute.Add("CloseButtonVisible", "false");
				attribute.Add("PopupIcon", "icon_caution");
				string childIndex = ((int)PopupType.Massage).ToString();
				Definition popupOBJ = new Definition(childIndex);
				popupOBJ.AttributeMap = attribute;
				Manager.PopupManager.ShowPopup(this.PressRatingPopup, popupOBJ);
			}
			break;
		}
	}
	
	/// <summary>
	/// Confirm turns the popup off for good and opens the store listing; on the Google store, the
	/// device language is appended unless it is "en". Cancel and Close halve the chance and drop it
	/// to zero below 0.25. From 1.0, that gives 0.5, then 0.25, then 0.
	/// </summary>
	public void PressRatingPopup(PopupResponse response)
	{
		UserProfileManager userProfileManager = Manager.UserProfileManager;
		switch (response)
		{
			case PopupResponse.Confirm:
				userProfileManager.RatingPopupPercentage = 0;
				
				if (Manager.CurrentStore == System.Enum.GetName ( typeof(Manager.Store) , Manager.Store.Google ) )
				{
					string languageCode = LocaleManager.DeviceLocale();
					if(languageCode == "en")
					{
						Application.OpenURL( "market://details?id=com.example.thor&reviewId=0");
					}else{
						Application.OpenURL( "market://details?id=com.example.thor&reviewId=0&hl=" + languageCode);
					}
				}
				else
				{
					Application.OpenURL( "http://www.amazon.com/gp/mas/dl/android?p=com.example.thor");
				}
			break;
			
			case PopupResponse.Cancel:
			case PopupResponse.Close:
				UserProfile userProfile = userProfileManager.GetSelectedProfile();
				//set lower percentage.
				userProfileManager.RatingPopupPercentage = userProfileManager.RatingPopupPercentage * 0.5f;
				if(userProfileManager.RatingPopupPercentage < 0.25f)
				{
					userProfileManager.RatingPopupPercentage = 0;
				}
				break;
		}
	}
	#endregion
	
	
	/// <summary>
	/// Expects currentPoint of at least 1, since it indexes pointList[currentPoint-1]. Old points
	/// and lines are destroyed first, so the map can be rebuilt.
	/// </summary>
	public void CreateMap( int dungeonID ) {
		
		if(pointList.Count > 0) {
			foreach(UIEnhancedImageButton point in pointList) 
			{
				Destroy(point.gameObject);
			}
			pointList.Clear();
			Debug.Log("Clear :pointList");
		}
		
		if(lineList.Count > 0) {
			foreach(UISprite line in lineList) 
			{
				Destroy(line.gameObject);
			}
			lineList.Clear();
			Debug.Log("Clear :lineList");
		}
		
		
		bool finish = false;
		
		int stageInfoIndex = 0;
		//Get Current dungeon setting
		while(!finish) {
			Definition dungeonSetting = config.GetStagePointDefinition(stageInfoIndex+1);
			
			for(int j = 0; j < dungeonSetting.AttributeMap.Count; j++){
				string pointName = Manager.DungeonConfig.GetStageLevel(stageInfoIndex+1,j+1).ToString();
				string posArray = dungeonSetting.AttributeMap[(j+1).ToString()] as string;
				
				// Stages with no position are skipped and get no point.
				if(string.IsNullOrEmpty(posArray)) {
					continue;
				}
				
				UIEnhancedImageButton point = CreatePoint(pointName, (j+1).ToString(), posArray, canSelectLevel);
				pointList.Add(point);
				
				if(pointList.Count>=currentPoint) {
					finish = true;
					break;
				}
				
				// Extra stages keyed to the count just reached are attached to the point just
				// added. The break above means the current point never gets one.
				DrawExtraStage(pointList.Count);
			}
			stageInfoIndex ++;
		}
		
		this.currentPointSP = pointList[currentPoint-1];
		this.currentPointSP.target.spriteName = POINT_CURRENT;
		this.currentPointSP.normalSprite = POINT_CURRENT;
		this.currentPointSP.pressedSprite = POINT_CURRENT;
		this.currentPointSP.hoverSprite = POINT_CURRENT;
		this.currentPointSP.target.MakePixelPerfect();
		
		if(pointList.Count>1) {
			// With the count equal to currentPoint, this is the point just before the current one.
			this.lastPointSP = pointList[currentPoint-2];
		}
		
		// n points give n-1 lines, the last one ending at the current point.
		for(int i=0; i<pointList.Count-1; i++) {
			UISprite line = CreateLine(i, pointList[i].transform.localPosition, pointList[i+1].transform.localPosition);
			lineList.Add(line);
		}
		if(lineList.Count > 0) {
			this.lastLineSP = lineList[lineList.Count - 1];
		}
	}

	/// <summary>
	/// For each extra stage keyed to this point count, adds a clickable point with the stage's icon
	/// and a line from pointList[level-1] to it. When the next regular point is the current one,
	/// the line and icon are animated in.
	/// </summary>
	private void DrawExtraStage(int level) {
		foreach(KeyValuePair<int, KeyValuePair<Definition, string>> extraStage in this.drawExtraStages) {
			if(extraStage.Key == level) {
				KeyValuePair<Definition, string> level_drawPos = extraStage.Value;
				string name = ((Definition)level_drawPos.Key.ChildObjectMap["level_setting"]).GetAttributeValue("name");
				name = string.Empty;
				string drawPos = level_drawPos.Value;
				UIEnhancedImageButton point = CreatePoint(name, level_drawPos.Key.Key, drawPos, true);
				point.target.spriteName = ((Definition)level_drawPos.Key.ChildObjectMap["level_setting"]).GetAttributeValue("icon");
				point.normalSprite = point.target.spriteName;
				point.pressedSprite = point.target.spriteName;
				point.hoverSprite = point.target.spriteName;
				point.target.MakePixelPerfect();
				point.target.transform.localPosition = Vector3.zero;
				
				point.collider.enabled = true;
				point.target.GetComponent<TweenPosition>().enabled = true;
				
				UISprite line = CreateLine(level, pointList[level - 1].transform.localPosition, point.transform.localPosition);
				
				if(level + 1 == this.currentPoint) {
					StartLineAnimation(line);
					TweenColor ncol = point.target.gameObject.AddComponent<TweenColor>();
					ncol.from = new Vector4(1,1,1,0);
					ncol.to = Vector4.one;
					ncol.delay = point == null ? 0.5f : 1.5f;
					ncol.duration = 0.5f;
					ncol.method = UITweener.Method.EaseInOut;
					ncol.style = UITweener.Style.Once;
					ncol.Reset();
				}
			}
		}
	}
	
	/// <summary>
	/// Instantiates a point under pointGroup with the past-stage sprite and a disabled collider. It
	/// parses an "x,y" position, so "120,-340" gives (120, -340, 0); any other form keeps the
	/// prefab position. The key goes to MapPoint, and clicks are wired only when allowClick is
	/// true.
	/// </summary>
	private UIEnhancedImageButton CreatePoint( string name , string key , string drawPos , bool allowClick ) {
		UIEnhancedImageButton point = NGUITools.AddChild(this.pointGroup ,	this.pointPrefabs).GetComponent<UIEnhancedImageButton>();
		point.name = "MapPoint-" + name;
		point.lable.text = string.Empty + name;
		point.collider.enabled = false;
		point.lable.enabled = true;
		
		point.target.spriteName = POINT_PAST;
		point.normalSprite = POINT_PAST;
		point.pressedSprite = POINT_PAST;
		point.hoverSprite = POINT_PAST;
		point.target.MakePixelPerfect();
		
		point.transform.localScale = Vector3.one;
		point.target.MakePixelPerfect();
		
		string[] posStr = drawPos.Split(',');
		if(posStr.Length == 2) {
			point.transform.localPosition = new Vector3(float.Parse(posStr[0]), float.Parse(posStr[1]), 0);
		}
		point.target.depth = 2;
		
		MapPoint mappoint = point.GetComponent<MapPoint>();
		
		if (mappoint != null) {
			mappoint.PointKey = key;
		}
		
		if( allowClick )
		{
			point.collider.enabled = allowClick;
			
			UIButtonEventDispatcher pointButtonDispatcher = point.GetComponent<UIButtonEventDispatcher>();
			pointButtonDispatcher.ClickHandler += this.HandleMapPointClick;
		}
		
		return point;
	}
	
	/// <summary>
	/// Recomputes every line from the current point positions with the same math as CreateLine. It
	/// needs lineList to hold at least pointList.Count-1 lines.
	/// </summary>
	public void ResetLine() {
		for(int i=0; i<pointList.Count-1; i++) {
			UISprite line = lineList[i];
			line.pivot = UIWidget.Pivot.Left;
			
			line.cachedTransform.localPosition = pointList[i].transform.localPosition;
			
			float distance = Vector3.Distance(pointList[i].transform.localPosition, pointList[i+1].transform.localPosition);
			
			line.cachedTransform.localScale = new Vector3(distance, 10, 1);
			
			float x = pointList[i+1].transform.localPosition.x - pointList[i].transform.localPosition.x;
			float y = pointList[i+1].transform.localPosition.y - pointList[i].transform.localPosition.y;
			float rotateZ = Mathf.Atan2(y, x) * Mathf.Rad2Deg;
			line.cachedTransform.localRotation = Quaternion.Euler(new Vector3(0,0,rotateZ));
		}
	}
	
	/// <summary>
	/// A left pivot at fromPosition lets the x scale stretch the sprite toward toPosition. Example:
	/// from (0,0) to (30,40) gives scale (50,10,1) and a rotation of about 53.13 degrees.
	/// </summary>
	private UISprite CreateLine( int index , Vector3 fromPosition, Vector3 toPosition ) {
		UISprite line = NGUITools.AddChild(this.lineGroup ,	this.linePrefabs).GetComponent<UISprite>();
		line.name = "MapLine" + index;
		line.pivot = UIWidget.Pivot.Left;
		
		line.cachedTransform.localPosition = fromPosition;
		
		float distance = Vector3.Distance(fromPosition, toPosition);
		
		line.cachedTransform.localScale = new Vector3(distance, 10, 1);
		
		float x = toPosition.x - fromPosition.x;
		float y = toPosition.y - fromPosition.y;
		float rotateZ = Mathf.Atan2(y, x) * Mathf.Rad2Deg;
		line.cachedTransform.localRotation = Quaternion.Euler(new Vector3(0,0,rotateZ));
		
		line.depth = 0;

		return line;
	}
	
	/// <summary>
	/// The tween's end value is read from the line's current scale, so the line must already have
	/// its final length when this is called.
	/// </summary>
	public void StartLineAnimation(UISprite line) {
		TweenScale tween = line.gameObject.AddComponent<TweenScale>();
		
		tween.from = new Vector3(0,10,1);
		tween.to = line.cachedTransform.localScale;
		tween.delay = 1;
		tween.duration = 0.5f;
		tween.method = UITweener.Method.EaseInOut;
		tween.style = UITweener.Style.Once;
		tween.Reset();
	}
		
	/// <summary>
	/// Scrolls to the tapped point. A bonus-stage key switches the profile to that stage, loads its
	/// preset profile and continues to the next scene.
	/// </summary>
	private void HandleMapPointClick( GameObject sender )
	{
		MovePanelToPoint(sender.transform.localPosition.y);

		MapPoint mapPoint = sender.GetComponent<MapPoint>();
		if (mapPoint != null && Manager.LevelConfig.IsBounsStage(mapPoint.PointKey))
		{
			userProfile.CurrentDungeon = LevelConfiguration.DUNGEON_BOUNS_STAGE;
			userProfile.CurrentStage = int.Parse(mapPoint.PointKey.Substring(6));
			
			userProfile.LoadPresetUserProfile(userProfile.CurrentDungeon , userProfile.CurrentStage);
			Manager.SceneManager.OnClickContinue();
		}
		
		Debug.Log("HandleMapPointClick level key : " + mapPoint.PointKey );
	}
	
	public void PrintPos() {
		string pos = "<object name=\"pointPositions\" id=\"1\">\n";
		
		for(int i = 0; i < pointList.Count; i++) 
		{
			// Attribute names restart at 1 every 20 points: i = 20 gives 20 + 1 - 20 = 1.
			// Coordinates are floored.
			pos += "\t<attribute name=\"" + (i + 1 - i / 20 * 20) + "\" value=\"" + Mathf.FloorToInt(pointList[i].transform.localPosition.x) + "," + Mathf.FloorToInt(pointList[i].transform.localPosition.y) + "\" />\n";
		}
		pos += "</object>";
		
		Debug.Log("level postion config for dungeon" + userProfile.CurrentDungeon.ToString("000") + " :\n" + pos);
	}
	
}
