using UnityEngine;
using System.Collections;

/// <summary>
/// wrapper class for the "Reset" button.
/// </summary>
public class ResetButton : MonoBehaviour 
{
	[SerializeField] private UserProfilePanel userProfielPanel;

	/// <summary>
	/// Raises the press event.
	/// </summary>
	/// <param name="isPressed">if set to <c>true</c> [is pressed].</param>
	public void OnPress(bool isPressed)
	{
		// Only the press-down edge opens the warning. The release is ignored, so one tap shows one
		// popup.
		if (isPressed == false)
		{
			return;
		}
		
		ShowResetWarningPoup();
	}

	/// <summary>
	/// Shows the reset warning poup.
	/// </summary>
	public void ShowResetWarningPoup()
	{
		Hashtable hash = new Hashtable();
		hash.Add("Title", Localization.instance.Get("txt_Reset"));
		hash.Add("Message", Localization.instance.Get("txt_RestoreProfileMsg"));
		hash.Add("OKButtonLabel", Localization.instance.Get("txt_Yes"));
		hash.Add("CancelButtonLabel", Localization.instance.Get("txt_No"));
		hash.Add("PopupIcon", "icon_caution");

		// The popup is chosen by the numeric value of PopupType.Massage, passed as a string id.
		string id = ((int)PopupType.Massage).ToString();
		Definition def = new Definition(id);
		def.AttributeMap = hash;

		Manager.PopupManager.ShowPopup(PressResetWarningPopup, def);
	}

	/// <summary>
	/// Presses the reset warning popup.
	/// </summary>
	/// <param name="response">The response.</param>
	private void PressResetWarningPopup(PopupResponse response)
	{
		switch (response)
		{
			// Restore runs before reload, so the reload reads the default values.
			case PopupResponse.Confirm:
				// restore default...
				Manager.UserProfileManager.RestoreDefaultProfile(Manager.UserProfileManager.GetSelectedProfile().HeroKey);

				// reload current profile
				Manager.UserProfileManager.GetSelectedProfile().ReloadUserProfile();

				if(userProfielPanel != null)
				{
					// The hero key is "Hero" plus a 1-based number. For example, "Hero2" becomes
					// "2", which gives index 1. Any other prefix length breaks int.Parse.
					int summonIndex = int.Parse(Manager.UserProfileManager.GetSelectedHero().Substring(4)) - 1; 
					// re-setup current settings
					userProfielPanel.SetupUserProfile(summonIndex);
				}
				break;

			case PopupResponse.Cancel:
				 break;

			case PopupResponse.Close:
				 break;
		}
	}
}
