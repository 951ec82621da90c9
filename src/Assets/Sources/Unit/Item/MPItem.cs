/*
 * Adds the item's value to the user's MP: the player's goes to MPGenerator.PlayerMP, and the enemy
 * profile's is capped at its capacity.
 */
using System.Collections;

//gives the user affectedValue MP
public class MPItem : Item
{
	public override bool TriggerEffect(GameEventType eventType, Hashtable args){
		if(UserSide(args) == UnitOwner.Player){
			MPGenerator.PlayerMP += AffectedValue;
		}
		else{
			MPData data = Manager.UserProfileManager.EnemyProfile.MpData;
			data.CurrentMP = (float)System.Math.Min(data.CurrentMP + AffectedValue, data.Capacity);
			Manager.UserProfileManager.EnemyProfile.MpData = data;
		}
		return true;
	}
}
