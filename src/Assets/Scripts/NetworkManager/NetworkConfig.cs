/*
 * Holds shared string key constants for network code.
 */
using UnityEngine;

public class NetworkConfig 
{
	public const string PROPS_PRIORITY = "Priority";
}
