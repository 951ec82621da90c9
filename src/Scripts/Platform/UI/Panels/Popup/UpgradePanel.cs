/*
 * Drives the upgrade screen's header panel. Start sets up the stage label, the Amazon shopping
 * button and the free-coins offer button. Update maps the Escape key to closing the top popup or
 * going back. OnEnable and OnDisable pair the button and Amazon event subscriptions. When the
 * Amazon store answers, the shopping popup opens with settings read from the JSON cargo string,
 * and completed purchases are turned into gems. The cargo parsing is repeated in OnClickAmazon and
 * HandlePurchaseResponse, so both read the same "amazonShopping" object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpgradePanel : MonoBehaviour
{
	[SerializeField]	private UISprite freeCoinsBtn;
	[SerializeField]	private UILabel freeCoinsLabel;
	
	[SerializeField] private UIButtonEventDispatcher continueButton;
	[SerializeField] private UIButtonEventDispatcher backButton;
	[SerializeField] private UIButtonEventDispatcher amazonButton;
	
	[SerializeField] private Transform coinInfo;
	
	[SerializeField] private UILabel stageLabel;
	
	private void Start()
	{
		// The selected profile's current dungeon and stage are resolved to one stage number, which
		// is shown only in PVE mode.
		int stageLevel = Manager.DungeonConfig.GetStageLevel(Manager.UserProfileManager.GetSelectedProfile().CurrentDungeon,
															 Manager.UserProfileManager.GetSelectedProfile().CurrentStage);
		
		if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE)
		{
			stageLabel.text = Localization.instance.Get("txt_StageNum") + " " + stageLevel;
		}
		else
		{
			stageLabel.enabled = false;
		}

		// The Amazon button starts hidden in both branches. HandleServiceStatusResponseHandler
		// shows it once the service reports true, and only the Amazon store initialises the
		// shopping service that sends that response.
		if (Manager.CurrentStore == Enum.GetName(typeof(Manager.Store), Manager.Store.Amazon))
		{
			if (amazonButton != null)
			{
				amazonButton.gameObject.SetActiveRecursively(false);
				
				AmazonShopping.Initialize ();
			}

			if (coinInfo != null)
			{
				// Shifts the coin display to x = 30 and keeps its y and z. The free-coins branch
				// below applies the same shift.
				coinInfo.localPosition = new Vector3(30.0f, coinInfo.localPosition.y, coinInfo.localPosition.z);
			}
		}
		else
		{
			if (amazonButton != null)
			{
				amazonButton.gameObject.SetActiveRecursively(false);
			}
		}
		
		// The offer button is turned off when there are no offers or the store is Amazon. Its
		// grandparent's collider is disabled as well, so the hidden button can no longer take
		// clicks.
		if (!Manager.M2Wrapper.HasOffers() || Manager.CurrentStore == Enum.GetName(typeof(Manager.Store), Manager.Store.Amazon))
		{
			freeCoinsBtn.enabled = false;
			freeCoinsLabel.enabled = false;
			freeCoinsBtn.transform.parent.parent.collider.enabled = false;
		}
		else
		{
			if (coinInfo != null)
			{
				coinInfo.localPosition = new Vector3(30.0f, coinInfo.localPosition.y, coinInfo.localPosition.z);
			}
		}
	}
	
	private void Update()
	{
		// Escape, which Unity also reports for the Android back key, closes the topmost popup
		// first and only goes back a scene when no popup is open.
		if (Input.GetKeyDown(KeyCode.Escape))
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

    private void OnEnable()
    {
        // Every subscription here has a matching removal in OnDisable. The Amazon events are
        // static, so without the removal they would keep calling a disabled or destroyed panel.
        continueButton.ReleaseHandler += new UIButtonEventDispatcher.EventHandler(OnClickContinue);
        backButton.ReleaseHandler += new UIButtonEventDispatcher.EventHandler(OnClickBack);
        amazonButton.ReleaseHandler += new UIButtonEventDispatcher.EventHandler(OnClickAmazon);

        AmazonShoppingManager.ServiceStatusResponseHandler += HandleServiceStatusResponseHandler;
        AmazonShoppingManager.PurchaseResponseHandler += HandlePurchaseResponse;
    }

    private void OnDisable()
    {
        continueButton.ReleaseHandler -= new UIButtonEventDispatcher.EventHandler(OnClickContinue);
        backButton.ReleaseHandler -= new UIButtonEventDispatcher.EventHandler(OnClickBack);
        amazonButton.ReleaseHandler -= new UIButtonEventDispatcher.EventHandler(OnClickAmazon);

        AmazonShoppingManager.ServiceStatusResponseHandler -= HandleServiceStatusResponseHandler;
        AmazonShoppingManager.PurchaseResponseHandler -= HandlePurchaseResponse;
    }
	
    public void OnClickContinue(GameObject sender)
    {
        Manager.SceneManager.OnClickContinue();
    }

    public void OnClickBack(GameObject sender)
    {
        Manager.SceneManager.OnClickBack();
    }
	
	public void FreeGemPressed()
	{
		Debug.Log("on FreeGemPressed!!!");
		Manager.M2Wrapper.ShowOffers();
	}

    public void OnClickAmazon(GameObject sender)
    {
        // If reading the cargo throws, envarString stays empty and the defaults below ("all",
        // "thor", rate 1.0) are used.
        string envarString = string.Empty;
		
		try
		{
        	envarString = Muneris.GetCargo();
			
			Debug.Log (envarString);
		}
		catch(Exception e)
		{
			Debug.LogWarning("Fail to get Envar, " + e.Message);			
		}

        string amazonCategory = "all";
        string amazonSearchTerm = "thor";
        float exchangeRate = 1.0f;
        // Only the "amazonShopping" object is read, and unknown inner keys are ignored. Any value
        // missing from that object keeps its default.
        if(!string.IsNullOrEmpty(envarString))
        {
			IDictionary envarDictionary = (IDictionary)MiniJSON.Json.Deserialize(envarString);
			
            foreach(string key in envarDictionary.Keys)
            {
				Debug.Log("Amazon Shopping Key: " + key);

                if(key == "amazonShopping")
                {
                    IDictionary data = (IDictionary)envarDictionary[key];
                    foreach(string dataKey in data.Keys)
                    {
						Debug.Log("Amazon Shopping Data Key: " + dataKey);

                        switch (dataKey)
                        {
                            case "category":
                            {
                                amazonCategory = (string)data[dataKey];
                                break;
                            }
							
                            case "searchTerm":
                            {
                                amazonSearchTerm = (string)data[dataKey];
                                break;
                            }
							
                            case "exchangeRate":
                            {
                                // The value goes through ToString before float.Parse, so it parses
                                // whatever numeric type the JSON deserializer returned.
                                exchangeRate = float.Parse(data[dataKey].ToString());
                                break;
                            }

                            default:
                                break;
                        }
                    }
                }
				
            }
        }
        
        AmazonShopping.SetCategory(amazonCategory);
        AmazonShopping.SetSearchTerm(amazonSearchTerm);
        // The rate is scaled by 0.04. With the default rate 1.0, the popup gets 0.04.
        AmazonShopping.SetExchangeRate(exchangeRate*0.04f);
        AmazonShopping.SetCurrency("Gems");
        AmazonShopping.ShowPopup ();
    }

    /// <summary>
    /// Called by the Amazon service status event. A true status reveals the button that Start hid.
    /// A false status leaves it hidden.
    /// </summary>
    public void HandleServiceStatusResponseHandler(bool value)
    {
        if (value && (amazonButton != null))
        {
            amazonButton.gameObject.SetActiveRecursively(true);
        }
    }

    public void HandlePurchaseResponse(List<float> values)
    {
        string envarString = string.Empty;
        
        try
        {
            envarString = Muneris.GetCargo();
        }
        catch (Exception e)
        {
            Debug.LogWarning("Fail to get Envar, " + e.Message);         
        }
        
        // Only "exchangeRate" is read here, with the same default of 1.0 as OnClickAmazon.
        float exchangeRate = 1.0f;
       if(!string.IsNullOrEmpty(envarString))
        {
            IDictionary envarDictionary = (IDictionary) MiniJSON.Json.Deserialize(envarString);
            
            foreach(string key in envarDictionary.Keys)
            {
                if(key == "amazonShopping")
                {
                    IDictionary data = (IDictionary)envarDictionary[key];
                    foreach(string dataKey in data.Keys)
                    {
                        switch (dataKey)
                        {
                            case "exchangeRate":
                            {
								
								Debug.Log("HandlePurchaseResponse: " + data[dataKey].ToString());
								
                                exchangeRate = float.Parse(data[dataKey].ToString());
                                break;
                            }
                            default:
                                break;
                        }
                    }
                }             
            }
        }
		
		// Each cost is truncated on its own. With rate 1, costs 60 and 30 give 2.4 → 2 and 1.2 →
		// 1, so totalGems is 3. Any cost under 25 adds 0.
		int totalGems = 0;
		foreach (float cost in values)
		{
			totalGems += (int)(cost * 0.04f * exchangeRate);
		}

		Localization localization = Localization.instance;
		
		// When the total is zero, nothing is purchased and no popup appears.
		if (totalGems > 0)
		{
			Hashtable attributeMap = new Hashtable();
			attributeMap.Add("Title", localization.Get("txt_IAPSuccessTitle"));
			
			// The gem count is passed as a negative amount.
			Manager.UpgradeManager.Purchase(BuyUnit.Gems, -totalGems);
			
			attributeMap.Add("Message", string.Format(localization.Get("txt_ReceivedGems"), totalGems));
			attributeMap.Add("PopupIcon", "icon_caution");
			attributeMap.Add("OKButtonLabel", " ");
			attributeMap.Add("CancelButtonVisible", "False");
			attributeMap.Add("CloseButtonVisible", "false");
			
			string keyString = 1.ToString();
			Definition def = new Definition(keyString);
			
			def.AttributeMap = attributeMap;
			
			Manager.PopupManager.ShowPopup((PopupController.PopupHandler)null, def);
		}
    }
}
