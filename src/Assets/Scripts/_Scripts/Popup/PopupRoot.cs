/*
 * Holds an inspector-assigned array of popup controllers and has no behaviour.
 */
using UnityEngine;

public class PopupRoot : MonoBehaviour {

	public PopupController[] preloadPopupList;


}
