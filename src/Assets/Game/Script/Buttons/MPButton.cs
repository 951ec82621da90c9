/*
 * Upgrades the MP generator when tapped, if the level is below the maximum and MP covers the cost;
 * alone the upgrade is local, while in PVP the host upgrades and a guest waits for the host's
 * answer before mpLevelUpHandler fires.
 */
using UnityEngine;
using System.Collections;

public class MPButton : MonoBehaviour
{
	public delegate void MPLevelUpHandler();

	public MPLevelUpHandler mpLevelUpHandler;

	bool allowPass = true;
	bool waitingResponse;
	MPGenerator mpGenerator;

	public bool AllowPass
	{
		get{return allowPass;}
		set{allowPass=value;}
	}

	void Start()
	{
		mpGenerator = GameObject.Find("GameCore").GetComponent<MPGenerator>();
		if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP)
		{
			// Only PVP listens for the host's answer.
			Manager.PhotonNetworkManager.CustomEventHandler += HandleResponseUpgradeMP;
		}
	}

	void OnClick()
	{
		// waitingResponse blocks repeat taps from a guest until the host replies.
		if(!allowPass || waitingResponse || mpGenerator.IsMaxMPLevel() || MPGenerator.PlayerMP < mpGenerator.RequireMP)
		{
			return;
		}
		if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP)
		{
			Hashtable evData = new Hashtable();
			if(Manager.PhotonNetworkManager.IsHost())
			{
				if(!mpGenerator.UpgradeMPGenerator())
				{
					return;
				}
				// The host reports its own upgrade to the other side only after it has succeeded.
				evData.Add((int)ParamKeyUpgradeMP.IsHostUpgrade, true);
				Manager.RequestManager.SendRequestUpgradeMP(evData);
				LevelUp();
			}
			else
			{
				// the host upgrades and answers
				evData.Add((int)ParamKeyUpgradeMP.IsHostUpgrade, false);
				Manager.RequestManager.SendRequestUpgradeMP(evData);
				waitingResponse = true;
			}
		}
		else if(mpGenerator.UpgradeMPGenerator())
		{
			LevelUp();
		}
	}

	void LevelUp()
	{
		if(mpLevelUpHandler != null)
		{
			mpLevelUpHandler();
		}
	}

	public void HandleResponseUpgradeMP(byte eventCode, Hashtable evData)
	{
		if(!Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.UpgradeMP, evData))
		{
			return;
		}
		// Cleared before the keys are checked, so even an incomplete answer unblocks the button.
		waitingResponse = false;
		if(!evData.Contains((int)ParamKeyUpgradeMP.UpgradeSuccess) || !evData.Contains((int)ParamKeyUpgradeMP.MPData))
		{
			Debug.Log("Require ParamKeyUpgradeMP not found");
			return;
		}
		if((bool)evData[(int)ParamKeyUpgradeMP.UpgradeSuccess])
		{
			// The host's MP data replaces the local values before the effect plays.
			mpGenerator.SyncMPInfo((MPData)evData[(int)ParamKeyUpgradeMP.MPData]);
			mpGenerator.PlayUpLevelEffect(UnitOwner.Player);
			LevelUp();
		}
	}
}
