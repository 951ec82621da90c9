/*
 * Lays six shop packages on a circle, hides or shifts the free-coins controls depending on whether
 * offers are on hand, and plays the shop's scale tween in and out. FinishShow swaps the background
 * music to the shop's clip and keeps the one it replaced in the same field. FinishHide plays that
 * field back, so the two music steps depend on running in that order.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopPopup : PopupController {

	[SerializeField]
	private UISprite screenPlane;
	[SerializeField]
	private Transform coinInfo;
    [SerializeField]
    private UISprite freeCoinsBtn;
    [SerializeField]
    private UILabel freeCoinsLable;

    [SerializeField]
    private TweenScaleWithBounce animationObject;

    [SerializeField]
    private Transform package;
    [SerializeField]
    private ShopPackage shopPackage;

    [SerializeField]
    private AudioClip audioClip;
    /// <summary>
    /// Declared here but not used by any of this class's methods.
    /// </summary>
    private AudioSource playingClip;

    public override PopupType GetPopupType()
    {
        return PopupType.Shop;
    }

    /// <summary>
    /// On Android only, releasing the Escape key (the system back button) closes the shop.
    /// </summary>
    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                this.ClosePressed();
            }
        }
    }

    public override void SetupPopUp(PopupHandler pHandler, Definition pDef)
    {
        // The Definition is not used: setup goes through the three-argument overload with a null
        // Configuration and a null Definition.
        SetupPopUp(pHandler, null, null);
    }

    public override void SetupPopUp(PopupHandler pHandler, Configuration pConfig, Definition pDef)
    {
        responseHandler = pHandler;

        ShopPackage tmpShopPackage;
        // The package IDs are fixed here rather than taken from the Configuration or Definition.
        List<string> packageIDList = new List<string>(new string[] { "package1", "package2", "package3", "package4", "package5", "package6" });
        // The packages sit on a circle of radius 200 about the origin, 60 degrees apart, so six
        // IDs fill it exactly.
        float distanceFromCenter = 200;
        float angleOffset = Mathf.PI / 3;
        Vector2 renderCenter = Vector2.zero;
        int pivotCount = 0;

        foreach (string packageID in packageIDList)
        {
            tmpShopPackage = (ShopPackage)Instantiate(shopPackage);
            Transform shopPackageTransform = tmpShopPackage.gameObject.transform;
            shopPackageTransform.parent = package;
            shopPackageTransform.localScale = Vector3.one;
            Vector3 packagePos = Vector3.one;
            // The angle runs from the top, going clockwise: package 0 sits at (0, 200) and package
            // 1 at about (173, 100). The z stays 1 because packagePos starts as Vector3.one.
            packagePos.x = renderCenter.x + distanceFromCenter * Mathf.Sin(angleOffset * pivotCount);
            packagePos.y = renderCenter.y + distanceFromCenter * Mathf.Cos(angleOffset * pivotCount);
            shopPackageTransform.localPosition = packagePos;
            tmpShopPackage.SetupPackage(packageID);
            ++pivotCount;
        }

        Debug.Log(">> M2.HasOffers = " + Manager.M2Wrapper.HasOffers());
        if (!Manager.M2Wrapper.HasOffers())
        {
            if (freeCoinsBtn != null && freeCoinsLable != null)
            {
                freeCoinsBtn.enabled = false;
                freeCoinsLable.enabled = false;
                // The collider on the button's parent is also turned off, so the hidden button
                // can't still be tapped.
                freeCoinsBtn.transform.parent.collider.enabled = false;
            }
        }
        else
        {
            if (coinInfo != null)
            {
                // Moves the coin display to x = 30 when offers exist, keeping its y and z.
                coinInfo.localPosition = new Vector3(30, coinInfo.localPosition.y, coinInfo.localPosition.z);
            }
        }

        isReady = true;
    }

    public override void Show()
    {
        // Unlike the other popups, the screen plane is drawn right away rather than after the
        // opening tween.
        screenPlane.enabled = true;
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

        //Switch bgm for shopPanel
        if (audioClip)
        {
            // The field that held the shop clip now keeps the music it replaced, so FinishHide can
            // play that music back.
            AudioClip tempClip = Manager.Audio.SoundControl.BgmSound;
            Manager.Audio.PlayBackgroundMusic(audioClip);
            audioClip = tempClip;
        }
    }

    public override void FinishHide()
    {
        GetComponent<UIPanel>().enabled = false;
        screenPlane.gameObject.active = false;
        base.FinishHide();
        // Destroy only takes effect at the end of the frame, so the music restore below still
        // runs.
        Destroy(this.gameObject);

        //Restore bgm
        if (audioClip)
        {
            Manager.Audio.PlayBackgroundMusic(audioClip);
        }
    }

    public void FreeGemPressed()
    {
        Debug.Log("on FreeGemPressed!!!");
        Manager.M2Wrapper.ShowOffers();
    }
}
