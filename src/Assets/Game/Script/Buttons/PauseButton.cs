/*
 * Pauses the level behind the pause popup; PauseInGame both pauses and, while paused, resumes.
 */
using UnityEngine;
using System.Collections;

public class PauseButton : MonoBehaviour
{
	LevelManager levelManager;

	void OnClick()
	{
		if(levelManager == null)
		{
			levelManager = GameObject.Find("GameCore").GetComponent<LevelManager>();
		}
		// A second tap while paused is ignored.
		if(levelManager.isGamePaused())
		{
			return;
		}
		Definition pauseDef = new Definition(((int)PopupType.Pause).ToString());
		pauseDef.AttributeMap = new Hashtable();
		// No popup, no pause.
		if(Manager.PopupManager.ShowPopup(PauseResponse, pauseDef) != null)
		{
			levelManager.PauseInGame();
		}
	}

	// resume, restart and exit all leave the pause
	void PauseResponse(PopupResponse response)
	{
		// Every response but FinishShow resumes; the paused check stops a second resume.
		if(response != PopupResponse.FinishShow && levelManager.isGamePaused())
		{
			levelManager.PauseInGame();
		}
	}
}
