using System.Collections;
using UnityEngine;

public abstract class Item : MonoBehaviour
{
	private const string KEY_AFFECTED_VALUE = "affectedValue";
	private const string KEY_AFFECTED_DURATION = "affectedDuration";
	private const string DISAPPEAR = "Disappear";

	public event ItemPickHandler itemPickEvent;

	private Definition itemDef;

	public Definition ItemDef{
		get{return itemDef;}
		set{itemDef = value;}
	}

	public float AffectedValue{
		get{return itemDef.AttributeMap[KEY_AFFECTED_VALUE] == null ? 0f : float.Parse(itemDef.GetAttributeValue(KEY_AFFECTED_VALUE));}
	}

	//0 : the effect lasts till the game ends
	public float AffectedDuration{
		get{return itemDef.AttributeMap[KEY_AFFECTED_DURATION] == null ? 0f : float.Parse(itemDef.GetAttributeValue(KEY_AFFECTED_DURATION));}
	}

	//apply the item's effect at its event time, false if it cannot take effect now
	public abstract bool TriggerEffect(GameEventType eventType, Hashtable args);

	//a dropped item stays on the ground for the given seconds unless it is picked
	public void SetAppearTime(float time){
		CancelInvoke(DISAPPEAR);
		Invoke(DISAPPEAR, time);
	}

	void Disappear(){
		Destroy(gameObject);
	}

	//the player taps a dropped item to pick it up
	public void OnClick(){
		if(!IsInvoking(DISAPPEAR)){
			return;
		}
		CancelInvoke(DISAPPEAR);
		if(itemPickEvent != null){
			itemPickEvent(this);
		}
		Destroy(gameObject);
	}

	//the side that used the item: in PVP the sender (host or client) tells whether it was this player
	protected UnitOwner UserSide(Hashtable args){
		if(args != null && args.ContainsKey(ItemArgsKey.EventSender) && Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP
			&& ((EventSender)args[ItemArgsKey.EventSender] == EventSender.Host) != Manager.PhotonNetworkManager.IsHost()){
			return UnitOwner.Enemy;
		}
		return UnitOwner.Player;
	}

	protected Hero GetHero(UnitOwner owner){
		UnitManager unitManager = GameObject.Find("GameCore").GetComponent<UnitManager>();
		return owner == UnitOwner.Player ? unitManager.SummonedHero : unitManager.SummonedEnemyHero;
	}

	//add the buff class buffName to the unit for the item's duration
	protected void AddBuff(Unit unit, string buffName, float value, string visualEffectName){
		BuffData buff = new BuffData();
		buff.id = itemDef.Key;
		buff.name = buffName;
		buff.chance = 1f;
		buff.value = value;
		buff.length = AffectedDuration;
		buff.visualEffectName = visualEffectName;
		BuffManager.AddBuff(buff, unit);
	}
}
