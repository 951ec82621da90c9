/*
 * Fills a scrolling NGUI table with one SelectTableCell per Definition, choosing the ally, skill
 * or item prefab by tab. Cell clicks are routed to a handler supplied by the caller, and the
 * clicked cell is then locked. CalculateTableWidth rescales the clip range, arrow buttons and drag
 * boxes by screen width over height against the 960 by 720 factors in its formula. cellList is
 * created in Awake and rebuilt by AddCells; the find, lock and unlock helpers read it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectTableController : MonoBehaviour 
{	
	private const int LEFT = 0;
	private const int RIGHT = 1;
	
	[SerializeField] private UIPanel itemTablePanel;
	[SerializeField] private UITable itemTable;
	[SerializeField] private GameObject allyCellPrefab;
	[SerializeField] private GameObject skillCellPrefab;
	[SerializeField] private GameObject itemCellPrefab;
	[SerializeField] private UISprite[] arrowButton;
	[SerializeField] private BoxCollider[] dragBox;
	[SerializeField] private BoxCollider dragBoxCenter;
	private GameObject targetCellPrefab;
	
	private Transform itemTableTrans;
	
	public SelectTableCell.ClickCellHandler clickHandler;
	
	public List<SelectTableCell> cellList;
	public List<int> cellQtyList;
	
	void Awake () 
	{
		cellList = new List<SelectTableCell>();
		itemTableTrans = itemTable.transform;
	}
	
	/* resize the table based on the screen aspect ratio */
	public void CalculateTableWidth()
	{
		Vector4 panelClip = itemTablePanel.clipRange;
		// Screen.width * 720 / Screen.height is integer division. For example, on 1920x1080 it
		// gives 1382400 / 1080 = 1280, and a clip width of 960 becomes 1280 * 960 / 960 = 1280.
		float scale = Screen.width * 720 / Screen.height * panelClip.z / 960;
		panelClip.x = scale / 2;
		panelClip.z = scale; //solve x offset
		dragBoxCenter.size = new Vector3(panelClip.z, dragBoxCenter.size.y, dragBoxCenter.size.z);
		itemTablePanel.clipRange = panelClip;
		
		Vector3 pos = itemTablePanel.transform.localPosition;
		pos.x = -1 * panelClip.x;
		itemTablePanel.transform.localPosition = pos;
		
		
		pos = arrowButton[LEFT].transform.localPosition;
		// The left arrow's x is scaled the same way, and the right arrow takes the mirrored x.
		pos.x = Screen.width * 720 / Screen.height * pos.x / 960;
		arrowButton[LEFT].transform.localPosition = pos;
		pos.x *= -1;
		arrowButton[RIGHT].transform.localPosition = pos;
		
		
		pos = dragBox[LEFT].transform.localPosition;
		pos.x = Screen.width * 720 / Screen.height * pos.x / 960;
		dragBox[LEFT].transform.localPosition = pos;
		pos.x *= -1;
		dragBox[RIGHT].transform.localPosition = pos;
		
		// The drag box width is scaled by the same factor; both boxes share the resulting size.
		scale = dragBox[LEFT].size.x;		
		var boxSize = dragBox[LEFT].size;
		boxSize.x = Screen.width * 720 / Screen.height * scale / 960f;
		dragBox[LEFT].size = boxSize;
		dragBox[RIGHT].size = boxSize;
	}
	
	
	public void AddCells(SelectionTab currentTab, List<Definition> defList, SelectTableCell.ClickCellHandler clickDelegate)
	{		
		clickHandler = clickDelegate;
		// Old cells are destroyed before the tab is checked, so an unhandled tab returns with an
		// empty table.
		RemoveAllCells();
		switch (currentTab) 
		{
		case SelectionTab.Ally:
			itemTable.padding = new Vector2(5,5);
			targetCellPrefab = allyCellPrefab;
			break;
		case SelectionTab.Skill:
			itemTable.padding = new Vector2(5,5);
			targetCellPrefab = skillCellPrefab;
			break;
		case SelectionTab.Item:
		case SelectionTab.PVPItem:
			itemTable.padding = new Vector2(5,5);
			targetCellPrefab = itemCellPrefab;
			break;
		default:
			return;
			
		}
		
		for (int i=0; i<defList.Count; i++) 
		{
			GameObject gameObject = (GameObject)Instantiate(targetCellPrefab);
			Transform trans = gameObject.transform;
			trans.parent = itemTable.transform;
			trans.localScale = Vector3.one;	
			trans.localPosition = Vector3.zero;		//dynamically setting position
			SelectTableCell cell = gameObject.GetComponentInChildren<SelectTableCell>();
			// The cellId passed to each cell is its index in defList.
			cell.SetupCell(defList[i], i, HandlerCellClicked);	
			cellList.Add(cell);
		}
		
		//reposition table
		if (itemTablePanel) 
		{
			SpringPanel springPanel = itemTablePanel.GetComponent<SpringPanel>();
			// An active SpringPanel is disabled so it does not keep moving the panel while
			// repositionNow lays out the new cells.
			if (springPanel != null && springPanel.enabled) 
			{
				springPanel.enabled = false;
			}
		}
		itemTable.repositionNow = true;
	}
	
	public void RemoveAllCells()
	{
		foreach(SelectTableCell cell in cellList)
		{			
			Destroy(cell.gameObject);
		}
		cellList.Clear();
	}
	
	/// <summary>
	/// Matches by Definition reference, not by key.
	/// </summary>
	public SelectTableCell FindCellWithDef(Definition def)
	{
		foreach(SelectTableCell cell in cellList)
		{			
			if(cell.Def == def)
			{
				return cell;	
			}
		}
		return null;
	}
	
	public void LockAllCells()
	{
		foreach(SelectTableCell cell in cellList)
		{
			cell.LockCell(true);
		}
	}
	
	/// <summary>
	/// Selected or zero-quantity cells stay locked because LockCell ignores the unlock for them.
	/// </summary>
	public void UnlockAllUnselectedCells()
	{
		foreach(SelectTableCell cell in cellList)
		{
			cell.LockCell(false);
		}
	}
	
	private void HandlerCellClicked(SelectTableCell sender)
	{
		if (clickHandler!=null)
		{
			// The outside handler runs before the clicked cell is locked.
			clickHandler(sender);
		}
		
		sender.LockCell(true);
	}
}
