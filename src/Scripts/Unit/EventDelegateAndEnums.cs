/// <summary>
/// Callback signatures for unit, win/lose, item-pick and MP-rate changes; ItemEventHandler adds a
/// GameEventType and an argument table.
/// </summary>
public delegate void UnitEventHandler(object sender);
public delegate void WinLoseHandler(object sender);
public delegate void ItemPickHandler(Item sender);
public delegate void ItemEventHandler(GameEventType eventType, object sender, System.Collections.Hashtable args);
public delegate void GenMPRateChangeHandler(UnitOwner unitOwner, float genMPRate);
