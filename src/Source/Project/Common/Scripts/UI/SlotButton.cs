/*
 * Shows one fillable button whose sprite comes from a Definition's "icon" attribute, with a cancel
 * sprite shown only while it is filled. SetupButton fills it either from a Definition or by
 * resolving an internal key through a Configuration. On the press-down edge, OnPress notifies
 * pressHandler, then resets the button to the blank sprite and clears Def.
 */
using UnityEngine;

/// <summary>
/// Represent a slot for user to fill.
/// </summary>

public class SlotButton : MonoBehaviour
{
    public delegate void PressHandler(SlotButton slotButton);
    public UIImageButton button;
    public UISprite cancel;

    public PressHandler pressHandler;

    private Definition def;

    private string BLANK_ICON_NAME = "popup_select_blankicon";

    public Definition Def
    {
        get { return def; }
        set { def = value; }
    }

    public void SetupButton(Configuration config, string key)
    {
        def = config.GetDefinitionByInternalKey(key);
        SetupButton(def);
    }

    public void SetupButton(Definition def)
    {
        this.def = def;
        if (def == null)
        {
            button.normalSprite = BLANK_ICON_NAME;
            cancel.enabled = false;
        }
        else
        {
            button.normalSprite = def.GetAttributeValue("icon");
            cancel.enabled = true;
        }
        // Hover and pressed states reuse the normal sprite, so the icon looks the same in every
        // button state. MakePixelPerfect then resizes the target to the new sprite.
        button.hoverSprite = button.normalSprite;
        button.pressedSprite = button.normalSprite;
        button.target.spriteName = button.normalSprite;
        button.target.MakePixelPerfect();
    }

    public void OnPress(bool isPressed)
    {
        // Only the press-down half of a press acts; the release call returns here.
        if (!isPressed)
        {
            return;
        }
        Debug.Log(this + " pressed , empty this slot");
        // The handler runs before the reset, so it can still read Def. The button is blanked
        // whether or not a handler is set.
        if (pressHandler != null)
        {
            pressHandler(this);
        }

        button.normalSprite = BLANK_ICON_NAME;
        cancel.enabled = false;

        button.hoverSprite = button.normalSprite;
        button.pressedSprite = button.normalSprite;
        button.target.spriteName = button.normalSprite;
        button.target.MakePixelPerfect();
        def = null;
    }
}
