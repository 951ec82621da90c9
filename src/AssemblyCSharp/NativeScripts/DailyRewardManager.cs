/*
 * Runs a seven-day cycle of daily gifts and queues one-off rewards. ShowDailyRewardPopup first
 * runs ProcessDailyReward, which works out the cycle day and, on a new day, grants the matching
 * gift. The profile save for that gift waits until RewardPopupHandler hears the popup has finished
 * showing. One-off reward keys wait in the profile's pending list until DeliveryAward grants them.
 * ShowRewardPopup grants a gift by key, saves at once and lists its icons and amounts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DailyRewardManager : MonoBehaviour {
 
 	public const string KEY_PVP_FIRST_WON = "8";
 	public const int DAY_IN_CYCLE = 7;
 	
 	/// <summary>
 	/// Day within the current cycle, 1 to 7 for a normal claim; it also selects the gift entry.
 	/// </summary>
 	int awardGift = 1;
 	
 	/// <summary>
 	/// Set when a daily gift was delivered and consumed by RewardPopupHandler, so the profile is
 	/// saved once.
 	/// </summary>
 	bool requireSave = false;
	
	public int AwardGift {get{return awardGift;}}
	
	public int AwardDayVisited {
		// Counts the first award day as day 1: a first award day two days ago gives 3.
		get{return (System.DateTime.Today - Manager.UserProfileManager.FirstAwardDayTime).Days + 1;}
	}
	
	public void Start()
	{
		
	}
	
	public void ProcessOneOffReward(string rewardKey) {
		List<string> PendingRecordList = Manager.UserProfileManager.PendRewardList;
		List<string> ReceivedRecordList = Manager.UserProfileManager.RecRewardList;
		
		// A key already pending or received is ignored, so each one-off reward is queued at most
		// once. The list is written back through the property.
		if (!ReceivedRecordList.Contains(rewardKey) && !PendingRecordList.Contains (rewardKey)) {
			PendingRecordList.Add(rewardKey);
			Manager.UserProfileManager.PendRewardList = PendingRecordList;
		}
		
	}
	
	void ProcessDailyReward()
	{
		Debug.Log(Manager.UserProfileManager.FirstAwardDayTime + " "+ System.DateTime.Today);
		Debug.Log("Award Day  "+AwardDayVisited + " LastAwardDay "+Manager.UserProfileManager.LastAwardDay);
		
		// Maps the visit day into 1 to 7: day 7 gives 7, day 8 gives 1, day 15 gives 1.
		awardGift = AwardDayVisited % DAY_IN_CYCLE == 0 ? DAY_IN_CYCLE : AwardDayVisited % DAY_IN_CYCLE;
		
		// This only changes the value when AwardDayVisited is negative, where the remainder is
		// below zero.
		awardGift = Mathf.Max(0, awardGift);
		
		if(HasDailyReward()) {
			
			int DayDifferences = AwardDayVisited - Manager.UserProfileManager.LastAwardDay;
	
			requireSave = false;
			
			if(DayDifferences > 0) {
				
				// A gap of more than one day breaks the streak: the gift resets to day 1, and
				// today becomes the new first award day.
				if( DayDifferences > 1 ) {
					awardGift = 1;
					Debug.Log("comeback in Day "+AwardDayVisited + " ,reset first award day");
					
					Manager.M2Wrapper.CompleteAction("comebackday"+AwardDayVisited+"");
					Manager.UserProfileManager.FirstAwardDayTime = System.DateTime.Today;
					Debug.Log(Manager.UserProfileManager.FirstAwardDayTime );
				}
				else if (DayDifferences == 1) {
					Debug.Log("comeback in "+AwardDayVisited+" consecutively");
					
					Manager.M2Wrapper.CompleteAction("comebackday"+AwardDayVisited+"");
					
				}
				
				// Cycle day N uses entry N-1 of DailyRewardGift.
				Definition giftDef = ( Definition ) Manager.GiftConfig.DailyRewardGift[awardGift -1];
				
				if(giftDef != null) {
				
					DeliveryAward (giftDef);
					
					requireSave = true;
				}
			}
			
			// After a reset, AwardDayVisited is recomputed from the new first award day, so 1 is
			// stored here, matching the restarted cycle.
			Manager.UserProfileManager.LastAwardDay = AwardDayVisited;
		}
	}
	
	public bool HasDailyReward() {
		return AwardDayVisited > Manager.UserProfileManager.LastAwardDay;
	}
	
	public void ShowRewardPopup(string giftKey) {
		Definition giftDef = Manager.GiftConfig.GetDefinitionByInternalKey (giftKey);
		
		Debug.Log ("Show reward " + giftDef.Key + " to "+ Manager.UserProfileManager.GetSelectedProfile().HeroKey );
		
		string rewardItemString = string.Empty;
		
		if(giftDef.AttributeMap.ContainsKey("Cookies")) {
			rewardItemString = rewardItemString + "icon_gold";
			rewardItemString += "," + (string)giftDef.AttributeMap ["Cookies"] +";";
		}
		
		if(giftDef.AttributeMap.ContainsKey("Gems")) {
			rewardItemString = rewardItemString + "icon_gem";
			rewardItemString += "," + (string)giftDef.AttributeMap ["Gems"] +";";
		}
		
		// Each item reward is appended as its icon name, a comma, the amount and a semicolon,
		// after any gold and gem entries. For example, icon_gold,100;icon_gem,5; is followed by
		// the items.
		Definition ItemGift =(Definition)giftDef.ChildObjectMap["ItemGift"];
		foreach(string giftName in ItemGift.AttributeMap.Keys) {
			
			Definition itemDef = Manager.ItemConfig.GetDefinitionByInternalKey(giftName);
			
			rewardItemString = rewardItemString + itemDef.GetAttributeValue("icon");	
			rewardItemString = rewardItemString + "," + (string)ItemGift.AttributeMap[giftName] + ";";
		}
		
		DeliveryAward (giftDef);
		
		// Saved at once here, unlike the daily flow, which waits for the popup handler.
		Manager.UserProfileManager.GetSelectedProfile().SaveUserProfile();
		
		
		Localization local = Localization.instance;
		
		Hashtable paramList = new Hashtable();
		paramList.Add ("PopupIcon",  "icon_caution");
		paramList.Add ("Title",  local.Get("txt_IAPSuccessTitle"));
		paramList.Add ("Message",  local.Get ("txt_PVPRewardTop"));
		paramList.Add ("BottomMessage", local.Get ("txt_PVPRewardBottom"));
		paramList.Add ("OKButtonLabel", " ");
		paramList.Add ("CloseButtonVisible",  "false");
		paramList.Add ("CancelButtonVisible", "false");
		paramList.Add ("RewardedItem", rewardItemString);
		
		// The popup is looked up by the numeric value of its PopupType, written as a string.
		string popName = ((int)PopupType.Reward).ToString();
		
		Definition popDef = new Definition(popName);
		popDef.AttributeMap = paramList;
		
		Manager.PopupManager.ShowPopup (new PopupController.PopupHandler(RewardPopupHandler), popDef);
	}
	
	public void ShowDailyRewardPopup()
	{
		ProcessDailyReward ();	
		
		Hashtable paramList = new Hashtable();
		
		
		string popupName = ((int)PopupType.DailyReward).ToString();
		
		Definition popDef = new Definition(popupName);
		popDef.AttributeMap = paramList;
		
		Manager.PopupManager.ShowPopup (new PopupController.PopupHandler(RewardPopupHandler), popDef);
	}
	
	void DeliveryAward(Definition giftDef)
	{
		Debug.Log ("Delivery Award " + giftDef.Key + " to "+ Manager.UserProfileManager.GetSelectedProfile().HeroKey );
		
		if(giftDef.AttributeMap.ContainsKey("Cookies")) {
		Debug.Log(Manager.UserProfileManager.GetSelectedProfile().Coins + "("+giftDef.AttributeMap ["Cookies"]+") cookies");
		Manager.UserProfileManager.GetSelectedProfile().Coins += int.Parse((string)giftDef.AttributeMap ["Cookies"]);
		}
		
		if(giftDef.AttributeMap.ContainsKey("Gems")) {
		Debug.Log(Manager.UserProfileManager.GetSelectedProfile().Gems + "("+ giftDef.AttributeMap ["Gems"]+") gems");
		Manager.UserProfileManager.GetSelectedProfile().Gems += int.Parse((string)giftDef.AttributeMap ["Gems"]);
		}
		
		// A gift whose key is pending moves to the received list, so ProcessOneOffReward will not
		// queue it again.
		if	(Manager.UserProfileManager.PendRewardList.Contains(giftDef.Key))
		{
			
			List<string> PendingRecordList = Manager.UserProfileManager.PendRewardList;
			List<string> ReceivedRecordList = Manager.UserProfileManager.RecRewardList;
			
			PendingRecordList.Remove(giftDef.Key);
			Manager.UserProfileManager.PendRewardList = PendingRecordList;
			ReceivedRecordList.Add (giftDef.Key);
			Manager.UserProfileManager.RecRewardList = ReceivedRecordList;
			
			
		}
		
		
		Definition ItemGift =(Definition)giftDef.ChildObjectMap["ItemGift"];
		foreach(string giftName in ItemGift.AttributeMap.Keys) {
			// An item goes to the before-game stock if listed there, else to the in-game stock; an
			// item in neither is only logged.
			if(Manager.UserProfileManager.GetSelectedProfile().BeforeGameItemQty.ContainsKey(giftName)) {
				Manager.UserProfileManager.GetSelectedProfile().BeforeGameItemQty[giftName] += int.Parse((string)ItemGift.AttributeMap[giftName]);
			}
			else if(Manager.UserProfileManager.GetSelectedProfile().InGameItemQty.ContainsKey(giftName)) {
				Manager.UserProfileManager.GetSelectedProfile().InGameItemQty[giftName] += int.Parse((string)ItemGift.AttributeMap[giftName]);
			}
			Debug.Log(giftName + " " + float.Parse((string)ItemGift.AttributeMap[giftName]));
		}
			
	}
	
	private void RewardPopupHandler(PopupResponse response) {
		switch(response)
		{
			case PopupResponse.FinishShow : {
				// Cleared before saving so later popup completions do not save again.
				if(requireSave) {
					Debug.Log("Save Reward");
					requireSave = false;
					Manager.UserProfileManager.GetSelectedProfile().SaveUserProfile ();
				}
				break;
			}
		}
	}
}
