using System.Collections;

//coins: picked from the ground they are collected by DropItemsManager, triggered they go to the profile
public class CoinItem : Item
{
	public override bool TriggerEffect(GameEventType eventType, Hashtable args){
		Manager.UserProfileManager.GetSelectedProfile().Coins += (int)AffectedValue;
		return true;
	}
}
