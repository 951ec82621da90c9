/*
 * Drives the in-game pause menu. SetupPopUp fills the labels and the position from a Definition's
 * attributes. Show and Hide play a bouncing scale tween, and its end callbacks hand control back
 * to the popup manager. The buttons report Cancel, Confirm or Close to the stored response
 * handler, then hide the popup by ticket. Restart and exit first open a message popup, and
 * isShowingAlert marks that state so Escape closes the alert instead of resuming. Banner ads are
 * loaded in FinishShow and hidden in FinishHide, and the popup destroys itself once hidden.
 */
using UnityEngine;
using System;
using System.Collections;

public class PausePopup : PopupController
{
	[SerializeField]private UISprite screenPlane;
	[SerializeField]private UILabel title;
	[SerializeField]private UILabel continueButtonLabel;
	[SerializeField]private UILabel restartButtonLabel;
	[SerializeField]private UILabel exitButtonLabel;
	[SerializeField]private GameObject continueButton;
	[SerializeField]private GameObject restartButton;
	[SerializeField]private GameObject exitButton;
	[SerializeField]private TweenScaleWithBounce animationObject;

	private Definition def;
    /// <summary>
    /// Set while a restart or exit confirmation is open; Escape then closes that alert, and the
    /// alert's Cancel or Close callback clears it.
    /// </summary>
    private bool isShowingAlert = false;
    /// <summary>
    /// Set once the demo Win button in OnGUI2 has been pressed, so its notice label stays on
    /// screen.
    /// </summary>
    private bool pressWin = false;

    void Update()
    {
        // Escape is ignored until the popup is shown and its show tween has finished, so a press
        // during the animation does nothing.
        if (isShowing && isReady && Input.GetKeyDown(KeyCode.Escape))
        {
            if (isShowingAlert)
            {
                isShowingAlert = false;
                // HideLastPopup closes the most recent popup, which here is the confirmation
                // opened by RestartPressed or ExitPressed, while the pause menu stays.
                Manager.PopupManager.HideLastPopup();
            }
            else
            {
                ResumeGame();
            }
        }
    }
	
	public override PopupType GetPopupType()
	{
		return PopupType.Pause;
	}
	
	public override void SetupPopUp(PopupHandler pHandler, Definition pDef)
	{
		responseHandler = pHandler;

		def = pDef;
		
		// Expects "x,y" in local units, so "10,-20" moves the tween object to (10, -20, -1). Any
		// other number of parts is ignored, and a non-numeric part makes float.Parse throw.
		if(pDef.AttributeMap["PopupPosition"] != null)
		{
			string[] value = pDef.GetAttributeValue("PopupPosition").Split(',');
			if(value.Length == 2)
			{
				animationObject.transform.localPosition = new Vector3(float.Parse(value[0]), float.Parse(value[1]), -1f);
			}
		}

		if(pDef.AttributeMap["Title"] != null)
		{
			title.text = pDef.GetAttributeValue("Title");
		}

		if(pDef.AttributeMap["ContinueButtonLabel"] != null)
		{
			continueButtonLabel.text = pDef.GetAttributeValue("ContinueButtonLabel");
		}

        if (pDef.AttributeMap["ExitButtonLabel"] != null)
		{
			exitButtonLabel.text = pDef.GetAttributeValue("ExitButtonLabel");
		}

        // In the tutorial scene the restart button is hidden and continue and exit are placed at x
        // = -120 and 120; the restart label is then never set.
        if (Manager.SceneManager.CurrentScene.ToString() == Enum.GetName(typeof(Scene), Scene.Tutorial))
        {
            restartButton.gameObject.SetActiveRecursively(false);
            continueButton.transform.localPosition = new Vector3(-120, 0, 0);
            exitButton.transform.localPosition = new Vector3(120, 0, 0);
        }
        else if (pDef.AttributeMap["RestartButtonLabel"] != null)
        {
            restartButtonLabel.text = pDef.GetAttributeValue("RestartButtonLabel"); 
        }

        // Setup leaves the popup ready, but Show clears the flag again until FinishShow runs.
        isReady = true;
	}
	
	public override void Show()
	{
		GetComponent<UIPanel>().enabled = true;
		screenPlane.enabled = true;
		screenPlane.gameObject.active = true;
		
		isShowing = true;
		// Input is blocked from here until the base FinishShow sets isReady after the tween.
		isReady = false;
			
		if (animationObject)
		{
			animationObject.eventReceiver = gameObject;
			// The tween calls this method by name on eventReceiver when it finishes;
			// OnShowAnimationEnd reports the popup back to the popup manager.
			animationObject.callWhenFinished = "OnShowAnimationEnd";
			animationObject.reverseTween = false;
			animationObject.Reset();
			animationObject.enabled = true;
		}
		else
		{
			// Without a tween the show completes at once.
			OnShowAnimationEnd();	
		}
	}
	
