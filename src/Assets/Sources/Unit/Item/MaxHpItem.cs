using System.Collections;

//the summoned hero starts with its max HP raised by the affectedValue share
public class MaxHpItem : Item
{
	public override bool TriggerEffect(GameEventType eventType, Hashtable args){
		Hero hero = args == null ? null : args["Hero"] as Hero;
		if(hero == null){
			return false;
		}
		AddBuff(hero, "MaxHpBuff", hero.MaxHp * AffectedValue, "MaxHp");
		hero.Hp = hero.MaxHp;
		return true;
	}
}
