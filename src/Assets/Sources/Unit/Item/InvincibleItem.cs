using System.Collections;

//the user's hero takes no damage for affectedDuration
public class InvincibleItem : Item
{
	public override bool TriggerEffect(GameEventType eventType, Hashtable args){
		Hero hero = GetHero(UserSide(args));
		if(hero == null || hero.IsDead){
			return false;
		}
		AddBuff(hero, "InvincibleBuff", InvincibleBuff.INVINCIBLE_ARMOR, "Invulnerable");
		return true;
	}
}
