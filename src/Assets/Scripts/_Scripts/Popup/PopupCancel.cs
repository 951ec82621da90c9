/*
 * Forwards a click on its object to the assigned popup's CancelPressed.
 */
using UnityEngine;


public class PopupCancel : MonoBehaviour
{
	public PopupController popController;
	
	public void OnClick()
	{	
		popController.CancelPressed();
	}
}
