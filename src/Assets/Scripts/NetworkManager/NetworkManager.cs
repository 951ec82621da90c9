/*
 * Checks whether a received event Hashtable carries a given custom request or response code.
 */
using System;

using UnityEngine;
using System.Collections;

public class NetworkManager : MonoBehaviour
{
	public bool CheckCustomRequestCode(CustomRequest customCode, Hashtable evData)
	{
		
		// The stored value is turned into a string and parsed as an enum name or number. A missing
		// key or an unknown name throws rather than returning false.
		CustomRequest packetParsedCode = (CustomRequest)Enum.Parse(typeof(CustomRequest),evData[CustomKey.CustomRequest].ToString());
		if(packetParsedCode != customCode)
		{
			return false;
		}

		// DataSync and HeroMove codes are matched without logging. Every other request code logs
		// on a match.
		if(packetParsedCode != CustomRequest.DataSync && packetParsedCode !=CustomRequest.HeroMove)
		{
			Debug.Log(Time.realtimeSinceStartup + " Event code recevied. Receive : " + packetParsedCode + " , handle : " + customCode);
		}
		return true;
	}
	
	public bool CheckCustomResponseCode(CustomResponse customCode,Hashtable evData)
	{
		
		CustomResponse packetParsedCode = (CustomResponse)Enum.Parse(typeof(CustomResponse),evData[ResponseKey.CustomResponse].ToString());
		
		if(packetParsedCode != customCode)
		{
			return false;
		}
		Debug.Log(Time.realtimeSinceStartup + " Event code recevied. Receive : " + packetParsedCode + " , handle : " + customCode);
		return true;
	}

	
}
