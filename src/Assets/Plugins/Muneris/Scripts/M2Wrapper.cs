/*
 * Connects the game to the Muneris SDK: it shows or hides banner ads by scene, loads featured
 * takeovers, checks server messages, reads ad banners from the SDK's cargo JSON and runs in-app
 * purchases. Nested listener classes receive SDK callbacks, and any message carrying positive
 * credits is passed to the upgrade manager as gems and announced in a localized popup. A purchase
 * starts in PurchasePackage, which opens a loading popup kept in loadingPopup. The three
 * on-purchase handlers close that popup and log a shop event; on success they also apply the
 * bought currency and add the price to a stored paid total. Start and PurchasePackage both point
 * the SDK's event target at this GameObject.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using MiniJSON;

public class M2Wrapper : MonoBehaviour
{
	/// <summary>
	/// Single listener handed to ShowOffers for message, offer and takeover callbacks; unlike
	/// M2TakeoverDelegate it decides whether to show a takeover by the current scene rather than by
	/// a one-time flag.
	/// </summary>
	private class OfferDelegate : Muneris.MessageListener, Muneris.OfferListener,  Muneris.TakeoverListener {
		
		public OfferDelegate () 
		{
		}

		public void DidFailedToLoadTakeover ()
		{
            Debug.LogError("Takeover load has failed");
		}
		
		public void DidFinishedLoadingTakeover ()
		{
            Debug.Log("Takeover has finished loading");
		}
		
		public void OnDismissTakeover ()
		{
            Debug.Log("Takeover has been dismissed");
		}
		
		/// <summary>
		/// Returns false in PlayGame, UpgradeMenu and the three OP_Hero scenes, and true in every
		/// other scene, including Title and Tutorial.
		/// </summary>
		public bool ShouldShowTakeover ()
		{
            // No offers if it's ingame.
            if (Manager.SceneManager.CurrentScene == Scene.PlayGame || Manager.SceneManager.CurrentScene == Scene.UpgradeMenu ||
                Manager.SceneManager.CurrentScene == Scene.OP_Hero1 || Manager.SceneManager.CurrentScene == Scene.OP_Hero2 ||
                Manager.SceneManager.CurrentScene == Scene.OP_Hero3)
                return false;

            return true;
		}
		
		public void OnMessagesFailed (String error)
		{
            Debug.LogError(error);
		}
		
		/// <summary>
		/// Each message with positive credits gets its own popup, so three credit messages open
		/// three popups; messages with zero or negative credits are only logged.
		/// </summary>
		public void OnMessagesReceived (Muneris.Message[] messages) 
		{
            if (messages.Length == 0)
                return;

			foreach (var msg in messages) 
			{
				String text = msg.GetText();
				long credits = msg.GetCredits();
                Debug.Log(">>> ** Muneris: OnMessagesRecived : " + credits.ToString());
                if (credits > 0)
                {
                    Localization loc = Localization.instance;
                    Hashtable map = new Hashtable();
                    map.Add("PopupIcon", "icon_caution");
                    Debug.Log("You have received " + credits + " gems " + text + "!");
                    map.Add("Title", loc.Get("txt_IAPSuccessTitle"));
                    // The credit count is passed negated; in this class the currency the player
                    // receives is always passed to Purchase with a negative amount, as in
                    // TransferGemToCoin and onPurchaseSucceeded. The cast to int keeps only the
                    // low 32 bits of the long.
                    Manager.UpgradeManager.Purchase(BuyUnit.Gems, -(int)credits);
                    map.Add("Message", string.Format(loc.Get("txt_ReceivedGems"), credits));
                    map.Add("OKButtonLabel", " ");
                    map.Add("CloseButtonVisible", "false");
                    map.Add("CancelButtonVisible", "false");
                    // Definition is keyed by the popup type's integer value written as a decimal
                    // string.
                    Definition popupDefinition = new Definition(((int)PopupType.Massage).ToString());
                    popupDefinition.AttributeMap = map;
                    Manager.PopupManager.ShowPopup(null, popupDefinition);
				}
			}
		}
	}
	
	/// <summary>
	/// Listener created by CheckMessages; it treats credit messages the same way OfferDelegate
	/// does, but logs the message count before the empty check.
	/// </summary>
	private class M2MessageDelegate : Muneris.MessageListener {
		
		public M2MessageDelegate () 
		{
		}
		
		public void OnMessagesFailed (String error)
		{
            Debug.LogError(error);
		}
		
		public void OnMessagesReceived (Muneris.Message[] messages) 
		{
            Debug.Log(">>> Muneris: OnMessagesRecived : " + messages.Length);

            if (messages.Length == 0)
                return;

            foreach (var msg in messages)
			{
				String text = msg.GetText();
				long credits = msg.GetCredits();
                Debug.Log("You have received " + credits + " " + text + "!");
                if (credits > 0)
                {
                    Localization loc = Localization.instance;
                    Hashtable map = new Hashtable();
                    Debug.Log("You have received " + credits + " gems " + text + "!");
                    map.Add("Title", loc.Get("txt_IAPSuccessTitle"));
                    Manager.UpgradeManager.Purchase(BuyUnit.Gems, -(int)credits);
                    map.Add("Message", string.Format(loc.Get("txt_ReceivedGems"), credits));
                    map.Add("PopupIcon", "icon_caution");
                    map.Add("OKButtonLabel", " ");
                    map.Add("CancelButtonVisible", "False");
                    map.Add("CloseButtonVisible", "false");
                    Definition popupDefinition = new Definition(((int)PopupType.Massage).ToString());
                    popupDefinition.AttributeMap = map;
                    Manager.PopupManager.ShowPopup(null, popupDefinition);
				}
			}
		}
	}
	
	private class M2AdDelegate : Muneris.AdListener {
		
		public M2AdDelegate () 
		{
		}
		
		public void OnBannerClosed ()
		{
            Debug.Log("Banner closed");
		}
		
		public void OnBannerFailed (String error)
		{
            Debug.LogError("Banner ad failed to load: " + error);
		}
		
		public void OnBannerLoaded ()
		{
            Debug.Log("Banner loaded");
		}
	}
	
	/// <summary>
	/// Listener created by LoadFeaturedAds; whether the takeover shows depends only on the static
	/// isShowedTackover flag.
	/// </summary>
	private class M2TakeoverDelegate : Muneris.TakeoverListener {
		
		public M2TakeoverDelegate () 
		{
		}
		
		public void DidFailedToLoadTakeover ()
		{
            Debug.LogError("Takeover load has failed");
		}
		
		public void DidFinishedLoadingTakeover ()
		{
            Debug.Log("Takeover has finished loading");
		}
		public void OnDismissTakeover ()
		{
            Debug.Log("Takeover has been dismissed");
		}
		
		/// <summary>
		/// Returns true only on the first call while isShowedTackover is false, then sets it, so
		/// later takeovers are refused until something clears the flag; the code here never clears
		/// it.
		/// </summary>
		public bool ShouldShowTakeover ()
		{
            if (isShowedTackover == false)
            {
                isShowedTackover = true;
                return true;
            }
            return false;
		}
    }

    public const string KEY_BANNER_URL = "url";
    public const string KEY_BANNER_IMG_URL = "imgUrl";
    
    /// <summary>
    /// Null until LoadAdvBanner runs; afterwards a list, possibly empty, whose dictionaries each
    /// hold exactly the url and imgUrl keys.
    /// </summary>
    List<Dictionary<string, string>> advBanner = null;
	
	public Muneris munerisInstance;

    /// <summary>
    /// Set by PurchasePackage and read by the three purchase result handlers to close the loading
    /// popup by its showTicket.
    /// </summary>
    private MessagePopup loadingPopup;

    /// <summary>
    /// Static and public, so it is shared by every M2Wrapper and every M2TakeoverDelegate in the
    /// process.
    /// </summary>
    public static bool isShowedTackover = false;

    void Start()
	{
        // Routes SDK events to this GameObject; PurchasePackage sets the same target again before
        // each purchase.
        munerisInstance.eventMessageTarget = this.gameObject;
    }

    /// <summary>
    /// Scenes absent from the switch, such as Option or MapSelection, leave the banner state as it
    /// was and check no messages.
    /// </summary>
    public void LoadAdsWithScene(Scene targetScene)
    {
        switch(targetScene)
        {
            case Scene.PlayGame:
                HideBannerAds();
                break;
            case Scene.OP_Hero1:
            case Scene.OP_Hero2:
            case Scene.OP_Hero3:
            case Scene.Tutorial:
                HideBannerAds();
                break;
            case Scene.Title:
                HideBannerAds();
                CheckMessages();
                break;
            case Scene.UserProfile:
            case Scene.UpgradeMenu:
            case Scene.Lobby:
                // I assume these three scenes are not ingame, so turn on the ads.
                LoadBannerAds();
                CheckMessages();
                break;
        }
    }

    void OnApplicationPause(bool pause)
    {
        // Acts only on resume. Random.Range over 0 to 10 exceeds 7 about 30% of the time, so
        // roughly three resumes in ten in Title, Option, UserProfile or MapSelection load a
        // featured takeover; other scenes never do here.
        if (pause == false)
        {
            if (Manager.SceneManager.CurrentScene == Scene.Title || Manager.SceneManager.CurrentScene == Scene.Option ||
                Manager.SceneManager.CurrentScene == Scene.UserProfile || Manager.SceneManager.CurrentScene == Scene.MapSelection)
            {
                if (UnityEngine.Random.Range(0.0f, 10.0f) > 7.0f)
                    LoadFeaturedAds();
            }
        }  
    }
    
	public void CompleteAction(string actionName)
	{
        // PlayerPrefs stores a flag under the action name itself, so each action is reported to
        // Muneris once per saved preferences and repeat calls do nothing.
        if(!PlayerPrefs.HasKey(actionName))
		{
			PlayerPrefs.SetInt(actionName, 1);
			Muneris.CompleteAction(actionName);
		}
	}
	
	public void CheckMessages()
	{
		// Asks for credit and text messages; text-only messages reach the listener but, carrying
		// no credits, are only logged.
		Muneris.MessageType[] messageType = { Muneris.MessageType.Credit, Muneris.MessageType.Text };
		Muneris.CheckMessages(messageType, new M2MessageDelegate());
	}
	
	//AdvBanner ...
	public Dictionary<string, string> GetAdvBanner()
	{
		if(advBanner != null && advBanner.Count > 0)
		{
			// The int overload of Random.Range excludes its upper bound, so index runs from 0 to
			// Count - 1 with each banner equally likely. With nothing loaded, a new empty
			// dictionary is returned rather than null.
			int index = UnityEngine.Random.Range(0, advBanner.Count);
			return advBanner[index];
		}
        return new Dictionary<string,string>();
	}

	public void LoadAdvBanner()
	{
		UnityEngine.Debug.Log("Load Banner....");
		// cargo stays empty when GetCargo throws, and the list below is still replaced, so a
		// failed load leaves no banners.
		string cargo = string.Empty;
		try{
			cargo = Muneris.GetCargo();
		}
		catch(Exception e){
			Debug.LogWarning("Fail to get Envar, " + e.Message);
		}

		advBanner = new List<Dictionary<string, string>>();

		if(cargo != null && cargo != string.Empty)
		{
			IDictionary<string, object> cargos = (IDictionary<string, object>)Json.Deserialize(cargo);
			// Only the advBanner entry is read; every other top-level key of the cargo JSON is
			// ignored.
			foreach (var key in cargos.Keys)
			{
				if(key == "advBanner")
				{
					IDictionary<string, object> banner = (IDictionary<string, object>) cargos[key];
					Dictionary<string, string> bannerUrl = new Dictionary<string, string>();
					foreach(var bannerKey in banner.Keys)
					{
						// Entries that are not JSON objects are skipped silently, and objects
						// missing url or imgUrl are logged and skipped. For example,
						// {'advBanner':{'a':{'url':'x','imgUrl':'y'},'b':{'url':'z'}}} yields one
						// banner, from a.
						if(!(banner[bannerKey] is IDictionary<string, object>))
							continue;
						IDictionary<string, object> bannerValue = (IDictionary<string, object>) banner[bannerKey];

						if(bannerValue.ContainsKey(KEY_BANNER_URL) && bannerValue.ContainsKey(KEY_BANNER_IMG_URL))
						{
							bannerUrl = new Dictionary<string, string>(); 
							bannerUrl.Add(KEY_BANNER_URL , (string)bannerValue[KEY_BANNER_URL]);
							bannerUrl.Add(KEY_BANNER_IMG_URL , (string)bannerValue[KEY_BANNER_IMG_URL]);
							advBanner.Add(bannerUrl);

							UnityEngine.Debug.Log("add banner id " + bannerKey + " : " + 
							                      (string)bannerValue[KEY_BANNER_URL] + " : " + (string)bannerValue[KEY_BANNER_IMG_URL]);
						}
						else
						{
							Debug.Log("Banner id(" + bannerKey + ") url or imgUrl is missing, check envar setting");
						}
					}
				}
			}
		}
	}
	
    public bool HasOffers()
    {
        return Muneris.HasOffers();
    }
    
	public void ShowOffers()
	{
        Debug.Log(">>>>>> M2Wrapper: ShowOffers");
        Muneris.ShowOffers(new OfferDelegate());
	}
	
	public void LoadBannerAds()
	{
        // default(Muneris.AdAlignment) is the enum's zero value.
        Muneris.LoadAds("main", new M2AdDelegate(), default(Muneris.AdAlignment));
	}
	public void HideBannerAds() {
			Muneris.CloseAds();
	}
	
	public void LoadFeaturedAds()
	{
        Muneris.LoadTakeover("featured", new M2TakeoverDelegate());
    }

	public void ShowMoreApps()
	{
        Muneris.ShowMoreApps();
    }

    public void ShowCustomerSupport()
    {
        Muneris.ShowCustomerSupport();
    }

	/// <summary>
	/// Passes gemNum gems as is and coinNum coins negated, the same sign convention the message
	/// listeners use for received gems.
	/// </summary>
	public void TransferGemToCoin(int gemNum, int coinNum)
	{
		Manager.UpgradeManager.Purchase(BuyUnit.Gems, gemNum);
		Manager.UpgradeManager.Purchase(BuyUnit.Coins, -coinNum);
    }

    public void PurchasePackage(string packageKey)
    {
        // Points the SDK's event target at this GameObject again, as Start does, before the
        // request is made.
        munerisInstance.eventMessageTarget = this.gameObject;

        Hashtable map = new Hashtable();
        Localization loc = Localization.instance;
        map.Add("Message", loc.Get("txt_LoadingIAP"));
        map.Add("Title", " ");
        Definition popupDefinition = new Definition(13.ToString());
        popupDefinition.AttributeMap = map;
        int stageLevel = Manager.DungeonConfig.GetStageLevel(Manager.UserProfileManager.GetSelectedProfile().CurrentDungeon, Manager.UserProfileManager.GetSelectedProfile().CurrentStage);
        // The request is logged with the item key, the current stage level, and the selected hero
        // and its level.
        Muneris.LogEventParams("[Shop] Buy package Request", new object[] { "ItemName", packageKey, "Stage", stageLevel, "SelectedHero", Manager.UserProfileManager.GetSelectedProfile().HeroKey, "HeroLevel", Manager.UserProfileManager.GetSelectedProfile().HeroLevel });
        // Stored so a result handler can close exactly this popup by its showTicket.
        loadingPopup = (MessagePopup)Manager.PopupManager.ShowPopup(null, popupDefinition);
        Muneris.RequestPurchase(packageKey);
    }

    public void onPurchaseSucceeded(string itemName)
    {
        Debug.Log(">>>> onPurchaseSucceeded: " + itemName);
        // When no loading popup was recorded, for example when PurchasePackage never ran, any
        // Loading popup is force-hidden instead.
        if (loadingPopup != null)
            Manager.PopupManager.HidePopup(loadingPopup.showTicket);
        else
            Manager.PopupManager.ForceHidePopup(PopupType.Loading);

        Definition package = Manager.PackageConfig.GetDefinitionByInternalKey(itemName);
        // unitType must hold a BuyUnit member name, matched case-sensitively, and quantity an
        // integer string, otherwise Enum.Parse or int.Parse throws before any currency changes.
        BuyUnit type = (BuyUnit)((int) Enum.Parse(typeof(BuyUnit), package.GetAttributeValue("unitType")));
        int buyingNumber = int.Parse(package.GetAttributeValue("quantity"));
        
        // Negated quantity, the sign used in this class for currency the player receives.
        Manager.UpgradeManager.Purchase(type, -buyingNumber);
        int stageLevel = Manager.DungeonConfig.GetStageLevel(Manager.UserProfileManager.GetSelectedProfile().CurrentDungeon, Manager.UserProfileManager.GetSelectedProfile().CurrentStage);
        Muneris.LogEventParams("[Shop] Buy package", new object[] { "ItemName", itemName, "Stage", stageLevel, "SelectedHero", Manager.UserProfileManager.GetSelectedProfile().HeroKey, "HeroLevel", Manager.UserProfileManager.GetSelectedProfile().HeroLevel });
        string totalPaidMoney = Manager.UserProfileManager.GetKeyPairConfig("PaidMoneyTotal");
        // PaidMoneyTotal is kept as an invariant-culture string so it parses the same under any
        // device locale; a missing entry counts as 0.
        float totalPaidMoneyFloat = totalPaidMoney == null ? 0 : float.Parse(totalPaidMoney, CultureInfo.InvariantCulture);
        string priceLabel = package.GetAttributeValue("price");
        // Substring(3) drops the first three characters of the price label: 'USD4.99' becomes
        // 4.99, so a stored total of 10.5 becomes 15.49. A label shorter than three characters
        // makes Substring throw.
        totalPaidMoneyFloat += float.Parse(priceLabel.Substring(3), CultureInfo.InvariantCulture);
        Manager.UserProfileManager.AddKeyPairConfig("PaidMoneyTotal", totalPaidMoneyFloat.ToString(CultureInfo.InvariantCulture));

        Localization loc = Localization.instance;
        Hashtable map = new Hashtable();
        map.Add("Title", loc.Get("txt_IAPSuccessTitle"));
        map.Add("Message", string.Format(loc.Get("txt_IAPSuccessMsg"), buyingNumber));
        map.Add("OKButtonLabel", " ");
        map.Add("CancelButtonVisible", "False");
        map.Add("CloseButtonVisible", "false");
        map.Add("PopupIcon", "icon_caution");
        Definition popupDefinition = new Definition(1.ToString());
        popupDefinition.AttributeMap = map;
        Manager.PopupManager.ShowPopup(null, popupDefinition);
    }

    public void onPurchaseFailed(string itemName)
    {
        Debug.Log(">>>> onPurchaseFailed: " + itemName);
        if (loadingPopup != null)
            Manager.PopupManager.HidePopup(loadingPopup.showTicket);
        else
            Manager.PopupManager.ForceHidePopup(PopupType.Loading);

        int stageLevel = Manager.DungeonConfig.GetStageLevel(Manager.UserProfileManager.GetSelectedProfile().CurrentDungeon, Manager.UserProfileManager.GetSelectedProfile().CurrentStage);
        Muneris.LogEventParams("[Shop] Buy package Fail", new object[] { "ItemName", itemName, "Stage", stageLevel, "SelectedHero", Manager.UserProfileManager.GetSelectedProfile().HeroKey, "HeroLevel", Manager.UserProfileManager.GetSelectedProfile().HeroLevel });
        Localization loc = Localization.instance;
        string contents = string.Empty;

        // A failure popup appears only when the current store is Google; for any other store the
        // method returns after hiding the loading popup and logging the event.
        if (Manager.CurrentStore == Enum.GetName(typeof(Manager.Store), Manager.Store.Google)) {
            contents = string.Format(loc.Get("txt_IAPFailedMsgGoogle"), itemName);
        }
        else {
            return;
        }
        Hashtable map = new Hashtable();
        map.Add("Title", loc.Get("txt_IAPFailedTitle"));
        map.Add("Message", contents);
        map.Add("PopupIcon", "icon_caution");
        map.Add("OKButtonLabel", " ");
        map.Add("CancelButtonVisible", "False");
        map.Add("CloseButtonVisible", "false");
        Definition popupDefinition = new Definition(1.ToString());
        popupDefinition.AttributeMap = map;
        Manager.PopupManager.ShowPopup(null, popupDefinition);
    }
    /// <summary>
    /// Hides the loading popup and logs a cancel event without showing anything to the player.
    /// </summary>
    public void onPurchaseCancelled(string itemName)
    {
        if (loadingPopup != null)
            Manager.PopupManager.HidePopup(loadingPopup.showTicket);
        else
            Manager.PopupManager.ForceHidePopup(PopupType.Loading);
        int stageLevel = Manager.DungeonConfig.GetStageLevel(Manager.UserProfileManager.GetSelectedProfile().CurrentDungeon, Manager.UserProfileManager.GetSelectedProfile().CurrentStage);
        Muneris.LogEventParams("[Shop] Buy package Cancel", new object[] { "ItemName", itemName, "Stage", stageLevel, "SelectedHero", Manager.UserProfileManager.GetSelectedProfile().HeroKey, "HeroLevel", Manager.UserProfileManager.GetSelectedProfile().HeroLevel });
        Debug.Log(">>>> onPurchaseCancelled: " + itemName);
    }
}
