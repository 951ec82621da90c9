/*
 * Lowers the attackCoolDown attribute of each hero special definition by a percentage, shows an
 * item effect under the owner's life bar while active, and puts the stored cooldown strings back
 * on reset. Awake snapshots the original strings keyed by definition key, and UpdateValue always
 * computes from that snapshot, so repeated updates don't stack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkillCoolDownBuff : Buff {

	protected const string RESOURCE_EFFECT = "Prefabs/Effects/Item/ItemEffect";

	private Hero hero;
	private double originalCoolDown;
	private PlayMakerFSM fsm;
	private HutongGames.PlayMaker.FsmFloat coolDown;
	private Dictionary<string, string> originalDefList;
	protected exSpriteAnimation effectAnimation;

    private ItemEffect itemEffect;
    private InGamePanel inGamePanel;

	protected override void Awake() {
		base.Awake();
        inGamePanel = GameObject.Find("InGamePanel").GetComponent<InGamePanel>();
		hero = GetComponent<Hero>();
		originalDefList = new Dictionary<string, string>();
		foreach (Definition def in hero.SpDef) {
			Hashtable map = def.AttributeMap;
			if (map.ContainsKey("attackCoolDown")) {
				// Add throws on a duplicate key, so definition keys in SpDef must be distinct.
				originalDefList.Add(def.Key, (string)map["attackCoolDown"]);
			}
		}
	}
	
	public override void AddBuff (BuffData buff)
	{
		base.AddBuff (buff);
		
		// Failures while creating the effect are only logged, so the cooldown change still applies
		// without the visual.
		try
		{
			GameObject effect = (GameObject)Instantiate(Resources.Load(RESOURCE_EFFECT, typeof(GameObject)));
			itemEffect = effect.GetComponent<ItemEffect>();
			itemEffect.SetupEffect("CI_23");

			if(hero.UnitOwner==UnitOwner.Player)
			{
				effect.transform.parent = inGamePanel.HeroLife.transform;
			}
			else
			{
				effect.transform.parent = inGamePanel.EnemyLife.transform;
			}

			effect.transform.localPosition = new Vector3(70f, -120f, 1f);
			effect.transform.localScale = Vector3.one;
		}
		catch(System.Exception e)
		{
			Debug.LogWarning("SkillCoolDownBuff add buff "+e.Message);
		}
	}

	protected override void Reset ()
	{
		foreach (Definition def in hero.SpDef) {
			if (originalDefList.ContainsKey(def.Key)) {
				def.AttributeMap["attackCoolDown"] = originalDefList[def.Key];
			}
		}
		
		if (effectAnimation != null) {
			Destroy(effectAnimation.gameObject);
		}

		// itemEffect is assigned in AddBuff, so Reset relies on the effect having been created
		// there.
		itemEffect.EndBuff();
		
		Debug.Log("Reset "+Time.realtimeSinceStartup);
	}

	protected override void UpdateValue (float value)
	{
		foreach (Definition def in hero.SpDef) {
			Hashtable map = def.AttributeMap;
			if (map.ContainsKey("attackCoolDown")) {
				float originValue = float.Parse(originalDefList[def.Key]);
				// Value is a percentage cut clamped at zero: original 10 with value 30 gives 7,
				// and value 150 gives 0.
				map["attackCoolDown"] = Mathf.Max(0, originValue - (originValue * value * 0.01f)).ToString();
			}
		}
	}
}
