/*
 * Base for the popups. It holds the ticket the popup manager uses to hide a popup, the owner's
 * response handler, and the isReady and isShowing flags. The animation-end methods report back to
 * the popup manager, and FinishShow and FinishHide update the flags and notify the handler. Each
 * of the three press methods acts only when both flags are set; it reports its response, then asks
 * the manager to hide the popup by ticket.
 */
using UnityEngine;

public class PopupController : MonoBehaviour {

	public const string KEY_OK_BTN_LABEL = "OKButtonLabel";

	/// <summary>
	/// Identifies this popup to PopupManager.HidePopup.
	/// </summary>
	public int showTicket;

	public PopupHandler responseHandler;

	public bool SkipAnimation {
		get{
			return skipAnimation;
		}
		set{
			skipAnimation = value;
		}
	}
	protected bool skipAnimation;

	public bool IsReady
	{
		get{
			return isReady;
		}
		set{ 
			isReady = value;
		}
	}
	protected bool isReady;
	protected bool isShowing;

	public delegate void PopupHandler(PopupResponse response);

	public virtual PopupType GetPopupType()
	{
		return PopupType.None;
	}

	public virtual void Show()
	{
		Debug.Log("Show");
	}

	public virtual void Hide()
	{
		Debug.Log("Hide");
	}

	public virtual void OnShowAnimationEnd()
	{
		Manager.PopupManager.OnPopupShowFinished(this);
	}

	public virtual void OnHideAnimationEnd()
	{
		Manager.PopupManager.OnPopupHideFinished(this);
	}

	public virtual void FinishShow()
	{
		// After a subclass Show clears isReady, this call enables presses again.
		isReady = true;

		if(responseHandler != null)
		{
			responseHandler(PopupResponse.FinishShow);
		}
	}

	public virtual void FinishHide()
	{
		isShowing = false;

		if(responseHandler != null)
		{
			responseHandler(PopupResponse.FinishHide);
		}
	}

	public virtual void SetupPopUp(PopupHandler pHandler, Definition pDef)
	{
		Debug.Log("SetupPopUp");
	}	

	public virtual void SetupPopUp(PopupHandler pHandler, Configuration pConfig, Definition pDef)
	{
		Debug.Log("SetupPopUp");
	}
	
	public virtual void ConfirmPressed()
	{
		if(isReady && isShowing)
		{
			if(responseHandler != null)
			{
				responseHandler(PopupResponse.Confirm);
			}
			Manager.PopupManager.HidePopup(showTicket);
		}
	}
	
	public virtual void CancelPressed()
	{
		if(isReady && isShowing)
		{
			if(responseHandler != null)
			{
				responseHandler(PopupResponse.Cancel);
			}
			Manager.PopupManager.HidePopup(showTicket);
		}
	}
	
	public virtual void ClosePressed()
	{
		if(isReady && isShowing)
		{
			if(responseHandler != null)
			{
				responseHandler(PopupResponse.Close);
			}
            // Of the three presses, only Close plays the close sound.
            Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.PopupClose);
			Manager.PopupManager.HidePopup(showTicket);
		}
	}

}
