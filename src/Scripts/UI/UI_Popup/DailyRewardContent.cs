using UnityEngine;

public class DailyRewardContent : MonoBehaviour {
	
	[SerializeField] private UILabel dayLabel;
	[SerializeField] private UISprite rewardIcon;
	[SerializeField] private UILabel amountLabel;
	[SerializeField] private UISprite todayMark;
	
	// one day of the daily reward cycle: its gift's icon and coins (or gems), marked when it is today's
	public void SetupContent(Definition gift, bool isToday) {
		dayLabel.text = gift.Key;
		rewardIcon.spriteName = gift.GetAttributeValue(GiftConfiguration.KEY_GIFT_ICON);
		rewardIcon.MakePixelPerfect();
		amountLabel.text = gift.GetAttributeValue(GiftConfiguration.KEY_COOKIES) ?? gift.GetAttributeValue(GiftConfiguration.KEY_GEMS);
		todayMark.enabled = isToday;
	}
}
