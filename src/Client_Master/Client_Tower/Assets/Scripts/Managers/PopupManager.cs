/*
 * Shows and hides popup windows under a scene object named PopupRoot, cloning prefabs registered
 * by popup type. Each shown popup gets a ticket that encodes its type and stacking depth.
 * popupSequence maps tickets to live instances, and popupListSequence keeps show order, so its
 * last entry is the topmost popup. ShowPopup sets isPopping and refuses new popups until a
 * controller reports back through OnPopupShowFinished or OnPopupHideFinished. When no PopupRoot
 * exists the component disables itself, and showing and hiding return early.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupManager : MonoBehaviour {

	public const string KEY_POPUP_TYPE = "PopupType";
	public const string POPUP_RESOURCE_PATH = "Popup/";
	public const string POPUP_ROOT_NAME = "PopupRoot";
	
	/// <summary>
	/// Prefab templates keyed by the int value of their PopupType; Add throws if two preloaded
	/// prefabs report the same type.
	/// </summary>
	private Dictionary<int, PopupController> popupPrefabs;
	private Dictionary<int, PopupController> popupSequence;
	private List<int> popupListSequence;
	private GameObject popupRoot;
	private PopupRoot popupMono;
	private bool isPopping = false; //To prevent multiple popups


	public bool IsShowing
	{
		get { return popupListSequence.Count > 0; }
	}
	
	public int NumOfPopupOnTop()
	{
		return popupSequence.Count;
	}
	
	public void Awake() {
		popupPrefabs = new Dictionary<int, PopupController>();
		popupSequence = new Dictionary<int, PopupController>();
		popupListSequence = new List<int>();
		popupRoot = GameObject.Find(POPUP_ROOT_NAME);
		if(popupRoot==null)
		{
			this.enabled = false;
			return;
		}
		 
		this.enabled = true;
		popupMono = popupRoot.GetComponent<PopupRoot>();
		
		//Load PopupPrefabs...
		foreach(PopupController pc in popupMono.preloadPopupList)
		{
			popupPrefabs.Add((int)pc.GetPopupType(),pc);
		}
	}
	
	/// <summary>
	/// Runs after each scene load: finds the new scene's PopupRoot, forgets all tracked popups,
	/// reloads the prefab table from that root's preload list and clears isPopping, so a popup cut
	/// off by the load cannot block later ones.
	/// </summary>
	public void OnLevelWasLoaded(int level)
	{
		popupRoot = GameObject.Find(POPUP_ROOT_NAME);
		if(popupRoot==null)
		{
			this.enabled = false;
			return;
		}
		 
		this.enabled = true;
		
		popupMono = popupRoot.GetComponent<PopupRoot>();
		
		try
		{
			popupSequence.Clear();
		}
		catch(System.Exception e)
		{
			Debug.Log("Exception on clear popupSequence " + e.Message);
		}
		
		try
		{
		popupListSequence.Clear();
		}
		catch(System.Exception e)
		{
			Debug.Log("Exception on clear popupSequence " + e.Message);
		}
		if(popupPrefabs!=null)
		{
			popupPrefabs.Clear();
		}
		else
		{
			popupPrefabs = new Dictionary<int, PopupController>();
		}
			
		//Load PopupPrefabs...
		foreach(PopupController pc in popupMono.preloadPopupList)
		{
			popupPrefabs.Add((int)pc.GetPopupType(),pc);
		}
		isPopping = false;
	}
	

	
	public void AddPopController(PopupController pc)
	{
		if(popupPrefabs == null)
		{
			popupPrefabs = new Dictionary<int, PopupController>();
		}
		if(!popupPrefabs.ContainsKey((int)pc.GetPopupType()))
			popupPrefabs.Add((int)pc.GetPopupType(),pc);
		Debug.Log ( name + " - AddPopController");
	}
	
	public PopupController ShowPopup(PopupController.PopupHandler pReceiver, Definition pDef)
	{
		Debug.Log("Show Popup!!! " + this.enabled + " " + isPopping);
		if(!this.enabled || isPopping)
			return null;
		// The definition's Key must be the numeric value of a PopupType, as ReviveManager builds
		// it; a non-numeric key makes int.Parse throw.
		PopupType popType = (PopupType)System.Enum.ToObject(typeof(PopupType), int.Parse(pDef.Key));
		// The ticket uses the depth before this popup is added: type 3 over an empty stack gets
		// ticket 300, then a type 5 shown on top gets depth 1 and ticket 501.
		int showTicket = GetNewTicket(popType);
		if(popupPrefabs.ContainsKey((int)popType))	
		{
			// Cleared only by the finish callbacks or a scene load; an unregistered type returns
			// null without setting it.
			isPopping = true;
			PopupController pc = (PopupController)GameObject.Instantiate(popupPrefabs[(int)popType]); 
			pc.transform.parent = popupRoot.transform;
			pc.SetupPopUp(pReceiver,pDef);
			pc.showTicket = showTicket;
			// Each depth step moves the popup 10 units toward negative z, so later popups sit in
			// front: depth 1 gives z -10.
			pc.transform.localPosition = new Vector3(0,0,0 - GetLastPopupZ() * 10);
			pc.Show();
			popupSequence.Add(showTicket,pc);
			popupListSequence.Add(showTicket);
			return pc;
		}
		return null;
	}
		
	public PopupController ShowPopup(PopupType pType, PopupController.PopupHandler receiver,Configuration config,Definition def)
	{
		if(!this.enabled || isPopping)
			return null;
		int showTicket = GetNewTicket(pType);
		if(popupPrefabs.ContainsKey((int)pType))	
		{
			isPopping = true;
			PopupController pc = (PopupController)GameObject.Instantiate(popupPrefabs[(int)pType]); 
			pc.transform.parent = popupRoot.transform;
			pc.SetupPopUp(receiver,config,def);
			pc.showTicket = showTicket;
			pc.transform.localPosition = new Vector3(0,0,0 - GetLastPopupZ() * 10);
			pc.Show();
			popupSequence.Add(showTicket,pc);
			popupListSequence.Add(showTicket);
			return pc;
		}
		return null;
	}
	
	public int GetNewTicket(PopupType pType)
	{
		// Type times 100 plus depth, so the depth sits in the last two digits: type 4 at depth 2
		// gives 402.
		return ((int)pType * 100) + GetLastPopupZ();
	}
	
	/// <summary>
	/// One more than the depth stored in the last shown ticket, or 0 when nothing is shown.
	/// </summary>
	public int GetLastPopupZ()
	{
		if(popupListSequence.Count < 1)
			return 0;
		
		int lastWholePopupTicket = popupListSequence[popupListSequence.Count-1];
		int lastPopupZ = (lastWholePopupTicket % 100) + 1;
		return lastPopupZ;
	}
	
	/// <summary>
	/// Calls Hide and forgets the ticket at once; the controller reports later through
	/// OnPopupHideFinished. Unknown tickets are ignored.
	/// </summary>
	public void HidePopup(int ticket)
	{
		if(!this.enabled)
			return;
		if(popupSequence.ContainsKey(ticket))
		{
			PopupController pc = popupSequence[ticket];
			pc.Hide();
			popupSequence.Remove(ticket);
			for(int i=0;i<popupListSequence.Count;i++){
				if(popupListSequence[i] == ticket)
				{
					popupListSequence.Remove(popupListSequence[i]);
					
				}
			}
		}
	}
	
	public PopupController GetPopupByTicket(int ticket)
	{
		if(popupSequence.ContainsKey(ticket))
		{
			return popupSequence[ticket];
		}
		return null;
	}
	
	public bool HideLastPopup()
	{
		if(!this.enabled)
			return false;
		
		if(popupSequence.Count < 1 || popupListSequence.Count < 1)
			return false;
		
		int key = popupListSequence[popupListSequence.Count-1];
		if(popupSequence.ContainsKey(key))
		{
			HidePopup(key);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns the first live popup of that type in dictionary enumeration order, which need not
	/// match show order.
	/// </summary>
	public PopupController GetPopupByType(PopupType pType)
	{
		if(!this.enabled)
			return null;
		if(popupSequence.Count < 1 || popupListSequence.Count < 1)
			return null;
		
		foreach(PopupController pc in popupSequence.Values)
		{
			if(pc.GetPopupType() == pType)
				return pc;
		}

		return null;
	}
	
	public bool ForceHidePopup(PopupType pType)
	{
		PopupController pc = GetPopupByType(pType);
		if(pc == null)
			return false;
		
		HidePopup(pc.showTicket);
		return true;
	}
	
	public void OnPopupShowFinished(PopupController sender)
	{
		isPopping = false;
		sender.FinishShow();
	}
	
	public void OnPopupHideFinished(PopupController sender)
	{
		isPopping = false;
		sender.FinishHide();
	}	
}
