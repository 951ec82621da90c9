/*
 * Offers to unlock one dungeon for coins or gems. SetupPopUp reads the currency and price from the
 * definition and checks the selected profile's unlock state and balance. It then sets the message,
 * price and buy button to match, with isLocked recording that the player cannot afford it.
 * ConfirmPressed spends the price through the upgrade manager, reports Confirm and hides the popup
 * through the popup manager, and FinishHide then destroys the object.
 */
using UnityEngine;
using Definition = ixrinia.belrivik.Data.Definition;
using Configuration = ixrinia.belrivik.Data.Configuration;


public class DungeonPopup : PopupController {
	
	[SerializeField] private TweenScaleWithBounce animationObject;
	[SerializeField] private UISprite screenPlane;
	[SerializeField] private UISprite dungeonIcon;
	[SerializeField] private UISprite unitIcon;
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private UILabel descriptionLabel;
	[SerializeField] private UILabel priceLabel;
	[SerializeField] private UILabel messageLabel;
	[SerializeField] private UIEnhancedImageButton buyButton;
	[SerializeField] private UILabel buyButtonLabel;
	
	
	private Definition def;
	private Configuration config;
	
	private int dungeonID = 1;
	private int unlockPrice;
	private const string KEY_BUY_UNIT = "buyUnit";
	private const string KEY_UPGRADE_PRICE = "unlockPrice";	

	private BuyUnit buyUnit = BuyUnit.Gems;
	
	private bool isLocked;
	
	private bool comingSoon;
	
	private UserProfileManager userProfileMgr;
	
	
	public override PopupType GetPopupType() {
		return PopupType.Dungeon;
	}
	
	public override void SetupPopUp(PopupHandler pHandler, Definition pDef) {
		userProfileMgr = Manager.UserProfileManager;
		
		def = pDef;
		responseHandler = pHandler;
		
		Localization localization = Localization.instance;
		
		if(def.AttributeMap["ComingSoon"] != null) {
			comingSoon = bool.Parse(def.GetAttributeValue("ComingSoon"));
		}
		
		// Enum.Parse throws if the buyUnit attribute is missing or names no BuyUnit member, so
		// every dungeon definition needs it.
		buyUnit = (BuyUnit)System.Enum.Parse(typeof(BuyUnit), def.GetAttributeValue(KEY_BUY_UNIT));
		unitIcon.spriteName = (buyUnit == BuyUnit.Coins) ? "icon_gold" : "icon_gem";
		
		nameLabel.text = Localization.instance.Get(def.GetAttributeValue("DisplayName"));
		
		// An already unlocked dungeon skips the price and leaves unlockPrice at 0, so the popup
		// takes the free OK path below.
		if(!Manager.UserProfileManager.GetSelectedProfile().IsDungeonUnlocked(pDef.Id))
		{
			unlockPrice = int.Parse(def.GetAttributeValue(KEY_UPGRADE_PRICE));
			{
			if (buyUnit == BuyUnit.Coins) {
				// Locked means the price exceeds the balance in the chosen currency: a 500-gem
				// price against 300 gems locks, and 300 against 300 does not.
				isLocked = unlockPrice > Manager.UserProfileManager.GetSelectedProfile().Coins;
			}
			else if (buyUnit == BuyUnit.Gems) {
				isLocked = unlockPrice > Manager.UserProfileManager.GetSelectedProfile().Gems;
			}}
		}
		else 
		{
			isLocked = false;
		}
		dungeonIcon.spriteName = def.GetAttributeValue("icon_on");
		dungeonID = def.Id;
		
		descriptionLabel.text = def.GetAttributeValue("Description");
		
		if(isLocked)
		{
			buyButton.enabled = false;
			// The not-enough message is formatted with the localized currency name, looked up as
			// "txt_" plus the enum member name, for example txt_Gems.
			messageLabel.text = string.Format(localization.Get("txt_DungeonNotEnoughCoins"), 
				localization.Get("txt_" + System.Enum.GetName(typeof(BuyUnit), buyUnit)));
		} else {
			buyButton.enabled = true;
			// A zero price shows an OK button with no price or currency icon, and ComingSoon
			// blanks the message instead of showing the unlocked text.
			if(unlockPrice == 0)
			{	
				if(comingSoon) {
					messageLabel.text = " ";
				} else {
					messageLabel.text = localization.Get("txt_DungeonUnlocked1");
				}	
				buyButtonLabel.text = localization.Get("txt_OK");
				priceLabel.enabled = false;
				unitIcon.enabled = false;
			}
			else
			{
				priceLabel.text = unlockPrice.ToString();
				messageLabel.text = localization.Get("txt_DungeonUnlocked2");
			}
		}
		
		isReady = true;
	}
	
	public override void Show() {
		this.GetComponent<UIPanel>().enabled = true;
		screenPlane.enabled = false;
		screenPlane.gameObject.active = true;
		isShowing = true;
		isReady = false;
		
		if(animationObject) {
			animationObject.eventReceiver = this.gameObject;
			animationObject.callWhenFinished = "OnShowAnimationEnd";
			animationObject.reverseTween = false;
			animationObject.Reset();
			animationObject.enabled = true;
		} else {
			OnShowAnimationEnd();
		}
	}
	
	public override void Hide() {
		screenPlane.enabled = false;
		isReady = false;
		
		if(animationObject) {
			animationObject.eventReceiver = this.gameObject;
			animationObject.callWhenFinished = "OnHideAnimationEnd";
			animationObject.reverseTween = true;
			animationObject.Reset();
			animationObject.enabled = true;
		} else {
			OnHideAnimationEnd();
		}
	}
	
	public override void FinishShow() {
		screenPlane.enabled = true;
        base.FinishShow ();
	}
	
	public override void FinishHide() {
		this.GetComponent<UIPanel>().enabled = false;
		screenPlane.gameObject.active = false;
        base.FinishHide();
		
		Destroy(this.gameObject);
	}


	public override void ConfirmPressed() {
		// Presses are ignored unless the popup is marked both ready and showing; Show and Hide
		// both clear isReady.
		if(isReady && isShowing) {
			//Unlock the selected dungeon
			UnlockDungeon();
			
			// 해제하고
			if(responseHandler != null) {
				responseHandler(PopupResponse.Confirm);
			}
			Manager.PopupManager.HidePopup(showTicket);
			
		}
	}

	public void UnlockDungeon()
	{
		// Nothing is spent for a locked dungeon.
		if(isLocked)
		{
			return;
		}

		int unlocked = Manager.UpgradeManager.Purchase(buyUnit, unlockPrice);

		// A negative result from Purchase triggers a second call with the price negated.
		if(unlocked < 0)
		{
			Manager.UpgradeManager.Purchase(buyUnit, -unlockPrice);		
		}
	}

}
