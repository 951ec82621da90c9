/*
 * Keeps a table of friend rows for open Photon rooms. ParseFriendList fills friendDict and
 * friendPic from a friend query result, both keyed by uid. UpdateRoomList then scans the manager's
 * rooms and creates or reuses a FriendListItem for each host or client seat held by a friend. It
 * destroys rows whose seat is gone. roomList and playerList describe the last scan and are
 * replaced together at its end, so the next scan compares against them.
 */
using UnityEngine;

using ExitGames.Client.Photon.LoadBalancing;
    
using System;
using System.Collections;
using System.Collections.Generic;
public class FriendList : MonoBehaviour {
	
	[SerializeField] private GameObject friendListItemObject;
	[SerializeField] private UITable table;
	
	/// <summary>
	/// Room player names are matched against the values of friendDict, not its keys, while
	/// friendPic is looked up through the player ID property.
	/// </summary>
	private Dictionary<string,string> friendDict;	// uid,friendname
	private Dictionary<string,string> friendPic;	// uid,friend pic url
	private Dictionary<string,Room> roomList;	//  roomName, roomObject
	/// <summary>
	/// Keys join the room name with "HostPlayer" or "ClientPlayer", so room "r1" gives
	/// "r1HostPlayer" and "r1ClientPlayer" and each seat of a room has its own row.
	/// </summary>
	private Dictionary<string,FriendListItem> playerList; // roomName hostPlayerID , Item;
	private Lobby lobby;
	
	public Dictionary<string,FriendListItem> PlayerList{
		get{return this.playerList;}
		set{this.playerList = value;}
	}
	public Dictionary<string,string> FriendDict{
		get{return this.friendDict;}
		set{this.friendDict = value;}
	}
	public Lobby Lobby{
		get{return this.lobby;}
		set{this.lobby = value;}
	}
	
	// Use this for initialization
	public void Start () {
		roomList = new Dictionary<string, Room>();
		playerList = new Dictionary<string, FriendListItem>();
		friendDict = new Dictionary<string, string>();
		friendPic = new Dictionary<string, string>(); 
	}
	
