/*
 * Shows the end-of-battle result. SetupPopUp reads a Definition for the title, the hero, the coin
 * and gem totals, the picked item icons and the background, and leaves the child UIPanels
 * disabled. Show fades an alpha tween in, and FadeInFinished then turns on the panels, the
 * backgrounds and, on victory, the hero animation before fading the tween back out. The OK button,
 * subscribed in OnEnable, goes through ConfirmPressed, so the owner receives Confirm and the popup
 * is hidden by ticket. FinishHide disables the panels and destroys the popup.
 */
using UnityEngine;

public class ResultPopup : PopupController
{
    [SerializeField]
    private UISprite screenPlane;
    [SerializeField]
    private UILabel resultTitleLabel;
    [SerializeField]
    private UILabel resultTitleLabelOutline;
    [SerializeField]
    private Color victoryColor;
    [SerializeField]
    private Color failColor;
    [SerializeField]
    private Color drawColor;
    [SerializeField]
    private UILabel okButtonLabel;
    [SerializeField]
    private UILabel[] coinLabels;
    [SerializeField]
    private GameObject okButton;
    [SerializeField]
    private Transform[] dummyHero;
    /// <summary>
    /// Filled with the child UIPanels in SetupPopUp; Start, FadeInFinished and FinishHide switch
    /// the whole set off or on together.
    /// </summary>
    private UIPanel[] panalGroup;
    [SerializeField]
    private UIPanel itemPanel;
    [SerializeField]
    private UITable itemTable;
    [SerializeField]
    private ResultItem iconPrefab;
    [SerializeField]
    private TweenAlpha animationObject;
    [SerializeField]
    private tk2dSprite[] bgGroup;
    [SerializeField]
    private tk2dSpriteCollectionData[] bgData;
    [SerializeField]
    private Transform gemsInfo;
    [SerializeField]
    private Transform coinsInfo;
    
    private Definition def;
    private Configuration config;
    private int heroIndex;
    private int iconScale = 82;

    //--------- define attribute key ---------
    public const string KEY_BATTLE_RESULT = "BattleResult";
    public const string KEY_RESULT_TITLE = "ResultTitle";
    public const string KEY_SELECTED_HERO = "SelectedHero";
    public const string KEY_AWARD_COIN_NUM = "AwardCoinNum";
    public const string KEY_PICKED_COIN_NUM = "PickedCoinNum";
    public const string KEY_PICKED_ITEM_ICONS = "PickedItemIcons";
    public const string KEY_AWARD_GEM_NUM = "AwardGemNum";
    public const string KEY_PICKED_GEM_NUM = "PickedGemNum";
    public const string KEY_BATTLE_REULT = "BattleResult";

    public override PopupType GetPopupType()
    {
        return PopupType.Result;
    }

    void Start()
    {
        // Keeps the panels and backgrounds hidden until the fade-in has finished.
        foreach (UIPanel panal in panalGroup)
        {
            if (panal != null)
                panal.enabled = false;
        }

        for (int i = 0; i < bgGroup.Length; i++)
        {
            bgGroup[i].gameObject.active = false;
        }
    }

    void OnEnable()
    {
        UIButtonEventDispatcher dispatcher = okButton.GetComponent<UIButtonEventDispatcher>();
        if (dispatcher != null)
        {
            // The OK button confirms the result through ConfirmPressed.
            dispatcher.ClickHandler += HandleBackButtonClick;
        }
    }

