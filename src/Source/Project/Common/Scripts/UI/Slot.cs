/*
 * Shows one selectable slot: an icon button plus an overlay sprite, holding the Definition placed
 * in it and its slotId. Start hooks the button's dispatcher to HandleSlotButtonClick. That handler
 * forwards a click to clickHandler only when the slot is clickable and filled. SetupSlot fills or
 * blanks the slot and makes it clickable, and ClearSlot empties it. LockSlot switches clickable
 * and swaps the overlay between the cancel and lock sprites.
 */
using UnityEngine;

/// <summary>
/// Represent a slot for user to fill.
/// </summary>

public class Slot : MonoBehaviour
{
    public delegate void ClickSlotHandler(Slot sender);
    public ClickSlotHandler clickHandler;

    public bool clickable;

    [SerializeField]
    private UISprite cancel;

    [SerializeField]
	private UIImageButton slotButton;

	public Animation animation;
	private Definition def;
	/// <summary>
	/// -1 until the three-argument SetupSlot assigns an index; the one-argument overload reuses
	/// whatever value is here.
	/// </summary>
	public int slotId = -1;
	[SerializeField]
	private Color blankColor = Color.white;

	private string BLANK_ICON_NAME = "icon_blank";
	private string CANCEL_ICON_NAME = "btn_NO_2";
	private string LOCK_ICON_NAME = "icon_lock";

	public Definition Def
	{
		get { return def; }
		set { def = value; }
	}

	private void Start()
	{
		// The dispatcher is looked up on the button's object; if none is found, the slot never
		// reacts to clicks.
		UIButtonEventDispatcher dispatcher = slotButton.GetComponent<UIButtonEventDispatcher>();
		if (dispatcher != null)
		{
			dispatcher.ClickHandler += HandleSlotButtonClick;
		}
	}

    public void SetupSlot (Definition def)
    {
		// Refills the slot with its current slotId and handler. It does nothing while no handler
		// has been set, so it only has an effect after the three-argument overload has run.
		if (clickHandler != null)
		{
			SetupSlot(def, slotId, clickHandler);
		}
	}

    public void SetupSlot(Definition def, int slotId, ClickSlotHandler clickDelegate)
    {
        this.slotId = slotId;
        this.def = def;
		this.clickHandler = clickDelegate;

        // A null def leaves the slot blank, with icon and overlay hidden, but the slot still ends
        // up clickable.
        if (def == null)
        {
            slotButton.target.enabled = false;
            cancel.enabled = false;
        }
        else
        {
            slotButton.target.spriteName = def.GetAttributeValue("icon");
            slotButton.target.enabled = true;
            cancel.spriteName = CANCEL_ICON_NAME;
            cancel.enabled = true;
            ActiveAnimation.Play(animation, AnimationOrTween.Direction.Forward);
        }
        clickable = true;
    }

    public bool ClearSlot()
    {
        Debug.Log("ClearSlot:" + slotId);
        // Returns false for an already empty slot so callers can tell whether anything was
        // removed. slotId and clickHandler are kept for later refills.
        if (def == null)
        {
            return false;
        }
        slotButton.target.enabled = false;
        cancel.enabled = false;

        def = null;
        return true;
    }

    public void LockSlot(bool isLock)
    {
        // Unlocking a slot that is already clickable returns early and leaves its overlay sprite
        // unchanged.
        if(!isLock && clickable)
        {
            return;
        }
		clickable = !isLock;
		if (isLock)
        {
            cancel.spriteName = LOCK_ICON_NAME;
            // Resets any rotation on the overlay so the lock icon shows unrotated.
            cancel.transform.localEulerAngles = Vector3.zero;
        }
        else
        {
            cancel.spriteName = CANCEL_ICON_NAME;
        }
     }

	private void HandleSlotButtonClick(GameObject sender)
	{
		if (!clickable)
		{
			return;
		}

		// An empty slot ignores clicks even while clickable.
		if (clickHandler != null && def != null)
		{
			clickHandler(this);
		}
	}
}
