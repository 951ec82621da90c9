using System.Collections;

//raises the defense of the user's hero by affectedValue for affectedDuration
public class DefenseItem : Item
{
	public override bool TriggerEffect(GameEventType eventType, Hashtable args){
		Hero hero = GetHero(UserSide(args));
		if(hero == null || hero.IsDead){
			return false;
		}
		AddBuff(hero, "DefenseBuff", AffectedValue, "Defense");
		return true;
	}
}