    public override void SetupPopUp(PopupHandler pHandler, Definition pDef)
    {
        responseHandler = pHandler;

        if (pDef.AttributeMap[KEY_SELECTED_HERO] != null)
        {
            string tempString = (string)pDef.AttributeMap[KEY_SELECTED_HERO];
			// The hero number follows the first four characters and is 1-based, so "xxxx3" gives
			// heroIndex 2. Every dummy hero is hidden here, and FadeInFinished reactivates only
			// that one.
			heroIndex = int.Parse(tempString.Substring(4)) - 1;
        
            for (int i = 0; i < dummyHero.Length; i++)
            {
				dummyHero[i].gameObject.SetActiveRecursively(false);
            }
        }

        if (pDef.AttributeMap[KEY_RESULT_TITLE] != null)
        {
            // The title attribute is compared with the WinLoseOpt names; FadeInFinished later
            // checks this label text to decide whether to play the victory animation.
            if (pDef.GetAttributeValue(KEY_RESULT_TITLE) == WinLoseOpt.Victory.ToString())
            {
                resultTitleLabel.text = Localization.instance.Get("txt_Victory");
                resultTitleLabel.color = victoryColor;
            }
            else if (pDef.GetAttributeValue(KEY_RESULT_TITLE) == WinLoseOpt.Fail.ToString())
            {
                resultTitleLabel.text = Localization.instance.Get("txt_Fail");
                resultTitleLabel.color = failColor;
            }
            else if (pDef.GetAttributeValue(KEY_RESULT_TITLE) == WinLoseOpt.Draw.ToString())
            {
                resultTitleLabel.text = Localization.instance.Get("txt_Draw");
                resultTitleLabel.color = drawColor;
            }
        }

        // The coins shown are the award plus the picked amount, so 120 + 35 shows 155. A missing
        // value counts as 0, and a non-numeric one makes int.Parse throw.
        int totalCoinNum = 0;
        if (pDef.AttributeMap[KEY_AWARD_COIN_NUM] != null)
        {
            totalCoinNum += int.Parse(pDef.GetAttributeValue(KEY_AWARD_COIN_NUM));				
        }
        if (pDef.AttributeMap[KEY_PICKED_COIN_NUM] != null)
        {
            totalCoinNum += int.Parse(pDef.GetAttributeValue(KEY_PICKED_COIN_NUM));	
            
        }
        coinLabels[2].text = totalCoinNum.ToString();

        int totalGemNum = 0;
        if (pDef.AttributeMap[KEY_AWARD_GEM_NUM] != null)
        {
            totalGemNum += int.Parse(pDef.GetAttributeValue(KEY_AWARD_GEM_NUM));
        }
        if (pDef.AttributeMap[KEY_PICKED_GEM_NUM] != null)
        {
            totalGemNum += int.Parse(pDef.GetAttributeValue(KEY_PICKED_GEM_NUM));

        }
        coinLabels[5].text = totalGemNum.ToString();

        // With no gems, the gem row is hidden and the coin row moves down 50 units.
        if (totalGemNum == 0)
        {
            gemsInfo.gameObject.SetActiveRecursively(false);
            coinsInfo.localPosition = new Vector3(coinsInfo.localPosition.x, coinsInfo.localPosition.y - 50f, coinsInfo.localPosition.z);
        }

        // Unlike the title, this attribute holds a WinLoseOpt value itself and is cast, not
        // parsed.
        if (pDef.AttributeMap[KEY_BATTLE_RESULT] != null)
        {
            // winner only 
            if ((WinLoseOpt)pDef.AttributeMap[KEY_BATTLE_RESULT] == WinLoseOpt.Victory && pDef.AttributeMap[KEY_PICKED_ITEM_ICONS] != null)
            {
                // Item icons, given as comma-separated sprite names, are added only on victory.
                string[] itemIconStringGroup = pDef.GetAttributeValue(KEY_PICKED_ITEM_ICONS).Split(',');
                for (int i = 0; i < itemIconStringGroup.Length; i++)
                {
                    ResultItem item = (ResultItem)Instantiate(iconPrefab);
                    item.ItemIcon.spriteName = itemIconStringGroup[i];
                    item.ItemIcon.MakePixelPerfect();

                    Transform itemTransform = item.transform;
                    itemTransform.parent = itemTable.transform;

                    item.gameObject.transform.localPosition = Vector3.zero;
                    item.gameObject.transform.localScale = Vector3.one;

                    UIPanel uiPanel = item.GetComponent<UIPanel>();
                    if (uiPanel != null)
                    {
                        Destroy(uiPanel);
                    }
                }
                // Lays the new items out once, after all of them have been parented.
                itemTable.Reposition();
            }
           
            // change background
            if ((WinLoseOpt)pDef.AttributeMap[KEY_BATTLE_RESULT] == WinLoseOpt.Victory ||
               (WinLoseOpt)pDef.AttributeMap[KEY_BATTLE_RESULT] == WinLoseOpt.Draw)
            {

                // Victory and Draw share the win background from bgData[0], and Fail uses
                // bgData[1]; ForceBuild rebuilds the sprite after the switch.
                bgGroup[0].SwitchCollectionAndSprite(bgData[0], bgGroup[0].GetSpriteIdByName("results_bg_win"));
            }
            else if ((WinLoseOpt)pDef.AttributeMap[KEY_BATTLE_RESULT] == WinLoseOpt.Fail)
            {
                bgGroup[0].SwitchCollectionAndSprite(bgData[1], bgGroup[0].GetSpriteIdByName("results_bg_lost"));
            }
            bgGroup[0].ForceBuild();
        }            
        
        // The panels are looked up only once, and later setups reuse the same list.
        if (panalGroup == null)
        {
            panalGroup = GetComponentsInChildren<UIPanel>();            
        }
        foreach (UIPanel panal in panalGroup)
        {
            if (panal != null)
                panal.enabled = false;
        }

        isReady = true;
    }

