/*
 * Forwards a click on its object to the assigned popup's ConfirmPressed.
 */
using UnityEngine;


public class PopupConfirm : MonoBehaviour
{
	public PopupController popController;
	
	public void OnClick()
	{
		popController.ConfirmPressed();
	}
}