	public override void Hide()
	{
		// The dim plane switches off at the start of the hide, before the reverse tween plays.
		screenPlane.enabled = false;		
		isReady = false;
				
		if (animationObject)
		{
			animationObject.eventReceiver = gameObject;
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
		if(Manager.M2Wrapper != null)
		{
			Manager.M2Wrapper.LoadBannerAds();
		}
		screenPlane.enabled = true;
		base.FinishShow();
	}
	
	public override void FinishHide()
	{
		if(Manager.M2Wrapper != null)
		{
			Manager.M2Wrapper.HideBannerAds();
		}
		GetComponent<UIPanel>().enabled = false;
		screenPlane.gameObject.active = false;
		
		base.FinishHide();
		// Each instance is destroyed after hiding, so every pause needs a fresh popup.
		Destroy(gameObject);
	}

    public void RestartPressed()
    {
        Localization L = Localization.instance;

        if (isReady && isShowing)
        {
            Hashtable alertAttributes = new Hashtable();

            // Attributes for a generic message popup; the texts are localization keys looked up at
            // press time.
            alertAttributes.Add("Title", L.Get("txt_Warning"));
            alertAttributes.Add("Message", L.Get("txt_RestartMsg"));
            alertAttributes.Add("CloseButtonVisible", "false");
            alertAttributes.Add("PopupIcon", "icon_caution");

            // The message popup type is addressed by its enum value written as a string key.
            int defKey = (int)PopupType.Massage;
            Definition def = new Definition(defKey.ToString());
            def.AttributeMap = alertAttributes;

            // ConfirmRestart receives the alert's answer, and the pause popup stays open
            // underneath until then.
            Manager.PopupManager.ShowPopup(ConfirmRestart, def);
            isShowingAlert = true;
        }
    }

    public void ResumeGame()
    {
        if (isReady && isShowing)
        {
            if (responseHandler != null)
            {
                // Resuming is reported to the owner as Cancel.
                responseHandler(PopupResponse.Cancel);
            }

            Manager.PopupManager.HidePopup(showTicket);
        }
    }

    public void ExitPressed()
	{
        Localization L = Localization.instance;
        if (isReady && isShowing)
        {
            // The tutorial exits without asking for confirmation.
            if (Manager.SceneManager.CurrentScene.ToString() == Enum.GetName(typeof(Scene), Scene.Tutorial))//exit tutorial
            {
                ConfirmExit(PopupResponse.Confirm);
            }
            else
            {
                Hashtable alertAttributes = new Hashtable();

                alertAttributes.Add("Title", L.Get("txt_CWarning"));
                alertAttributes.Add("Message", L.Get("txt_ExitMsg"));
                alertAttributes.Add("CloseButtonVisible", "false");
                alertAttributes.Add("PopupIcon", "icon_caution");

                int defKey = (int)PopupType.Massage;
                Definition def = new Definition(defKey.ToString());
                def.AttributeMap = alertAttributes;

                Manager.PopupManager.ShowPopup(ConfirmExit, def);
                isShowingAlert = true;
            }
        }
	}

    void ConfirmExit(PopupResponse response)
    {
        switch (response)
        {
            case PopupResponse.Confirm:
                // On Confirm the code reports Close to the owner, hides this popup, and marks the
                // tutorial passed, saving the profile only the first time. It then loads Option if
                // the last scene was Option, otherwise MapSelection.
                Manager.UserProfileManager.ActiveTutorial = false;
                if (isReady && isShowing)
                {
                    if (responseHandler != null)
                    {
                        responseHandler(PopupResponse.Close);
                    }

                    Manager.PopupManager.HidePopup(showTicket);
                }

                if (Manager.UserProfileManager.isPassedTutorial == false)
                {
                    Manager.UserProfileManager.isPassedTutorial = true;
                    Manager.UserProfileManager.GetSelectedProfile().SaveUserProfile();
                }
                Debug.Log("ConfirmExit - LastScene :" + Enum.GetName(typeof(Scene), Manager.SceneManager.LastScene));

                if (Manager.SceneManager.LastScene == Scene.Option)
                {
                    Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Option);
                }
                else
                {
                    Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);
                }
                break;
            case PopupResponse.Cancel:
            case PopupResponse.Close:
                // Declining only clears the alert flag, and the pause menu remains open.
                isShowingAlert = false;
                break;
        }
    }

    void ConfirmRestart(PopupResponse response)
    {
        switch (response)
        {
            case PopupResponse.Confirm:
                if (isReady && isShowing)
                {
                    if (responseHandler != null)
                    {
                        // Restart is reported as Confirm before PlayGame is reloaded behind a
                        // loading screen.
                        responseHandler(PopupResponse.Confirm);
                    }

                    Manager.PopupManager.HidePopup(showTicket);
                }
                Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.PlayGame);
                break;
            case PopupResponse.Cancel:
            case PopupResponse.Close:
                isShowingAlert = false;
                break;
        }
    }


    //--------- for demo ---------

    public void OnGUI2()
    {
        // Demo shortcut in PVE mode only: a 100x100 button at the right edge, centred vertically,
        // forces a win through the LevelManager on the GameCore object.
        if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE)
        {
            // Alpha 0 draws the button invisibly while it still takes clicks.
            GUI.color = new Color(0, 0, 0, 0);
            if (GUI.Button(new Rect(Screen.width - 100, Screen.height / 2 - 50, 100, 100), "Win"))
            {
                pressWin = true;
                LevelManager levelManager = GameObject.Find("GameCore").GetComponent<LevelManager>();
                levelManager.ProcessGameEnd(PlayerWinLose.Win);
            }
            if (pressWin)
            {
                GUI.color = new Color(1, 1, 1, 1);
                GUI.Label(new Rect(Screen.width - 100, Screen.height / 2 - 50, 100, 100), "Pressed \"Win\"\nPress continue and wait to win");
            }
        }
    }
}
