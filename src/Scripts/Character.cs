/*
 * Extends Unit with movement direction and speed, an attack cooldown, item dictionaries, and death
 * and knockback handling. SendDeathEvent either only raises beforeDeadEvent, for a main unit in
 * PVE that can still revive, or raises it and sends the FSM death event. In the first case
 * ProcessRevive(false) later sends the death event. DoRepulse and GoToHell raise
 * maxKnockbackDistance, and Knockback spends it through the DoKnockback coroutine, which resets it
 * to zero.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Character: Unit {
	#region delegate
	public enum Direction { 
		None,
		Left,
		Right
	}
	#endregion

    #region private variables
	private float attackCooldown;
	private Direction moveDirection;
	private bool inverseDirection;
	private Dictionary<string, float> itemList;
	private Dictionary<string, Dictionary<string, string>> basicItemDict;
	/// <summary>
	/// Set by ProcessRevive(false). Once set, SendDeathEvent no longer takes the revive branch.
	/// </summary>
	private bool donotRevive;
	#endregion

	#region public variables
	public event UnitEventHandler beforeDeadEvent;
	public bool isMainUnit;
	#endregion

	#region properties	
	/// <summary>
	/// Awake copies this into attackCooldown, so a new character cannot attack until CoolDownAttack
	/// has subtracted at least 1.
	/// </summary>
	private float attackInterval = 1;
	private float moveSpeed = 2;

	public float AttackCooldown {
		get {
            return attackCooldown;
        }
		set {
            attackCooldown = value;
        }
    }
    
    public float AttackInterval {
        get {
            return attackInterval;
        }
        set {
            attackInterval = value;
        }
	}

	public float MoveSpeed {
		get {
			return moveSpeed;
		}
		set {
			moveSpeed = value;
		}
	}
	
	public Direction MoveDirection {
		get {
			return moveDirection;
		}
		set {
			moveDirection = value;
		}
	}

	public bool InverseDirection {
		get {
			return inverseDirection;
		}
		set {
			inverseDirection = value;
		}
	}
	
	public Dictionary<string, float> ItemList {
		get {
			return itemList;
		}
		set {
			itemList = value;
		}
	}
	
	public Dictionary<string, Dictionary<string, string>> BasicItemDict {
		get {
			return basicItemDict;
		}
		set {
			basicItemDict = value;
		}
    }
    #endregion

    #region methods
    public void ResetAttackCooldown() {
        attackCooldown = attackInterval;
    }

    public void CoolDownAttack(float time) {
        attackCooldown -= time;
    }
    
    public bool CanAttack {
        get {
            return attackCooldown <= 0;
        }
    }

	/// <summary>
	/// The first branch sends no death event and leaves the decision to ProcessRevive. The second
	/// skips units already in the "Death" state so death is not sent twice.
	/// </summary>
	public override void SendDeathEvent()
	{
		if (!donotRevive && isMainUnit && Manager.UserProfileManager.GetSelectedProfile ().GameMode == GamePlayMode.PVE && beforeDeadEvent != null) {
			// main unit and campain mode
			beforeDeadEvent (this);
		} else if (fsm != null && fsm.ActiveStateName != "Death"){
			if (beforeDeadEvent != null) {
				beforeDeadEvent (this);
			}						
			fsm.SendEvent(DEATH_EVENT_NAME);
		}
	}
	
	/// <summary>
	/// None maps to itself.
	/// </summary>
	public Direction FlipDirection(Direction direction) {
		switch (direction) {
		case Direction.Left:
			return Direction.Right;
		case Direction.Right:
			return Direction.Left;
		default:
			return direction;
		}
	}

	public void ProcessRevive(bool isRevived) {
		if (!isRevived) {
			donotRevive = true;
			if (fsm != null) {
				Debug.Log(SummonName + " SendEvent:DEATH_EVENT_NAME");
				fsm.SendEvent(DEATH_EVENT_NAME);
			}
		}
	}

	/// <summary>
	/// Bosses ignore repulsion. Otherwise the knockback distance is at least
	/// CRITICAL_KNOCKBACK_DISTANCE and never drops below the current maximum, so stacked hits keep
	/// the largest until DoKnockback clears it.
	/// </summary>
	public virtual void DoRepulse(float damage, float knockbackDistance)
	{
		if (fsm != null)
		{
			if (unitType == UnitType.Boss)
			{
				//do nothing - cannot be knocked back
			}
			else
			{
				if (knockbackDistance > CRITICAL_KNOCKBACK_DISTANCE)
				{
					maxKnockbackDistance = Mathf.Max(knockbackDistance, maxKnockbackDistance);
				}
				else
				{
					maxKnockbackDistance = Mathf.Max(CRITICAL_KNOCKBACK_DISTANCE, maxKnockbackDistance);
				}
				fsm.SendEvent(KNOCKDOWN_EVENT_NAME);
				Bleed ();
				// Hp is compared with the incoming damage, which this method does not subtract. On
				// a lethal hit the items are cleared and the body is flung 10 units at a random
				// 10–69 degree angle over 1 second. Both components are positive, so it goes up
				// and toward +x, and SendDeathEvent runs on completion.
				if (Hp < damage && unitType != UnitType.Boss)
                {
                    basicItemDict.Clear();
                    itemList.Clear();
                    Vector3 pos = unitTransform.parent.localPosition;
                    float angle = UnityEngine.Random.Range(10, 70) * Mathf.PI / 180;
					iTween.MoveTo(unitTransform.parent.gameObject, iTween.Hash(
                        "x", pos.x + 10 * Mathf.Cos(angle), 
                        "y", pos.y + 10 * Mathf.Sin(angle), 
                        "time", 1.0f, 
                        "easetype", iTween.EaseType.linear, 
                        "oncompletetarget", gameObject, "oncomplete", "SendDeathEvent"));
				}
			}
		}
	}

	public override void GoToHell()
	{
		base.GoToHell();
		
		// Guarantees at least the critical distance even if no hit raised it.
		maxKnockbackDistance = Mathf.Max(CRITICAL_KNOCKBACK_DISTANCE, maxKnockbackDistance);
			
		Knockback ();
	}

	/// <summary>
	/// Player units are pushed toward -x and enemies toward +x. Bosses and other owners do not
	/// move. StopAllCoroutines cancels a running knockback, along with any other coroutine on this
	/// component.
	/// </summary>
	public void Knockback()
	{
		if (unitType == UnitType.Boss)
		{
			return;
		}
		switch (unitOwner)
		{
		case UnitOwner.Player:
			StopAllCoroutines();
			StartCoroutine(DoKnockback(-maxKnockbackDistance));
			break;
		case UnitOwner.Enemy:
			StopAllCoroutines();
			StartCoroutine(DoKnockback(maxKnockbackDistance));
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Each step moves distance × deltaTime / duration, so about the full distance is covered
	/// within 0.5 time. For distance 3 and a 0.02 step, that is 0.12 per step over 25 steps. The
	/// last step can overshoot slightly, and each step is clamped to the map with owner-specific
	/// arguments.
	/// </summary>
	protected virtual IEnumerator DoKnockback(float distance)
	{
        float duration = 0.5f;
        float time = 0.5f;
        
		while (time > 0)
		{
			yield return new WaitForFixedUpdate();
			time -= Time.deltaTime;
			unitTransform.parent.position += new Vector3 (distance * Time.deltaTime / duration, 0, 0);
            
			if (unitOwner == UnitOwner.Player)
			{
				unitTransform.parent.position = EnvManager.BoundVectorInMap(unitTransform.parent.position, -1, 0);
			}
			else
			{
				unitTransform.parent.position = EnvManager.BoundVectorInMap(unitTransform.parent.position, 0, -1);
			}
		}
        
        // Clearing this lets the next hit start from zero instead of the old maximum.
        maxKnockbackDistance = 0;
	}
    #endregion

    #region unity
    protected override void Awake() {
        base.Awake();
        ResetAttackCooldown();
	}
	#endregion
}
