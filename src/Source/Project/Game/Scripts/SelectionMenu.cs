/*
 * Shows the hero for the coming stage, plus the stage description in the bonus dungeon. When the
 * stage presets the hero as UserProfile or Config, the profile's hero model and icon appear at
 * once. For RandomSelect, a 3-second iTween countdown cycles random hero icons.
 * CompleteRandomCountDown then reveals the profile's hero and plays a sound effect. The Next
 * button stops the countdown and reveals at once.
 */
using UnityEngine;

/// <summary>
/// Control all the elements that use on the selection scene.
/// </summary>
public class SelectionMenu : MonoBehaviour
{
    private const float COUNT_DOWN_LIMIT = 3.0f;

    [SerializeField]
    private UILabel stageIntro;
	[SerializeField]
	private Transform[] heroModel;

	[SerializeField]
	private UISprite heroIcon;

	[SerializeField]
	private UISprite randonIcon;

	[SerializeField]
	private UILabel countDownMessage;

	[SerializeField]
	private UIButtonEventDispatcher nextButtonDispatcher;

	private UserProfile currentProfile;

	private AudioSource playingVO;

	/// <summary>
	/// Counts iTween update calls to throttle icon changes.
	/// </summary>
	private float timeCounter;

	private void Start()
	{
		countDownMessage.enabled = false;
		randonIcon.transform.parent.gameObject.SetActiveRecursively(false);

		currentProfile = Manager.UserProfileManager.GetSelectedProfile();
		LevelDefinition levelDef = Manager.LevelConfig.GetLevel(currentProfile.CurrentDungeon,currentProfile.CurrentStage);
        // The intro text is set only for the bonus dungeon and only when a label is assigned.
        if((currentProfile.CurrentDungeon == LevelConfiguration.DUNGEON_BOUNS_STAGE) && stageIntro) {
            stageIntro.text = Localization.instance.Get(levelDef.LevelSetting["desc"]);
        }
		Preset type;
		// A stage without a "hero" preset shows no model and never starts the countdown.
		if (levelDef.PresetType.TryGetValue("hero", out type))
		{
			if (type == Preset.UserProfile ||
				type == Preset.Config)
			{
				ShowHeroModel(currentProfile.IngameHeroKey);
			}
			else if (type == Preset.RandomSelect)
			{
				iTween.ValueTo(gameObject, iTween.Hash("from", COUNT_DOWN_LIMIT,
													"to", 0,
													"speed",1,
													"time", COUNT_DOWN_LIMIT,
													"easetype", iTween.EaseType.linear,
													"onupdate", "UpdateCountDown",
													"oncomplete", "CompleteRandomCountDown")
								);

				countDownMessage.text = COUNT_DOWN_LIMIT.ToString();
				countDownMessage.enabled = true;
				randonIcon.transform.parent.gameObject.SetActiveRecursively(true);
				countDownMessage.GetComponent<TweenScale>().enabled = true;
				// All models stay hidden until the countdown ends.
				foreach (Transform transform in heroModel)
				{
					transform.gameObject.SetActiveRecursively(false);
				}
			}
		}

		if (nextButtonDispatcher != null)
		{
			nextButtonDispatcher.ClickHandler += HandleNextButtonClick;
		}
	}

	private void UpdateCountDown(float value)
	{
		timeCounter++;
		// Shows the remaining time plus one, rounded to a whole number, so 2.4 left shows "3".
		countDownMessage.text = (value + 1).ToString("0.");

		// Every third update shows a random icon with a suffix from 1 to heroModel.Length.
		if (timeCounter % 3 == 0)
		{
			heroIcon.spriteName = "icon_A0" + (Random.Range(0, heroModel.Length) + 1);
			timeCounter = 0;
		}
	}

	private void CompleteRandomCountDown()
	{
		// The random icon group is active only during a RandomSelect countdown, and this method
		// hides it, so the reveal runs once. Later calls from Next or under other presets do
		// nothing.
		if (randonIcon.gameObject.active)
		{
			countDownMessage.text = " ";
			countDownMessage.enabled = false;
			randonIcon.transform.parent.gameObject.SetActiveRecursively(false);
			ShowHeroModel(currentProfile.IngameHeroKey);

			// Any earlier sound object is destroyed before a new one starts.
			if (playingVO != null)
			{
				Destroy(playingVO.gameObject);
			}

			// The sound index is the key's text from index 4 on, parsed, minus one, plus nine; a
			// suffix "2" gives 10.
			int start = (int.Parse(currentProfile.IngameHeroKey.Substring(4)) - 1) + 9;
			playingVO = Manager.Audio.SoundControl.PlaySFX(start);
		}
	}

	private void HandleNextButtonClick(GameObject sender)
	{
		// Stopping the tween keeps CompleteRandomCountDown from firing again when the countdown
		// would have ended.
		iTween.Stop(gameObject);
		CompleteRandomCountDown();
	}

	private void ShowHeroModel(string key)
	{
		// Activates only the model at the key's index, taken as the text from index 4 on minus
		// one. A suffix "3" activates the third model and sets icon suffix 3.
		int position = int.Parse(key.Substring(4)) - 1;
		for (int i = 0; i < heroModel.Length; i++)
		{
			heroModel[i].gameObject.SetActiveRecursively(i == position);
		}
		heroIcon.spriteName = "icon_A0" + (position + 1);
	}
}
