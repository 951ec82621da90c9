/*
 * Shows PvP points as a fill bar and, while the points are below the maximum, a minutes:seconds
 * countdown to the next point, refreshed every frame.
 */
using UnityEngine;

public class EnergyBar : MonoBehaviour {
	[SerializeField] private UIFilledSprite energySprite;
	[SerializeField] private UILabel timeText;
	// Use this for initialization
	public void Start () {
		timeText.text = " ";
	}
	
	// Update is called once per frame
	public void Update () {
		if ((int)Manager.UserProfileManager.PvpPoint != UserProfileManager.PVP_POINT_MAX)
        {
            timeText.text = FormatTime(Manager.NetworkEventManager.GetNextPvpRemainTime());
		}
		else
		{
			timeText.text = " ";
		}
		
		energySprite.fillAmount = Manager.UserProfileManager.PvpPoint / UserProfileManager.PVP_POINT_MAX;
	}
	
	/// <summary>
	/// For 125 seconds, minute is 2 and seconds is 5, which gives "2:05".
	/// </summary>
	private string FormatTime(int second)
	{
		int minute = second / 60;
		int seconds = second % 60;
		return minute.ToString("0") + ":" + seconds.ToString("00");
	}
}
