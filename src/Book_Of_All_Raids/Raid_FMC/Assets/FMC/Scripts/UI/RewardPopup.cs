/*
 * Builds a message or reward popup from the attribute map of a Definition and runs its show and
 * hide animation. SetupPopUp reads optional attributes that set the icon, title, messages, buttons
 * and placement, then fills a row of reward items from a semicolon-separated list. Show and Hide
 * each play the same scale tween, forward or reversed, and name the handler it calls when it ends.
 * FinishShow turns the screen plane on, and FinishHide turns the panel off and destroys the popup,
 * so each instance is shown only once.
 */
using UnityEngine;
using System;

public class RewardPopup : PopupController {

    /// <summary>
    /// Its value is a list of "icon,quantity" pairs, each pair ended by ';', for example
    /// "coin,100;gem,5;".
    /// </summary>
    public const string KEY_REWARDED_ITEM = "RewardedItem";

    public const int INDEX_REWARD_ICON = 0;
    public const int INDEX_REWARD_QTY = 1;

    [SerializeField]
    private UISprite screenPlane;
    [SerializeField]
    private UISprite icon;
    [SerializeField]
    private UILabel title;
    [SerializeField]
    private UILabel message;
    [SerializeField]
    private UILabel bottomMessage;
    [SerializeField]
    private UILabel okButtonLabel;
    [SerializeField]
    private UILabel cancelButtonLabel;
    [SerializeField]
    private UIImageButton okButton;
    [SerializeField]
    private UIImageButton cancelButton;
    [SerializeField]
    private UIImageButton closeButton;
    [SerializeField]
    private Transform itemPanel;
    [SerializeField]
    private GameObject itemPrefab;

    [SerializeField]
    private TweenScaleWithBounce animationObject;

    [SerializeField]
    private PopupType popupType = PopupType.Massage;

    private Definition def;

    private Configuration config;

    /// <summary>
    /// Width the reward row is spread across, centred on the item panel's origin. It is used with
    /// integer division, so spacing is rounded down.
    /// </summary>
    private int ITEM_PANEL_WIDTH = 350;

    public override PopupType GetPopupType()
    {
        return popupType;
    }

