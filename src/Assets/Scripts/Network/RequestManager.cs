/*
 * Sends the local side's requests to the other player over Photon. Each method logs its name, adds
 * a CustomRequest code under ParamKeyBasic.EventCode to the caller's Hashtable, and raises it as
 * the one EventCode.CustomEvent, so receivers tell requests apart only by that entry. The caller's
 * table is changed in place. Because Hashtable.Add throws on an existing key, a table that has
 * already been sent must not be passed again until its code entry is removed.
 */
using System.Collections;
using UnityEngine;

public class RequestManager : NetworkManager
{
	private HutongGames.PlayMaker.Actions.SummonControl summonControl;
	private UnitManager unitManager;

	/// <summary>
	/// Generic form that takes any CustomRequest code. The named methods below do the same steps
	/// with a fixed code.
	/// </summary>
	public void SendCustomRequest(CustomRequest customRequest, Hashtable evData)
	{
		Debug.Log("Send"+customRequest);
		evData.Add(ParamKeyBasic.EventCode,customRequest);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent,evData);
	}


	/// <summary>
	/// Tags the data with SendRejectPVP.
	/// </summary>
	public void SendRequestPVPAlert (Hashtable evData)
	{
		Debug.Log("SendRequestPVPAlert");
		evData.Add(ParamKeyBasic.EventCode,CustomRequest.SendRejectPVP);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent,evData);
	}
	
	public void SendRequestClientReady (Hashtable evData)
	{
		Debug.Log("SendRequestClientReady");
		evData.Add(ParamKeyBasic.EventCode,CustomRequest.SendReady);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent,evData);
	}

	public void SendRequestStartSetup (Hashtable evData)
	{
		Debug.Log("SendRequestStartSetup");
		evData.Add(ParamKeyBasic.EventCode,CustomRequest.SendStartSetup);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent,evData);
	}

	public void SendRequestStartGame (Hashtable evData)
	{
		Debug.Log("SendRequestStartGame");
		evData.Add(ParamKeyBasic.EventCode,CustomRequest.SendStartGame);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent,evData);
	}

	/// <summary>
	/// DataSync and HeroMove are raised without a log line, unlike the other requests.
	/// </summary>
	public void SendRequestDataSync (Hashtable evData)
	{
		evData.Add(ParamKeyBasic.EventCode,CustomRequest.DataSync);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent,evData);
	}

	public void SendRequestHeroMove (Hashtable evData)
	{
		evData.Add(ParamKeyBasic.EventCode,CustomRequest.HeroMove);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent,evData);
	}

	public void SendRequestSummon (Hashtable evData)
	{
		Debug.Log("SendRequestSummon");
		evData.Add(ParamKeyBasic.EventCode,CustomRequest.SummonUnit);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent,evData);
	}

	public void SendRequestSpecialAttack (Hashtable evData)
	{
		Debug.Log("SendRequestSpecialAttack");
		evData.Add(ParamKeyBasic.EventCode,CustomRequest.SpecialAttack);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent,evData);
	}

	public void SendRequestUseItem (Hashtable evData)
	{
		Debug.Log("SendRequestUseItem");
		evData.Add(ParamKeyBasic.EventCode,CustomRequest.UseItem);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent,evData);
	}

	public void SendRequestUpgradeMP (Hashtable evData)
	{
		Debug.Log("SendRequestUpgradeMP");
		evData.Add(ParamKeyBasic.EventCode,CustomRequest.UpgradeMP);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent,evData);
	}

	public void SendRequestPVPProfile (Hashtable evData)
	{
		Debug.Log("SendRequestPVPProfile");
		evData.Add(ParamKeyBasic.EventCode,CustomRequest.PVPProfile);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent,evData);
	}

	/// <summary>
	/// Tags with StartGameReady, which is a different code from the SendStartGame used by
	/// SendRequestStartGame.
	/// </summary>
	public void SendStartGameReady (Hashtable evData)
	{
		Debug.Log("SendRequestStartGame");
		evData.Add(ParamKeyBasic.EventCode,CustomRequest.StartGameReady);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent,evData);
	}

	public void SendRequestGameEnd(Hashtable evData)
	{
		Debug.Log("SendRequestGameEnd");
		evData.Add(ParamKeyBasic.EventCode, CustomRequest.GameEnd);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent, evData);
	}
	
	public void SendRequestRetryResult(Hashtable evData)
	{
		Debug.Log("SendRequestRetryResult");
		evData.Add(ParamKeyBasic.EventCode, CustomRequest.Retry);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent, evData);
	}
}
