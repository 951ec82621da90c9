using System.Collections;

//heals the user's hero by affectedValue
public class HealItem : Item
{
	public override bool TriggerEffect(GameEventType eventType, Hashtable args){
		Hero hero = GetHero(UserSide(args));
		if(hero == null || hero.IsDead){
			return false;
		}
		hero.HealDamage(AffectedValue);
		return true;
	}
}