    /// <summary>
    /// Each attribute is optional: any key the map lacks is skipped, and the prefab's own value
    /// stays. Positions and scales must be exactly two comma-separated numbers; any other count is
    /// ignored. A number that can't be parsed throws instead.
    /// </summary>
    public override void SetupPopUp(PopupHandler pHandler, Definition pDef)
    {
        responseHandler = pHandler;

        def = pDef;

        if (pDef.AttributeMap["PopupPosition"] != null)
        {
            String[] position = pDef.GetAttributeValue("PopupPosition").Split(',');
            if (position.Length == 2)
            {
                // The z of -1 keeps the popup body in front of what it covers; labels below use -3
                // so they draw over the body and icon.
                animationObject.transform.localPosition = new Vector3(float.Parse(position[0]), float.Parse(position[1]), -1);
            }
        }

        if (icon != null)
        {
            if (pDef.AttributeMap["PopupIcon"] != null)
            {
                icon.spriteName = pDef.GetAttributeValue("PopupIcon");
                icon.MakePixelPerfect();
            }
            else
            {
                // With no icon named, the sprite is only hidden, so an icon position can still be
                // applied to it below.
                icon.enabled = false;
            }

            if (pDef.AttributeMap["PopupIconPosition"] != null)
            {
                String[] position = pDef.GetAttributeValue("PopupIconPosition").Split(',');
                if (position.Length == 2)
                {
                    icon.gameObject.transform.localPosition = new Vector3(float.Parse(position[0]), float.Parse(position[1]), -1);
                }
            }
        }

        if (title)
        {
            if (pDef.AttributeMap["Title"] != null)
            {
                title.text = pDef.GetAttributeValue("Title");
            }
            if (pDef.AttributeMap["TitlePosition"] != null)
            {
                String[] position = pDef.GetAttributeValue("TitlePosition").Split(',');
                if (position.Length == 2)
                {
                    title.gameObject.transform.localPosition = new Vector3(float.Parse(position[0]), float.Parse(position[1]), -3);
                }
            }
        }

        if (message)
        {
            if (pDef.AttributeMap["Message"] != null)
            {
                message.text = pDef.GetAttributeValue("Message");
            }
            if (pDef.AttributeMap["MessagePosition"] != null)
            {
                String[] position = pDef.GetAttributeValue("MessagePosition").Split(',');
                if (position.Length == 2)
                {
                    message.gameObject.transform.localPosition = new Vector3(float.Parse(position[0]), float.Parse(position[1]), -3);
                }
            }
            if (pDef.AttributeMap["MessageScale"] != null)
            {
                String[] scale = pDef.GetAttributeValue("MessageScale").Split(',');
                if (scale.Length == 2)
                {
                    message.gameObject.transform.localScale = new Vector3(float.Parse(scale[0]), float.Parse(scale[1]), 1);
                }
            }
            if (pDef.AttributeMap["MessageLineWidth"] != null)
            {
                // The value must be a whole number, for example "300"; any other text makes
                // int.Parse throw.
                int lineWidth = int.Parse(pDef.GetAttributeValue("MessageLineWidth"));
                message.lineWidth = lineWidth;
            }
            if (pDef.AttributeMap["MessagePivot"] != null)
            {
                // The name is matched to a UIWidget.Pivot member ignoring case, so "left" and
                // "Left" both work. An unknown name throws.
                UIWidget.Pivot pivot = (UIWidget.Pivot)Enum.Parse(typeof(UIWidget.Pivot), pDef.GetAttributeValue("MessagePivot"), true);
                message.pivot = pivot;
            }
        }

        if (bottomMessage)
        {
            if (pDef.AttributeMap["BottomMessage"] != null)
            {
                Debug.Log(pDef.GetAttributeValue("BottomMessage"));
                bottomMessage.text = pDef.GetAttributeValue("BottomMessage");
            }
        }

        if (okButton != null)
        {
            // Setting an OK label centres the OK button. The cancel button is kept active but its
            // target is turned off and its label is blanked, so only the OK button is shown unless
            // a cancel label below changes this.
            if (pDef.AttributeMap[KEY_OK_BTN_LABEL] != null)
            {
                okButtonLabel.text = pDef.GetAttributeValue(KEY_OK_BTN_LABEL);

                okButton.transform.localPosition = Vector3.zero;

                if (cancelButton != null)
                {
                    cancelButton.target.enabled = false;
                    cancelButton.gameObject.active = true;
                    cancelButtonLabel.text = " ";
                }
            }
            // The visibility flag must be "true" or "false" in any case. It also blanks the label,
            // so it replaces any OK label set just above.
            if (pDef.AttributeMap["OKButtonVisible"] != null)
            {
                bool visible = Boolean.Parse((String)pDef.AttributeMap["OKButtonVisible"]);
                okButton.target.enabled = visible;
                okButton.gameObject.active = visible;
                okButtonLabel.text = " ";
            }
            if (pDef.AttributeMap["OKButtonPosition"] != null)
            {
                String[] position = pDef.GetAttributeValue("OKButtonPosition").Split(',');
                if (position.Length == 2)
                {
                    okButton.gameObject.transform.localPosition = new Vector3(float.Parse(position[0]), float.Parse(position[1]), 0);
                }
            }
        }

        if (cancelButton != null)
        {
            // This runs after the OK block, so a cancel label overrides the OK centring and
            // spreads the two buttons to x = 120 and x = -120.
            if (pDef.AttributeMap["CancelButtonLabel"] != null)
            {
                cancelButton.target.enabled = true;
                cancelButton.gameObject.active = true;
                cancelButtonLabel.text = pDef.GetAttributeValue("CancelButtonLabel");

                okButton.transform.localPosition = new Vector3(120, 0, 0);
                cancelButton.transform.localPosition = new Vector3(-120, 0, 0);
            }
            // Like the OK flag, this blanks the cancel label, so it overrides a cancel label set
            // just above.
            if (pDef.AttributeMap["CancelButtonVisible"] != null)
            {
                bool visible = Boolean.Parse((String)pDef.AttributeMap["CancelButtonVisible"]);
                cancelButton.target.enabled = visible;
                cancelButton.gameObject.active = visible;
                cancelButtonLabel.text = " ";
            }
        }

        if(closeButton != null)
        {
            if(pDef.AttributeMap["CloseButtonVisible"] != null)
            {
                bool visible = Boolean.Parse((String)pDef.AttributeMap["CloseButtonVisible"]);
                closeButton.target.enabled = visible;
                closeButton.gameObject.active = visible;
            }
        }

        if (pDef.AttributeMap[KEY_REWARDED_ITEM] != null)
        {
            // Splitting "coin,100;gem,5;" gives three parts, and the last part is the empty text
            // after the final ';'.
            String[] rewardList = pDef.GetAttributeValue(KEY_REWARDED_ITEM).Split(';');
            // The last split part is never read, so each pair, the last one too, must end with
            // ';'. An entry after the final ';' is dropped.
            for (int i = 0; i < rewardList.Length - 1; ++i)
            {
                String[] elements = rewardList[i].Split(',');

                // Entries that don't have exactly one comma are skipped, and they leave a gap in
                // the row because i still counts them.
                if (elements.Length == 2)
                {
                    GameObject rewardItem = (GameObject)Instantiate(itemPrefab);
                    UISprite rewardIcon = rewardItem.GetComponentInChildren<UISprite>();
                    rewardIcon.spriteName = elements[INDEX_REWARD_ICON];
                    UILabel qty = rewardItem.GetComponentInChildren<UILabel>();
                    qty.text = "x " + elements[INDEX_REWARD_QTY];
                    // The popup sets the item's parent first and only then its scale and position,
                    // so those values are relative to the item panel.
                    rewardItem.transform.parent = itemPanel;
                    rewardItem.transform.localScale = Vector3.one;
                    Vector3 rewardPos = Vector3.zero;
                    if (rewardList.Length > 2)
                    {
                        // The row spreads across Length - 2, which is the pair count minus one.
                        // With three pairs Length is 4, so the step is 350 / 2 = 175 and the items
                        // land at x = -175, 0 and 175.
                        rewardPos.x = i * (ITEM_PANEL_WIDTH / (rewardList.Length - 2)) - (ITEM_PANEL_WIDTH / 2);
                    }
                    else
                    {
                        // A single pair ("coin,100;" splits into 2 parts) is centred, and dividing
                        // by Length - 2 = 0 is avoided.
                        rewardPos.x = 0;
                    }
                    rewardItem.transform.localPosition = rewardPos;
                }
            }
        }

        // This marks the popup as set up; Show clears the flag again while the opening tween
        // plays.
        isReady = true;
    }

    public override void Show()
    {
        GetComponent<UIPanel>().enabled = true;
        // The screen plane is made active but not drawn during the opening tween; FinishShow draws
        // it once the tween is done.
        screenPlane.enabled = false;
        screenPlane.gameObject.active = true;
        isShowing = true;
        isReady = false;

        // The tween calls the named method on this object when it ends. Reset rewinds it so it can
        // play again from the start.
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
            // Without a tween the end handler runs at once, so the popup still reaches its shown
            // state.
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
            // The same tween played backwards shrinks the popup; its end handler leads on to
            // teardown.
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
        // The popup destroys itself, so it can't be shown again once hidden; each showing needs a
        // new instance.
        Destroy(this.gameObject);
    }
}
