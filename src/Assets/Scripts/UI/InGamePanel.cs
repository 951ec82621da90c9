/*
 * Runs the in-game HUD. Start reads the selected profile to set the hero icons, the countdown
 * label, the buff icons and the summon sounds, and it can queue an animated banner; Update keeps
 * the countdown text current. A banner is a list of tween codes that StageLabelNextStep walks
 * through, and each tween's finish callback calls it again, so one call starts a chain that runs
 * until the step index passes the end of the list. Start, StartInGameEffect and
 * TiggerCriticalWaveEffect differ only in the codes and per-step texts they queue, and all of them
 * share messageLabelStep, messageSequence and the two dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class InGamePanel : MonoBehaviour
{
	[SerializeField] UISprite heroIcon;
	[SerializeField] GameObject heroLife;
	[SerializeField] GameObject enemyLife;
	[SerializeField] UISprite enemyHeroIcon;
	[SerializeField] UISprite iconPrefab;
	[SerializeField] UISprite buffItemBg;
	[SerializeField] Transform buffParent;
	[SerializeField] UILabel timeLeftLabel;
	[SerializeField] UILabel messageLabel;
	[SerializeField] ItemManager itemManager;
	[SerializeField] GameTimer gameTimer;
	[SerializeField] LevelManager levelManager;
	[SerializeField] WaveResolver waveResolver;
	[SerializeField] GameObject summonEffect;
	/// <summary>
	/// Holds one summon sound per army key, filled by PreloadSummonSound; a value is null when no
	/// clip was found.
	/// </summary>
	Dictionary<string, AudioClip> summonSFX;
	/// <summary>
	/// Inactive template made once in Start; AddSummonEffect clones it and activates the clone.
	/// </summary>
	GameObject effectClone;
	Localization loc;
	
	/// <summary>
	/// Keys into the text and scale dictionaries are these prefixes plus the two-digit step index,
	/// so step 3 gives "label03".
	/// </summary>
	const string KEY_MESSAGE_LABEL = "label";
	const string KEY_MESSAGE_SCALE = "scale";
	/// <summary>
	/// This is the label scale at rest; the fade-out step grows it to MESSAGE_TO_SCALE.
	/// </summary>
	const float MESSAGE_INIT_SCALE = 50.0f;
	const float MESSAGE_TO_SCALE = 120.0f;
	
	/// <summary>
	/// Both lists are made of the TWEEN_ codes below. The default list slides in, waits, then fades
	/// while growing. The fade list slides in, waits, pulses out and back in, then leaves to the
	/// right.
	/// </summary>
	int[] defaultAnimationSequence = new int[] { 0, 1, 2, 3 };
	int[] fadeAnimationSequence = new int[] { 0, 1, 2, 4, 5, 6 };
	const int TWEEN_WAIT_LEFT_SCREEN = 0;
	const int TWEEN_TRANSLATE_RIGHT = 1;
	const int TWEEN_WAIT_AT_CENTER = 2;
	const int TWEEN_FADE_OUT = 3;
	const int TWEEN_FADE_OUT_AT_CENTER = 4;
	const int TWEEN_FADE_IN_AT_CENTER = 5;
	const int TWEEN_TRANSLATE_RIGHT_OUT_SCREEN = 6;
	
	/// <summary>
	/// 0 is the start banner, 1 the stage banner and 2 the wave warning; FadingEffectCallback acts
	/// only on 0.
	/// </summary>
	int effectID = 0;
	List<int> messageSequence;
	Dictionary<string, string> messageTextSequence;
	Dictionary<string, Vector3> messageSequenceScale;
	TweenPosition msgLabelTweenPos;
	TweenColor msgLabelTweenColor;
	/// <summary>
	/// Index into messageSequence of the next step to run.
	/// </summary>
	int messageLabelStep;
	UserProfile userProfile;
	
	int currentDungeon = 0, currentStage = 0;
	bool bossStage = false;
	
	public GameObject EnemyLife
	{
		get
		{
			return this.enemyLife;
		}
		set
		{
			this.enemyLife = value;
		}
	}
	
	public GameObject HeroLife
	{
		get
		{
			return this.heroLife;
		}
		set
		{
			this.heroLife = value;
		}
	}

	public void Start()
	{
		loc = Localization.instance;
		userProfile = Manager.UserProfileManager.GetSelectedProfile();
		ArmyUnitConfiguration config = Manager.ArmyUnitConfig;
		string heroKey = userProfile.IngameHeroKey;
		currentDungeon = userProfile.CurrentDungeon;
		currentStage = userProfile.CurrentStage;
		
		// A boss stage is one whose index has reached the dungeon's stage count, for example stage
		// 5 of 5 stages; the bonus dungeon never counts as one.
		if( currentDungeon != LevelConfiguration.DUNGEON_BOUNS_STAGE ) {
			int stageSize = Manager.DungeonConfig.GetTotalStages(currentDungeon);
			bossStage = (currentStage >= stageSize);
		} else {
			bossStage = false;
		}
		
		Definition heroDef = config.GetDefinitionByInternalKey(heroKey);
		
		if( heroIcon != null ) {
			heroIcon.spriteName = heroDef.GetAttributeValue("playerIcon");
			heroIcon.MakePixelPerfect();
		}
		
		if( effectClone == null ) {
			effectClone = Instantiate(summonEffect, Vector3.zero, Quaternion.identity) as GameObject;
			effectClone.SetActiveRecursively(false);
		}
		
		PreloadSummonSound();
		
		switch( userProfile.GameMode ) {
			case GamePlayMode.PVE:
				if( enemyLife != null ) {
					enemyLife.SetActiveRecursively(false);
				}
				
				// When there is no time limit, the label's parent is hidden instead of showing a
				// countdown.
				if( timeLeftLabel != null && this.levelManager.PlayerWinLose == PlayerWinLose.Normal ) {
					if( gameTimer.TimeLimit > 0 ) {
						timeLeftLabel.text = FormatTime(this.gameTimer.TimeLimit - this.gameTimer.GetTimeBaseOnSecond());
					}
					else {
						this.timeLeftLabel.text = string.Empty;
						this.timeLeftLabel.transform.parent.gameObject.SetActiveRecursively(false);
					}
				}
				
				if( this.waveResolver != null ) {
					// Wave warnings are hooked up only in PVE.
					this.waveResolver.criticalWaveHandler += new CriticalWaveEvent(this.TiggerCriticalWaveEffect);
				}
				
				// The start voice line is skipped while the tutorial is active.
				if( !Manager.UserProfileManager.ActiveTutorial ) {
					PlayStartVO();
				}
				
				break;
			case GamePlayMode.PVP:
			case GamePlayMode.FakePVP:
				heroDef = config.GetDefinitionByInternalKey( Manager.UserProfileManager.EnemyProfile.HeroKey );
				this.enemyHeroIcon.spriteName = heroDef.GetAttributeValue("playerIcon");
				this.enemyHeroIcon.MakePixelPerfect();
				// PVP swaps the serialized timer for the one on the scene object named Timer.
				this.gameTimer = GameObject.Find("Timer").GetComponent<GameTimer>();
				this.timeLeftLabel.text = FormatTime(this.gameTimer.TimeLimit - this.gameTimer.GetTimeBaseOnSecond());
				break;
		}
		// show items
		if( this.itemManager != null && this.itemManager.ActivitedBuffKeys.Count > 0 ) {
			Definition def;
			UISprite itemSprite;
			int positionOffsetValue = 0;
			// Each buff with an icon gets a sprite under buffParent, placed 35 past the previous
			// one, so three icons land at x 0, 35 and 70.
			for( int i = 0; i < this.itemManager.ActivitedBuffKeys.Count; i++ ) {
				string key = this.itemManager.ActivitedBuffKeys[i];
				def = Manager.ItemConfig.GetDefinitionByInternalKey( key );
				if( def.AttributeMap["icon"] != null ) {
					itemSprite = Instantiate( iconPrefab ) as UISprite;
					itemSprite.spriteName = def.GetAttributeValue( "icon" );
					Transform trans = itemSprite.transform;
					trans.parent = this.buffParent;
					trans.localPosition = new Vector3( positionOffsetValue, 0, 0 );
					trans.localScale = new Vector3(50, 50, 1);
					positionOffsetValue += 35;
				}
			}
			// The background shows whenever any buff is active, even if none of them had an icon.
			this.buffItemBg.enabled = true;
		} else {
			this.buffItemBg.enabled = false;
		}
		
		// The start banner uses the fade list, whose pulse loops through FadingEffectCallback for
		// as long as PendingStartGame stays true.
		if( levelManager.PendingStartGame && this.messageLabel != null ) {
			effectID = 0;
			this.InitTweenEffect();
			messageSequence = new List<int>(fadeAnimationSequence);
			messageTextSequence = new Dictionary<string, string>();
			messageSequenceScale = new Dictionary<string, Vector3>();
			
			switch( userProfile.GameMode ) {
				case GamePlayMode.PVP:
				case GamePlayMode.FakePVP:
					// Remove takes a value, not an index. Count is 6 here, so this drops code 6,
					// the exit to the right, which FadingEffectCallback appends once the wait
					// ends. Step 0 shows the waiting text.
					messageSequence.Remove( messageSequence.Count );
					messageTextSequence.Add( KEY_MESSAGE_LABEL + ( 0 ).ToString("00"), loc.Get("txt_Waiting") );
					break;
			}
			this.StageLabelNextStep();
		}
		Debug.Log("Finish load InGamePanel ");
	}
	
	public void Update()
	{
		switch( userProfile.GameMode ) {
		case GamePlayMode.PVE:
			if( this.levelManager.PlayerWinLose == PlayerWinLose.Normal ) {
				// PVE clamps the time at zero and stops updating once the match is decided; PVP
				// updates every frame without a clamp.
				timeLeftLabel.text = FormatTime( Math.Max(0, this.gameTimer.TimeLimit - this.gameTimer.GetTimeBaseOnSecond()) );
			}
			break;
		case GamePlayMode.PVP:
		case GamePlayMode.FakePVP:
			this.timeLeftLabel.text = FormatTime( this.gameTimer.TimeLimit - this.gameTimer.GetTimeBaseOnSecond() );
			break;
		}
	}
	
	public void AddSummonEffect( Unit unit )
	{
		// The spawn point is the bottom centre of the body collider: its transform's local
		// position plus its centre, lowered by half its height, then converted to world space
		// through the unit's parent transform.
		BoxCollider unitCol = unit.BodyCollider;
		Transform unitTrans = unit.transform.parent;
		Vector2 pos = unitCol.transform.localPosition;
		Vector2 centerPos = unitCol.center;
		Vector2 sizePos = unitCol.size;
		centerPos = new Vector2( pos.x + centerPos.x, pos.y + centerPos.y - sizePos.y / 2 );
		centerPos = unitTrans.TransformPoint( centerPos );
		// z is one less than the unit's z but no more than 1, so a unit at z 5 gives 1 and a unit
		// at z 0 gives -1.
		Vector3 position = new Vector3( centerPos.x, centerPos.y, Mathf.Min(unit.UnitTransform.position.z - 1, 1) );
		// The sound plays only if a clip was preloaded for this summon key.
		if( summonSFX.ContainsKey( unit.SummonKey ) && ( summonSFX[unit.SummonKey] != null ) ) {
			Manager.Audio.Play( summonSFX[unit.SummonKey] );
		}
		GameObject effect = Instantiate( effectClone, position, Quaternion.identity ) as GameObject;
		effect.SetActiveRecursively(true);
	}
	
	void PlayStartVO()
	{
		string heroKey = Manager.UserProfileManager.GetSelectedProfile().IngameHeroKey;
		Definition heroDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(heroKey);
		try {
			if( heroDef != null && heroDef.AttributeMap.ContainsKey("StartVOCount")) {
				// Random.Range with ints excludes the max, so a count of 3 picks StartVO00 to
				// StartVO02; a bad count or a failed play is logged and not rethrown.
				int maxVO = int.Parse((string)(heroDef.AttributeMap["StartVOCount"]));
				string resourcePath = "Sound/VO/StartStage/" + heroDef.Key + "/StartVO" + UnityEngine.Random.Range( 0, maxVO ).ToString( "00" );
				AudioClip audioClip = Resources.Load(resourcePath) as AudioClip;
				Manager.Audio.Play(audioClip);
			}
		} catch ( Exception e ) {
			Debug.Log(e.Message);
		}
	}
	
	void PreloadSummonSound()
	{
		this.summonSFX = new Dictionary<string, AudioClip>();
		
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		List<string> armys = profile.SelectedSummonArmy;

		foreach(string key in armys) {
			// Locked slots hold the marker "Lock" and get no sound.
			if( key == "Lock")
				continue;
			
			Definition armyDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey( key );
			string summonSFXKey = key;
			// A SummonSFX attribute names another clip to use; otherwise the army key is the clip
			// name.
			if ( armyDef.AttributeMap.ContainsKey("SummonSFX") ) {
				summonSFXKey = (string)armyDef.AttributeMap[ "SummonSFX" ];
			}
			string resourcePath = "Sound/VO/SummonSfx/" + summonSFXKey;
			AudioClip audioClip = Resources.Load(resourcePath) as AudioClip;
			// Add throws if the same army key appears twice; a missing clip is stored as null.
			this.summonSFX.Add( key, audioClip );
		}
	}
	
	/// <summary>
	/// Queues the stage or ready banner after any steps already queued, or starts a fresh default
	/// list when none exists.
	/// </summary>
	void StartInGameEffect()
	{
		if( this.messageLabel != null ) {
			effectID = 1;
			int lines = 0;
			if( null != messageSequence ) {
				// Texts are keyed from Count + 1, so with 6 steps queued the stage text goes to
				// label07 and Fight to label10. With a fresh list, lines is 0, so the stage text
				// shows on step 0 and Fight on step 3, the fade-out.
				lines = this.messageSequence.Count + 1;
				for( int i = 0; i < defaultAnimationSequence.Length; i++ ) {
					this.messageSequence.Add( this.defaultAnimationSequence[i] );
				}
			} else {
				InitTweenEffect();
				messageSequence = new List<int>(this.defaultAnimationSequence);
			}
			// The new dictionaries drop any earlier texts, such as the waiting text.
			messageTextSequence = new Dictionary<string, string>();
			messageSequenceScale = new Dictionary<string, Vector3>();
			switch( userProfile.GameMode ) {
				case GamePlayMode.PVE:
					if( bossStage ) {
						messageTextSequence.Add( KEY_MESSAGE_LABEL + ( lines ).ToString("00"), loc.Get( "txt_BossStage" ) );
						// This red matches the red fade-out that StageLabelNextStep uses for boss
						// stages.
						messageLabel.color = Color.red;
					} else if( currentDungeon != LevelConfiguration.DUNGEON_BOUNS_STAGE ) {
						int level = Manager.DungeonConfig.GetStageLevel( currentDungeon, currentStage );
						messageTextSequence.Add(KEY_MESSAGE_LABEL + (lines).ToString("00"), loc.Get("txt_Stage") +" "+ (level));
					} else {
						messageTextSequence.Add(KEY_MESSAGE_LABEL + (lines).ToString("00"), loc.Get("txt_Stage"));
					}
					break;
				case GamePlayMode.PVP:
				case GamePlayMode.FakePVP:
					messageTextSequence.Add( KEY_MESSAGE_LABEL + ( lines ).ToString("00"), loc.Get("txt_Ready") );
					break;
			}
			messageTextSequence.Add( KEY_MESSAGE_LABEL + ( lines + 3 ).ToString("00"), loc.Get("txt_Fight") );
			this.StageLabelNextStep();
		}
		Debug.Log("Finish load InGamePanel.StartInGameEffect ");
	}
	
	/// <summary>
	/// Sets the step index back to 0 and makes sure the label has position, scale and color tweens.
	/// The position tween's finish calls StageLabelNextStep, and that callback is what chains the
	/// steps together.
	/// </summary>
	void InitTweenEffect()
	{
		messageLabelStep = 0;
		this.messageLabel.gameObject.active = true;
		msgLabelTweenPos = this.messageLabel.gameObject.GetComponent<TweenPosition>();
		if( msgLabelTweenPos == null ) {
			msgLabelTweenPos = this.messageLabel.gameObject.AddComponent<TweenPosition>();
		}
		TweenScale msgLabelTweenScale = this.messageLabel.gameObject.GetComponent<TweenScale>();
		if( msgLabelTweenScale == null ) {
			msgLabelTweenScale = this.messageLabel.gameObject.AddComponent<TweenScale>();
		}
		// The scale tween is disabled with from and to equal, so it leaves the size alone until
		// the fade-out step sets it up.
		msgLabelTweenScale.enabled = false;
		msgLabelTweenScale.from = Vector3.one * MESSAGE_INIT_SCALE;
		msgLabelTweenScale.to   = Vector3.one * MESSAGE_INIT_SCALE;
		msgLabelTweenColor = this.messageLabel.gameObject.GetComponent<TweenColor>();
		if( msgLabelTweenColor == null ) {
			msgLabelTweenColor = this.messageLabel.gameObject.AddComponent<TweenColor>();
		}
		
		msgLabelTweenPos.style = UITweener.Style.Once;
    	msgLabelTweenPos.method = UITweener.Method.EaseIn;
    	msgLabelTweenPos.eventReceiver = gameObject;
    	msgLabelTweenPos.callWhenFinished = "StageLabelNextStep";
		
		this.messageLabel.color = Color.white;
		this.messageLabel.transform.localScale = Vector3.one * MESSAGE_INIT_SCALE;
	}
	
	void TiggerCriticalWaveEffect( int criticalWave )
	{
		// Only the first critical wave shows the warning.
		if( criticalWave != 1 )
			return;
		
		InitTweenEffect();
		
		
		effectID = 2;
		messageSequence = new List<int>(defaultAnimationSequence);
		messageTextSequence = new Dictionary<string, string>();
		messageSequenceScale = new Dictionary<string, Vector3>();
		// InitTweenEffect set the step to 0, so these entries land on label00 and scale00.
		messageTextSequence.Add(KEY_MESSAGE_LABEL + (messageLabelStep).ToString("00"), loc.Get("txt_WaveWarning"));
		messageSequenceScale.Add(KEY_MESSAGE_SCALE + (messageLabelStep).ToString("00"), new Vector3(MESSAGE_INIT_SCALE, MESSAGE_INIT_SCALE, 0 ) );
		this.StageLabelNextStep();
	}

	string FormatTime( float second )
	{
		// The cast happens before the division, so 125.7 seconds becomes 125, which gives 2:05.
		int min = (int)second / 60;
		int sec = (int)second % 60;
		return min.ToString("0") + ":" + sec.ToString("00");
	}
	
	/// <summary>
	/// Finish callback of the fade-in step. While the game is still pending, it jumps back to step
	/// 3, the fade-out at centre in the fade list, so the pulse repeats. After that it appends the
	/// exit step and goes on.
	/// </summary>
	void FadingEffectCallback()
	{
		if( effectID == 0 ) {
			if( this.levelManager.PendingStartGame ) {
				messageLabelStep = 3;
			} else {
				messageSequence.Add(fadeAnimationSequence[fadeAnimationSequence.Length - 1]);
			}
			this.StageLabelNextStep();
		}
	}
	
	void StageLabelNextStep()
	{
		// An index past the end gives -1, which falls to default and returns without advancing,
		// and that ends the chain.
		int state = messageLabelStep > messageSequence.Count - 1 ? -1 : messageSequence[messageLabelStep];
		switch( state ) {
			case TWEEN_WAIT_LEFT_SCREEN:
				// In these positions, x -1700 is off screen to the left, 0 is the centre and 1700
				// is off screen to the right, all at y 400.
				msgLabelTweenPos.from = new Vector3( -1700, 400, 0 );
				msgLabelTweenPos.to   = new Vector3( -1700, 400, 0 );
				msgLabelTweenPos.duration = 0.5f;
				break;
			case TWEEN_TRANSLATE_RIGHT:
				msgLabelTweenPos.from = new Vector3( -1700, 400, 0 );
				msgLabelTweenPos.to   = new Vector3( 0, 400, 0 );
				msgLabelTweenPos.duration = 0.5f;
				break;
			case TWEEN_WAIT_AT_CENTER:
				msgLabelTweenPos.from = new Vector3( 0, 400, 0 );
				msgLabelTweenPos.to   = new Vector3( 0, 400, 0 );
				msgLabelTweenPos.duration = 1f;
				break;
			case TWEEN_FADE_OUT:
				// The color and scale tweens are set up while disabled, reset so they run from
				// their from values, then enabled together. The color tween's finish advances the
				// sequence.
				msgLabelTweenColor.enabled = false;
				msgLabelTweenColor.style = UITweener.Style.Once;
    			msgLabelTweenColor.method = UITweener.Method.EaseIn;
    			msgLabelTweenColor.eventReceiver = gameObject;
	    		msgLabelTweenColor.callWhenFinished = "StageLabelNextStep";
				// A boss banner fades from red and any other from white; both end at zero alpha.
				if( this.bossStage ) {
					msgLabelTweenColor.from = Color.red;
					msgLabelTweenColor.to = new Color( 1, 0, 0, 0 );
				} else {
					msgLabelTweenColor.from = Color.white;
					msgLabelTweenColor.to = new Color( 1, 1, 1, 0 );
				}
				msgLabelTweenColor.duration = 0.5f;
				TweenScale msgLabelTweenScale = this.messageLabel.gameObject.GetComponent<TweenScale>();
				msgLabelTweenScale.enabled = false;
				msgLabelTweenScale.style = UITweener.Style.Once;
    			msgLabelTweenScale.method = UITweener.Method.Linear;
				msgLabelTweenScale.from = Vector3.one * MESSAGE_INIT_SCALE;
				msgLabelTweenScale.to   = Vector3.one * MESSAGE_TO_SCALE;
				msgLabelTweenScale.duration = 0.5f;
				msgLabelTweenColor.Reset();
				msgLabelTweenScale.Reset();
				msgLabelTweenColor.enabled = true;
				msgLabelTweenScale.enabled = true;
				break;
			case TWEEN_FADE_OUT_AT_CENTER:
				msgLabelTweenColor.enabled = true;
				msgLabelTweenColor.style = UITweener.Style.Once;
    			msgLabelTweenColor.method = UITweener.Method.EaseIn;
    			msgLabelTweenColor.eventReceiver = gameObject;
	    		msgLabelTweenColor.callWhenFinished = "StageLabelNextStep";
				msgLabelTweenColor.from = new Color( 1, 1, 1, 1 );
				msgLabelTweenColor.to = new Color( 1, 1, 1, 0 );
				msgLabelTweenColor.duration = 1f;
				msgLabelTweenColor.Reset();
				break;
			case TWEEN_FADE_IN_AT_CENTER:
				msgLabelTweenColor.enabled = true;
				msgLabelTweenColor.style = UITweener.Style.Once;
    			msgLabelTweenColor.method = UITweener.Method.EaseIn;
    			msgLabelTweenColor.eventReceiver = gameObject;
	    		// The fade-in ends in FadingEffectCallback instead of the next step, which lets
	    		// the start banner loop.
	    		msgLabelTweenColor.callWhenFinished = "FadingEffectCallback";
				msgLabelTweenColor.from = new Color( 1, 1, 1, 0 );
				msgLabelTweenColor.to = new Color( 1, 1, 1, 1 );
				msgLabelTweenColor.duration = 1f;
				msgLabelTweenColor.Reset();
				break;
			case TWEEN_TRANSLATE_RIGHT_OUT_SCREEN:
				msgLabelTweenPos.from = new Vector3( 0, 400, 0 );
				msgLabelTweenPos.to   = new Vector3( 1700, 400, 0 );
				msgLabelTweenPos.duration = 0.5f;
				break;
			default:
				return;
		}
		// Text and scale change only if one was queued for this step index; otherwise the label
		// keeps its last values.
		string key = KEY_MESSAGE_LABEL + ( messageLabelStep ).ToString("00");
		if(messageTextSequence.ContainsKey(key)) {
			messageLabel.text = messageTextSequence[key];
		}
		key = KEY_MESSAGE_SCALE + ( messageLabelStep ).ToString("00");
		if(messageSequenceScale.ContainsKey(key)) {
			messageLabel.transform.localScale = messageSequenceScale[key];
		}
		// The step advances before the position tween restarts, so that tween's finish callback
		// reads the following step.
		this.messageLabelStep = this.messageLabelStep + 1;
		msgLabelTweenPos.Reset();
		msgLabelTweenPos.enabled = true;
	}
}
