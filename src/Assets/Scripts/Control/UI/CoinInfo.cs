/*
 * Shows the selected profile's gems and coins, either copied every frame or, after
 * SetupCoinAnimation, counted from the shown values to new targets over half a second.
 */
using UnityEngine;

public class CoinInfo : MonoBehaviour {

	public UILabel gemText;
	public UILabel coinText;
	
	private UserProfile userProfile;
	

	private bool startAnimation 			= false;
	private float animateGemsNo 			= 0;
	private float animateCoinsNo 			= 0;
	private float beforeGemsNo				= 0;
	private float beforeCoinsNo				= 0;

	public void Start () {
		userProfile = Manager.UserProfileManager.GetSelectedProfile();
	}

	public void Update(){
		if(userProfile != null && !startAnimation){
			gemText.text = userProfile.Gems.ToString();
			coinText.text = userProfile.Coins.ToString();
		}
	}


	public void SetupCoinAnimation(int targetGems, int targetCoins)
	{
		this.animateGemsNo 	= targetGems;
		// Start values come from the labels, so int.Parse throws if they hold non-integer text.
		this.beforeGemsNo	= int.Parse(gemText.text);

		this.animateCoinsNo = targetCoins;	
		this.beforeCoinsNo 	= int.Parse(coinText.text);
		startAnimation 		= true;
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0
			,"to", 1
			,"time", .5f
			,"easetype", iTween.EaseType.linear
			,"onupdate", "UpdateCoinAnimate"
			,"oncomplete", "EndCoinAnimation"
		));
	}

	public void UpdateCoinAnimate(float value)
	{
		// Linear blend truncated to int: from 100 to 200 at value 0.25 shows 125.
		gemText.text 	= ((int)(beforeGemsNo + (animateGemsNo - beforeGemsNo) * value)).ToString();
		coinText.text 	= ((int)(beforeCoinsNo + (animateCoinsNo - beforeCoinsNo) * value)).ToString();
	}

	public void EndCoinAnimation(){
		gemText.text = animateGemsNo.ToString();
		coinText.text = animateCoinsNo.ToString();
		// Clearing the flag lets Update resume copying profile values.
		startAnimation 	= false;
	}

}
