/*
 * Player-selectable hero Character. Each frame it regenerates HP and reports the HP ratio through
 * updateHPDelegate. It starts special attacks from its SpecialAttackPool, configured from spDef at
 * a given level, and ignores damage while in the "Special Attack" state. It also replays
 * special-attack requests arriving from the network, and a non-host request is echoed back as a
 * host response.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Hero : Character {
	#region delegate
	/// <summary>
	/// lifeRegen is true for reports from Update and false for reports from DealDamage.
	/// </summary>
	public delegate void UpdateHeroHPDelegate(float updatedAmount, bool lifeRegen);
	#endregion

    #region const variables
    private const string SPECIAL_ATTACK_STATE_NAME = "Special Attack";
	#endregion

	#region private variables
	private string heroKey;
	private int heroLevel;
	#endregion
	
	#region public variables
	public UpdateHeroHPDelegate updateHPDelegate;
	#endregion
	
	#region properties
	private List<Definition> spDef = new List<Definition>();
	/// <summary>
	/// Fraction of MaxHp regained per second. With 0.01 and MaxHp 500, that is 5 HP per second.
	/// </summary>
	private float lifeRegenRate = 0.01f;
	private Vector3 targetPos;
	
	public string HeroKey {
		get {
			return heroKey;
		}
		set {
			heroKey = value;
		}
	}

	public Vector3 TargetPos {
		get {
			return targetPos;
		}
		set {
			targetPos = value;
		}
	}
	
	public List<Definition> SpDef {
		get {
			return spDef;
		}
		set {
			spDef = value;
		}
	}

	public float LifeRegenRate {
		get {
			return lifeRegenRate;
		}
		set {
			lifeRegenRate = value;
		}
	}
	#endregion

	#region unity methods
	protected override void Awake() {
        base.Awake();
        ResetAttackCooldown();
	}

	/// <summary>
	/// Regenerates only while alive, capped at maxHp. For Hp 498, MaxHp 500 and a 0.5 step, 500.5
	/// becomes 500. The ratio is reported every frame, even at zero HP.
	/// </summary>
	protected void Update(){
		//auto heal for hero
		if (Hp > 0) {
			Hp = Mathf.Min(Hp + Time.deltaTime * MaxHp * lifeRegenRate, maxHp);
		}
		if (updateHPDelegate != null) {
			updateHPDelegate(Hp/MaxHp, true);
		}
	}
	#endregion


	#region methods
    /// <summary>
    /// buttonIndex selects the spDef entry, whose "spIndex" attribute selects the pool slot, stored
    /// one-based in pendingSpecialAttack. spLevel is one-based because LevelArray is read at
    /// spLevel-1, and tutorials force level 1. Without a pool, only the FSM event is sent and null
    /// is returned.
    /// </summary>
    public GameObject DoHeroSPAttack(int buttonIndex, int spLevel) {
        heroLevel = Manager.UserProfileManager.GetSelectedProfile ().HeroLevel;
        ObjectLevelDefinition heroLevelDef = Manager.ArmyUnitConfig.GetSpecificLevel(heroKey, heroLevel);
        
		SpecialAttackPool pool = GetComponent<SpecialAttackPool> ();
		SpecialAttack attack = null;
		if (pool != null) {
			int index = int.Parse(spDef[buttonIndex].GetAttributeValue("spIndex"));
			pool.pendingSpecialAttack = index + 1;            
			
			attack = pool.SpecialAttacks [index];
			if (Manager.UserProfileManager.ActiveTutorial) {
				spLevel = 1;
			}
			ObjectLevelDefinition definitionLevel =  (ObjectLevelDefinition)spDef[buttonIndex].LevelArray[spLevel-1];
			attack = (SpecialAttack) Manager.SpConfig.SetupConfig(spDef[buttonIndex], attack, spLevel);
            
			attack.OwnerCharacter = this;
		}

		if (fsm != null) {
			fsm.SendEvent ("START_SPECIAL_ATTACK");
		}
        return attack != null ? attack.gameObject : null;
	}

	/// <summary>
	/// Damage taken during a special attack is discarded entirely.
	/// </summary>
	public override void DealDamage(float damage, float criticalRate, float knockbackDistance) {
		if (fsm != null && fsm.ActiveStateName.Equals(SPECIAL_ATTACK_STATE_NAME)) {
            return;
        }
		base.DealDamage (damage, criticalRate, knockbackDistance);
		if (updateHPDelegate != null) {
			updateHPDelegate(Hp/MaxHp, false);
		}
	}

	/// <summary>
	/// Only a non-player hero replays remote requests. A request must carry a sender, an index and
	/// a position, and the index must fall within spDef. A host request moves the hero to the sent
	/// position. Otherwise the request is resent as a host response carrying this hero's position,
	/// so the other side snaps to it. Either way the attack then runs at the enemy profile's level.
	/// </summary>
	public void HandleRequestSpecialAttack(byte eventCode, Hashtable evData) {
		if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.SpecialAttack, evData))
		{
			return;
		}
		
		if (!evData.Contains((int)ParamKeyBasic.Sender) ||
			!evData.Contains((int)ParamKeySPAttack.SPIndex) ||
			!evData.Contains((int)ParamKeySPAttack.Position))
		{
			Debug.Log("Require ParamKeySPAttack not found");
			return;
		}
		
		if (unitOwner == UnitOwner.Player)
		{
			return;
		}
		
		// The sender is unboxed as int first, so the stored value must be a boxed int.
		EventSender sender = (EventSender)(int)evData[(int)ParamKeyBasic.Sender];

		int index = (int)evData[(int)ParamKeySPAttack.SPIndex];
		if (spDef == null || index < 0 || index >= spDef.Count)
		{
			Debug.Log("ParamKeySPAttack.ButtonIndex out of range");
			return;
		}
		Vector3 position = (Vector3)evData[(int)ParamKeySPAttack.Position];
		int spLevel = Manager.UserProfileManager.EnemyProfile.SelectedSPLevel[spDef[index].Key];
		if (sender == EventSender.Host)
		{
			transform.position = position;
		}
		else
		{
			evData[(int)ParamKeyBasic.Sender] = EventSender.Host;
			evData[(int)ParamKeySPAttack.Position] = transform.position;
			Manager.ResponseManager.SendResponseSpecialAttack(evData);
		}
		DoHeroSPAttack(index, spLevel);
    }
    #endregion
}