    public override void Show()
    {
        Debug.Log(Time.time + "Show");
        screenPlane.enabled = true;
        screenPlane.gameObject.active = true;

        if (animationObject)
        {
            animationObject.eventReceiver = gameObject;
            // The show has two stages: a fade from 0 to 1 calls FadeInFinished, which turns the
            // content on and fades from 1 to 0 before OnShowAnimationEnd.
            animationObject.callWhenFinished = "FadeInFinished";
            animationObject.from = 0;
            animationObject.to = 1;
            animationObject.Reset();
            animationObject.enabled = true;
        }
        else
        {
            FadeInFinished();
        }
    }

    private void FadeInFinished()
    {
        foreach (UIPanel panal in panalGroup)
        {
            if (panal != null)
                panal.enabled = true;
        }

        for (int i = 0; i < bgGroup.Length; i++)
        {
            bgGroup[i].gameObject.active = true;
        }

        // Relies on SetupPopUp having set the victory text; heroIndex picks which dummy plays
        // Hurray.
        if (resultTitleLabel.text == Localization.instance.Get("txt_Victory"))
        {
            dummyHero[heroIndex].gameObject.SetActiveRecursively(true);
            dummyHero[heroIndex].animation.Play("Hurray");
        }

        isShowing = true;
        // Input stays blocked until FinishShow runs after the second fade.
        isReady = false;

        if (animationObject)
        {
            animationObject.eventReceiver = gameObject;
            animationObject.callWhenFinished = "OnShowAnimationEnd";
            animationObject.from = 1;
            animationObject.to = 0;
            animationObject.Reset();
            animationObject.enabled = true;
        }
        else
        {
            OnShowAnimationEnd();
        }
    }

    public override void Hide()
    {
        // The plane stays enabled while the tween fades back to 1.
        screenPlane.enabled = true;
        isReady = false;

        if (animationObject)
        {
            // With no receiver, the tween's finish calls nothing on this popup.
            animationObject.eventReceiver = null;
            animationObject.from = 0;
            animationObject.to = 1;
            animationObject.Reset();
            animationObject.enabled = true;
        }
        else
        {
        }
    }

    public override void FinishShow()
    {
        Debug.Log(Time.time + "FinishShow");
        screenPlane.enabled = true;
        base.FinishShow();
    }

    public override void FinishHide()
    {
        Debug.Log(Time.time + "FinishHide");
        foreach (UIPanel panal in panalGroup)
        {
            if (panal != null)
                panal.enabled = false;
        }
        
        screenPlane.gameObject.active = false;

        base.FinishHide();
        // The popup is destroyed after every hide.
        Destroy(gameObject);
    }

    private void HandleBackButtonClick(GameObject sender)
    {
        ConfirmPressed();
    }
}
