/*
 * Shows gem-to-coin transfer packages, one per coin package definition in the package config, on
 * the same circle layout as the shop. Each package calls TransferPressed with its gem and coin
 * amounts. TransferPressed either makes the transfer and plays floating "-gems / +coins" labels,
 * or opens a not-enough-gems message whose confirm opens the shop. A flag set by GetGemsPressed
 * makes FinishHide open the shop after this popup is gone.
 */
using UnityEngine;
using System.Collections;

public class TransferPopup : PopupController
{

    [SerializeField]
    private UISprite screenPlane;
    [SerializeField]
    private UILabel title;
    [SerializeField]
    private UIImageButton closeButton;

    [SerializeField]
    private TweenScaleWithBounce animationObject;

    [SerializeField]
    private UILabel transferCoinEffect;
    [SerializeField]
    private UILabel transferGemEffect;
    [SerializeField]
    private CoinInfo coinInfo;

    [SerializeField]
    private TransferPackage transferPackage;
    [SerializeField]
    private Transform package;

    /// <summary>
    /// The tweens are taken from the effect labels during setup, so every method that uses them
    /// must run after SetupPopUp.
    /// </summary>
    Vector3 initCoinPos;
    Vector3 initGemPos;
    TweenPosition tweenTransferCoinPos;
    TweenPosition tweenTransferGemPos;
    TweenColor tweenTransferCoinColor;
    TweenColor tweenTransferGemColor;

    private Definition def;

    private Configuration config;

    /// <summary>
    /// Set by GetGemsPressed and read once in FinishHide, which clears it.
    /// </summary>
    bool moreGemsPressed = false;

    /// <summary>
    /// Default amounts; every call to TransferPressed replaces both.
    /// </summary>
    int transferGemNum = 1;
    int transferCoinsNum = 100;

    public override PopupType GetPopupType()
    {
        return PopupType.Transfer;
    }

    public override void SetupPopUp(PopupHandler pHandler, Definition pDef)
    {
        responseHandler = pHandler;

        def = pDef;
        Localization loc = Localization.instance;

        TransferPackage tmpTransferPackage;
        ArrayList coinPackageList = Manager.PackageConfig.GetCoinPackageList();
        float distanceFromCenter = 200;
        float angleOffset = Mathf.PI / 3;
        Vector2 renderCenter = Vector2.zero;
        int pivotCount = 0;

        // Packages follow the config list in order; more than six would wrap past the circle and
        // overlap the first ones.
        foreach (Definition coinPackageDef in coinPackageList)
        {
            tmpTransferPackage = (TransferPackage)Instantiate(transferPackage);
            Transform packageTransform = tmpTransferPackage.gameObject.transform;
            packageTransform.parent = package;
            packageTransform.localScale = Vector3.one;
            Vector3 packagePos = Vector3.one;
            packagePos.x = renderCenter.x + distanceFromCenter * Mathf.Sin(angleOffset * pivotCount);
            packagePos.y = renderCenter.y + distanceFromCenter * Mathf.Cos(angleOffset * pivotCount);
            packageTransform.localPosition = packagePos;
            // TransferPressed is passed as the callback, so the package reports its gem and coin
            // amounts back to this popup.
            tmpTransferPackage.SetupPackage(coinPackageDef, TransferPressed);
            ++pivotCount;
        }

        title.text = loc.Get("txt_TransferTitle");

        tweenTransferCoinPos = transferCoinEffect.GetComponent<TweenPosition>();
        tweenTransferCoinColor = transferCoinEffect.GetComponent<TweenColor>();
        tweenTransferGemPos = transferGemEffect.GetComponent<TweenPosition>();
        tweenTransferGemColor = transferGemEffect.GetComponent<TweenColor>();

        // The effect labels start empty so that nothing floats before the first transfer.
        transferCoinEffect.text = string.Empty;
        transferGemEffect.text = string.Empty;

        isReady = true;
    }

    public override void SetupPopUp(PopupHandler pHandler, Configuration pConfig, Definition pDef)
    {
        responseHandler = pHandler;

        // The Configuration is not used; setup is the same as the two-argument overload.
        SetupPopUp(pHandler, pDef);
    }

