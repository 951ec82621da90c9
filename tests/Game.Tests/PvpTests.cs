using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;
using Xunit;

// PvP over the Photon stand-in: the game on one side, and on the other a second client that the test drives as the other game would.
public class PvpTests
{
	// The other player's client: what it is sent arrives as the wire delivers it.
	class Peer
	{
		public readonly PhotonNetworkManager Net = new PhotonNetworkManager();
		public readonly List<Hashtable> Got = new List<Hashtable>();

		public Peer()
		{
			Net.CustomEventHandler += (code, evData) => Got.Add(evData);
			Net.ConnectToMaster("YOUR_PHOTON_APP_ID", "1.0", "Guest");
			Service();
		}

		public void Service() { Net.Service(); Net.Service(); }

		// The last event carrying this request or response code.
		public Hashtable Last(object code) { return Got.LastOrDefault(d => System.Convert.ToInt32(d[(int)ParamKeyBasic.EventCode]) == System.Convert.ToInt32(code)); }

		public void Send(object code, params object[] pairs)
		{
			Hashtable evData = new Hashtable { { ParamKeyBasic.EventCode, code } };
			for (int i = 0; i < pairs.Length; i += 2) evData.Add(pairs[i], pairs[i + 1]);
			Net.RaiseEvent(100, evData);
		}
	}

	// The game as it starts, with a client of its own (Manager keeps one for the process), on the Title scene.
	static PhotonNetworkManager StartGame()
	{
		typeof(Manager).GetField("photonNetworkManager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		Game.Start();
		Game.Load("Title", "MessagePopup");
		Engine.Frames(3);
		return Manager.PhotonNetworkManager;
	}

	static string Shown(PopupType type)
	{
		PopupController popup = Manager.PopupManager.GetPopupByType(type);
		return popup == null ? null : string.Join("|", popup.GetComponentsInChildren<UILabel>().Select(l => l.text).Where(t => t != null && t.StartsWith("txt_")));
	}

	// A button of the popup showing, pressed once its opening animation is over.
	static void Press<T>(PopupType type) where T : Component
	{
		Engine.RunFor(0.5f);
		Manager.PopupManager.GetPopupByType(type).GetComponentInChildren<T>().SendMessage("OnClick");
		Engine.RunFor(0.5f);
	}

	[Fact]
	public void TheGameHostsARoomAndAsksWhenAPlayerJoins()
	{
		PhotonNetworkManager host = StartGame();
		Assert.Equal(ClientState.Joined, host.State);
		Assert.True(host.IsHost());
		Assert.Equal(SystemInfo.deviceUniqueIdentifier + "000", host.CurrentRoom.Name);
		Assert.Equal(2, host.CurrentRoom.MaxPlayers);
		Assert.Equal("Hero1", host.CurrentRoom.CustomProperties["SelectedHero"]);

		Peer guest = new Peer();
		Assert.Equal("Player", guest.Net.Rooms[host.CurrentRoom.Name].CustomProperties["HostPlayer"]);
		guest.Net.JoinRandomRoom(new Hashtable { { "AllowJoin", true } }, 2);
		guest.Service();
		Engine.Frames(2);
		Assert.Equal("txt_ReadyForChallenge|txt_Yes|txt_No", Shown(PopupType.Massage));

		// No: the other player is told, as the wire carries it
		Press<PopupCancel>(PopupType.Massage);
		guest.Service();
		Hashtable told = guest.Last(CustomRequest.SendRejectPVP);
		Assert.Equal(true, told[(int)ParamKeyLobby.RejectPVPAlert]);
	}
}