	public void UpdateRoomList(){
		// New maps are built from this scan; any old entry left out of them counts as gone.
		Dictionary<string,Room> targetRoomList = new Dictionary<string, Room>();
		Dictionary<string,FriendListItem> targetPlayerList = new Dictionary<string, FriendListItem>();
		if (Manager.PhotonNetworkManager.Rooms.Count > 0)
		{
			Dictionary<string,Room> rooms = Manager.PhotonNetworkManager.Rooms;
			
			FriendListItem item;
			foreach (KeyValuePair<string, Room> Room in rooms)
			{ 
				targetRoomList.Add(Room.Key, Room.Value);
				// A room seen in the last scan may already have rows for its seats, so those rows
				// are reused and reactivated instead of instantiated again.
				if (roomList.ContainsKey(Room.Key)) {
					foreach(DictionaryEntry hostInfo in Room.Value.CustomProperties){
						// Only the two seat name properties are checked, and a seat counts only
						// when its name is one of the friend names.
						if (hostInfo.Key.Equals("HostPlayer")||hostInfo.Key.Equals("ClientPlayer")) {
							if (friendDict.ContainsValue((string)hostInfo.Value)) {
								
								string playerPic = String.Empty;
								if (hostInfo.Key.Equals("HostPlayer")) {
									// The picture is found through the matching ID property; a
									// friend with no stored picture gets an empty URL, which makes
									// the row hide its picture.
									playerPic = friendPic.ContainsKey((string)Room.Value.CustomProperties["HostPlayerID"])?friendPic[(string)Room.Value.CustomProperties["HostPlayerID"]]:String.Empty;
								}else{
									playerPic = friendPic.ContainsKey((string)Room.Value.CustomProperties["ClientPlayerID"])?friendPic[(string)Room.Value.CustomProperties["ClientPlayerID"]]:String.Empty;
								}
								if (playerList.ContainsKey(Room.Key + hostInfo.Key)) {
									item = playerList[Room.Key + hostInfo.Key];
									item.SetupItem(lobby, Room.Value, (string)hostInfo.Value, playerPic);
									item.gameObject.SetActiveRecursively(true);	
								}else{
									GameObject clone;
						            clone = (GameObject)Instantiate(friendListItemObject);
									item = clone.GetComponent<FriendListItem>();
									item.SetupItem(lobby, Room.Value, (string)hostInfo.Value, playerPic);
									// After parenting, the local scale is reset to one, because
									// reparenting keeps the world scale rather than the prefab's
									// own scale.
									item.transform.parent = transform;
									item.transform.localScale = Vector3.one;
								}								
								targetPlayerList.Add(Room.Key + hostInfo.Key, item);
							}
						}
					}
				}else{
							// A room that is new since the last scan has no rows yet, so one is
							// instantiated for each seat held by a friend.
							foreach(DictionaryEntry hostInfo in Room.Value.CustomProperties){
						if (hostInfo.Key.Equals("HostPlayer")||hostInfo.Key.Equals("ClientPlayer")) {
							if (friendDict.ContainsValue((string)hostInfo.Value)) {
								
								string playerPic = String.Empty;
								if (hostInfo.Key.Equals("HostPlayer")) {
									playerPic = friendPic.ContainsKey((string)Room.Value.CustomProperties["HostPlayerID"])?friendPic[(string)Room.Value.CustomProperties["HostPlayerID"]]:String.Empty;
								}else{
									playerPic = friendPic.ContainsKey((string)Room.Value.CustomProperties["ClientPlayerID"])?friendPic[(string)Room.Value.CustomProperties["ClientPlayerID"]]:String.Empty;
								}
								GameObject clone;
					            clone = (GameObject)Instantiate(friendListItemObject);
								item = clone.GetComponent<FriendListItem>();
								item.SetupItem(lobby, Room.Value, (string)hostInfo.Value, playerPic);
								item.transform.parent = transform;
								item.transform.localScale = Vector3.one;
                                targetPlayerList.Add(Room.Key + hostInfo.Key, item);
							}
						}
					}
				}
			}
		}
		
		// Old rows missing from the new map are destroyed; reused rows survive because they were
		// added to it.
		foreach(KeyValuePair<string,FriendListItem> item in playerList){
			if(!targetPlayerList.ContainsKey(item.Key)){
				Destroy(item.Value.gameObject);
			}
		}
		
		roomList = targetRoomList;
		playerList = targetPlayerList;
		// Asks the UITable to lay out its rows again after rows were added or removed.
		table.repositionNow = true;
	}
	
	/// <summary>
	/// Rows are deactivated but stay in playerList, so the reuse branch of the next scan can
	/// reactivate them.
	/// </summary>
	public void HideFriendList () {
		foreach (KeyValuePair<string, FriendListItem> item in playerList) {
			item.Value.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Anything other than an ArrayList is logged and ignored, and the friend maps stay as they
	/// were.
	/// </summary>
	public void ParseFriendList (object result) {
		if (result is ArrayList) {
			ParseArray(0,(ArrayList)result);
		}else{
			Debug.Log(this.name + " result partten not match");
		}
	}
	
	/// <summary>
	/// Each entry supplies uid as a number, which is converted to text, plus name and pic_square; a
	/// missing key leaves that value empty. level is only written to the log.
	/// </summary>
	private void ParseHash(int level, Hashtable hash){
		
		string uid = String.Empty;
		string name = String.Empty;
		string pic = String.Empty;
		
		foreach(DictionaryEntry element in hash){	
			if ((string)element.Key == "uid") {
				uid = ((double)element.Value).ToString();
				
			}else if ((string)element.Key == "name") {
				name = (string)element.Value;
			}else if ((string)element.Key == "pic_square") {
				pic = (string)element.Value;
			}
		}
		// A uid that is already stored is skipped, so the first entry for a friend wins and the
		// two maps stay in step.
		if(!friendDict.ContainsKey(uid)){
			Debug.Log("friend add " + uid + ":" + name + ":" + pic);
			friendDict.Add(uid, name);
			friendPic.Add(uid, pic);
		}
			
		Debug.Log("end Call ===== " +level);	
		
	}
	
	private void ParseArray(int level, ArrayList list)
	{
		foreach (object order in list)
		{
				// Every element must be a Hashtable; the cast throws on anything else.
				ParseHash(level, (Hashtable)order);
		}
	}
}
