/*
 * Sends replies over Photon with the same steps as RequestManager, but with CustomResponse codes.
 * Each method adds the code under ParamKeyBasic.EventCode to the caller's Hashtable and raises
 * EventCode.CustomEvent. Requests and responses therefore share one event byte, and receivers must
 * read the EventCode entry to know which is which. A table that already holds an EventCode entry
 * makes Hashtable.Add throw before anything is sent.
 */
using System.Collections;
using UnityEngine;

public class ResponseManager : NetworkManager
{
	/// <summary>
	/// Generic form that takes any CustomResponse code. The named methods fix the code.
	/// </summary>
	public void SendCustomResponse(CustomResponse customResponse, Hashtable evData)
	{
		Debug.Log("Send"+customResponse);
		evData.Add(ParamKeyBasic.EventCode,customResponse);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent,evData);
	}

	public void SendResponseClientReady (Hashtable evData)
	{
		Debug.Log("SendResponseClientReady");
		evData.Add(ParamKeyBasic.EventCode,CustomResponse.ClientReady);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent,evData);
	}

	public void SendResponseStartSetup (Hashtable evData)
	{
		Debug.Log("SendResponseStartSetup");
		evData.Add(ParamKeyBasic.EventCode,CustomResponse.StartSetup);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent,evData);
	}

	public void SendResponseStartGame (Hashtable evData)
	{
		Debug.Log("SendResponseStartGame");
		evData.Add(ParamKeyBasic.EventCode,CustomResponse.StartGame);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent,evData);
	}

	public void SendResponseHeroMove (Hashtable evData)
	{
		// The log line is prefixed with seconds since startup, so the timing of hero-move replies
		// can be read from the log.
		Debug.Log(Time.realtimeSinceStartup+" SendResponseHeroMove");
		evData.Add(ParamKeyBasic.EventCode,CustomResponse.HeroMove);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent,evData);
	}

	public void SendResponseSpecialAttack (Hashtable evData)
	{
		Debug.Log("SendResponseSpecialAttack");
		evData.Add(ParamKeyBasic.EventCode,CustomResponse.SpecialAttack);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent,evData);
	}

	public void SendResponseSummon (Hashtable evData)
	{
		Debug.Log("SendResponseSummon");
		evData.Add(ParamKeyBasic.EventCode,CustomResponse.SummonUnit);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent,evData);
	}

	public void SendResponseUseItem (Hashtable evData)
	{
		Debug.Log("SendResponseUseItem");
		evData.Add(ParamKeyBasic.EventCode,CustomResponse.UseItem);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent,evData);
	}

	public void SendResponseUpgradeMP (Hashtable evData)
	{
		Debug.Log("SendResponseUpgradeMP");
		evData.Add(ParamKeyBasic.EventCode,CustomResponse.UpgradeMP);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent,evData);
	}

	public void SendResponsePVPProfile (Hashtable evData)
	{
		Debug.Log("SendResponsePVPProfile");
		evData.Add(ParamKeyBasic.EventCode, CustomResponse.PVPProfile);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent,evData);
	}

	public void SendResponseGameReady (Hashtable evData)
	{
		Debug.Log("SendResponseGameReady");
		evData.Add(ParamKeyBasic.EventCode, CustomResponse.StartGameReady);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent, evData);
	}

	public void SendResponseRetry(Hashtable evData)
	{
		Debug.Log("SendResponseRetry");
		evData.Add(ParamKeyBasic.EventCode, CustomResponse.Retry);
		Manager.PhotonNetworkManager.RaiseEvent((byte)EventCode.CustomEvent, evData);
	}
}
