/*
 * Marks whether something came from the host or the client.
 */
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;

public enum EventSender
{
	Host,
	Client
}
