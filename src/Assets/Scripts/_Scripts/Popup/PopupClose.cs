/*
 * Forwards a click on its object to the assigned popup's ClosePressed.
 */
using UnityEngine;




public class PopupClose : MonoBehaviour
{
	public PopupController popController;
	
	public void OnClick()
	{
		popController.ClosePressed();
	}
	
}