    public override void Show()
    {
        GetComponent<UIPanel>().enabled = true;
        screenPlane.enabled = false;
        screenPlane.gameObject.active = true;
        isShowing = true;
        isReady = false;

        if (animationObject)
        {
            animationObject.eventReceiver = this.gameObject;
            animationObject.callWhenFinished = "OnShowAnimationEnd";
            animationObject.reverseTween = false;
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
        screenPlane.enabled = false;

        isReady = false;
        if (animationObject)
        {
            animationObject.eventReceiver = this.gameObject;
            animationObject.callWhenFinished = "OnHideAnimationEnd";
            animationObject.reverseTween = true;
            animationObject.Reset();
            animationObject.enabled = true;
        }
        else
        {
            OnHideAnimationEnd();
        }
    }

    public override void FinishShow()
    {
        screenPlane.enabled = true;
        base.FinishShow();
    }

    public override void FinishHide()
    {
        GetComponent<UIPanel>().enabled = false;
        screenPlane.gameObject.active = false;
        base.FinishHide();
        Destroy(this.gameObject);

        // FinishHide opens the shop after this popup has started to tear down, so the two popups
        // are never shown at once.
        if (moreGemsPressed)
        {
            Manager.PopupManager.ShowPopup(PopupType.Shop, null, null, null);
            moreGemsPressed = false;
        }
    }

    public override void ClosePressed()
    {
        // Closing is ignored while the close button is inactive, and this covers the back button
        // too.
        if (!closeButton.gameObject.active)
        {
            return;
        }
        base.ClosePressed();
    }

    private void GetGemsPressed()
    {
        this.ClosePressed();
        // The flag is set only after the close request, and it is read when FinishHide runs at the
        // end of the hide.
        this.moreGemsPressed = true;
    }

    private void EndCoinPosTransfer()
    {
        // Restarts both colour tweens, which TransferPressed left reset but disabled.
        tweenTransferCoinColor.Reset();
        tweenTransferCoinColor.enabled = true;
        tweenTransferGemColor.Reset();
        tweenTransferGemColor.enabled = true;
    }

    private void TransferPressed(int gemNum, int coinNum)
    {
        transferCoinsNum = coinNum;
        transferGemNum = gemNum;

        // A transfer needs a nonzero gem amount no larger than the selected profile's gems. Asking
        // for 0 gems, or for 5 while holding 3, goes to the not-enough-gems message instead.
        if (Manager.UserProfileManager.GetSelectedProfile().Gems >= transferGemNum && transferGemNum != 0)
        {
            Manager.M2Wrapper.TransferGemToCoin(transferGemNum, transferCoinsNum);
            // The profile is read again after the transfer so that the coin display animates to
            // the new totals.
            coinInfo.SetupCoinAnimation(Manager.UserProfileManager.GetSelectedProfile().Gems, Manager.UserProfileManager.GetSelectedProfile().Coins);

            // For a package of 1 gem and 100 coins the labels read "- 1" and "+ 100".
            transferGemEffect.text = "- " + transferGemNum;
            transferCoinEffect.text = "+ " + transferCoinsNum;
            tweenTransferCoinPos.Reset();
            tweenTransferCoinPos.enabled = true;
            tweenTransferGemPos.Reset();
            tweenTransferGemPos.enabled = true;
            // The colour tweens are rewound but left off, so the labels float with their starting
            // colour until EndCoinPosTransfer turns them on.
            tweenTransferCoinColor.Reset();
            tweenTransferCoinColor.enabled = false;
            tweenTransferGemColor.Reset();
            tweenTransferGemColor.enabled = false;

            Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Button02);
        }
        else
        {
            Localization loc = Localization.instance;

            // Both button labels are blank and the close button is hidden, so the message can be
            // left only through its OK or cancel buttons.
            Hashtable attributeMap = new Hashtable { { "Title",                     loc.Get("txt_NotEnoughGemsTitle") }, 
                                                     { "Message",                   loc.Get("txt_NotEnoughGemsMsg") },
                                                     { "PopupIcon",                 "icon_caution" }, 
                                                     { KEY_OK_BTN_LABEL,            " " }, 
                                                     { "CancelButtonLabel",         " " },
                                                     { "CloseButtonVisible",        "false" } };
            // The popup type's number is used as the Definition's ID.
            string popupId = ((int)PopupType.Massage).ToString();
            Definition def = new Definition(popupId);
            def.AttributeMap = attributeMap;

            Manager.PopupManager.ShowPopup(ShopPopupResponse, def);
        }
    }

    void ShopPopupResponse(PopupResponse response)
    {
        switch (response)
        {
            case PopupResponse.Confirm:
                // Confirming the not-enough-gems message opens the shop; cancel and close do
                // nothing.
                Manager.PopupManager.ShowPopup(PopupType.Shop, null, null, null);
                break;
            case PopupResponse.Cancel:
                break;
            case PopupResponse.Close:
                break;
        }
    }
}
