using System.Collections;

//the opponent's hero cannot use skills for affectedDuration
public class FreezeSkillItem : Item
{
	public override bool TriggerEffect(GameEventType eventType, Hashtable args){
		Hero hero = GetHero(UserSide(args) == UnitOwner.Player ? UnitOwner.Enemy : UnitOwner.Player);
		if(hero == null || hero.IsDead){
			return false;
		}
		AddBuff(hero, "FreezeSkillBuff", 1f, "FreezeSkill");
		return true;
	}
}
