/*
 * Collects the units that enter a sight trigger and holds the attack stats, cooldown and combo
 * counter that subclasses act on. It also offers helpers for spawning effects and orienting ammo.
 * Awake creates the targets list. The sight dispatcher's enter and exit events then add and remove
 * units from that list, and HasTarget reads it. ResetCooldown sets cooldown to interval, CoolDown
 * subtracts elapsed time, and CanAttack turns true once the value reaches zero or below.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Action : MonoBehaviour {
	#region hit effect
	public GameObject[] hitEffects;
	#endregion

	#region effect prefab
	public GameObject[] effectPrefabs;
	#endregion

	#region sfx
	public AudioClip[] sfxClips;
	#endregion

	#region variables
    /// <summary>
    /// Optional trigger dispatcher. When it is unassigned, no targets are ever collected and
    /// HasTarget stays false.
    /// </summary>
    [SerializeField]
    protected PhysicsEventDispatcher sight;
	protected Character ownerCharacter;
	[SerializeField]
	protected float power;
	[SerializeField]
	protected float criticalRate;
	public float knockbackDistance = 0;
	/// <summary>
	/// The value ResetCooldown restores cooldown to.
	/// </summary>
	public float interval;
	#endregion

	#region combo attack
	public int currentCombo = 0;
	public int numberOfCombo = 1;
	#endregion

	#region properties
	/// <summary>
	/// On the first get, falls back to the Character on the same GameObject and caches it. If there
	/// is none, the result is null and the lookup repeats on every get.
	/// </summary>
	public Character OwnerCharacter {
		get {
			if (ownerCharacter == null) {
                ownerCharacter = GetComponent<Character>();
			}
            
            return ownerCharacter;
		}
		set {
			ownerCharacter = value;
		}
	}

	public float Power {
		get {
			return power;
		}
		set {
			power = value;
		}
	}

	public float CriticalRate {
		get {
			return criticalRate;
		}
		set {
			criticalRate = value;
		}
	}

	public List<BuffData> BuffDataList {
		get;
		set;
	}

    public bool HasTarget { 
		get {
			return targets.Count > 0;
		}
	}
    
    public bool CanAttack { 
        get { 
            return cooldown <= 0;
        }
    }
	#endregion

	#region methods
	public void ResetCombo() {
		currentCombo = 0;
	}

	/// <summary>
	/// Wraps around. With numberOfCombo 3 the sequence is 0, 1, 2, 0. numberOfCombo must be at
	/// least 1, because integer modulo by zero throws DivideByZeroException.
	/// </summary>
	public void AccumulateCombo() {
		currentCombo = (currentCombo + 1) % numberOfCombo;
	}

    public void ResetCooldown() {
        cooldown = interval;
    }

    /// <summary>
    /// Not clamped, so cooldown can go well below zero. CanAttack stays true until ResetCooldown
    /// runs.
    /// </summary>
    public void CoolDown(float time) {
        cooldown -= time;
    }

	public void PlaySfx(int index) {
		if (sfxClips.Length > index) {
		}
	}

	protected Vector3 CalculateEffectPosition(Unit unit) {
		return CalculateEffectPosition(unit, true);
    }
    
    /// <summary>
    /// The random offset spans plus or minus a quarter of the collider size. For a 2x4 collider, x
    /// falls in [-0.5, 0.5] and y in [-1, 1]. The collider's local position plus its center is
    /// converted to world space through the unit's parent. z takes the smaller of the unit's z
    /// minus 1 and lane value times 1000 plus 1. For lane 1 at z 1500, that is min(1499, 1001) =
    /// 1001.
    /// </summary>
    protected Vector3 CalculateEffectPosition(Unit unit, bool randamOffset) {
        BoxCollider collider = unit.BodyCollider;
        Vector2 halfSize = new Vector2(collider.size.x / 4, collider.size.y / 4);
		Vector2 offset = randamOffset ? new Vector2(UnityEngine.Random.Range(-halfSize.x, halfSize.x),
            UnityEngine.Random.Range(-halfSize.y, halfSize.y)) : Vector2.zero;

        Transform parentTransform = unit.transform.parent;
        Vector2 colliderPosition = collider.transform.localPosition;
        Vector2 center = collider.center;
        center = new Vector2(colliderPosition.x + center.x, colliderPosition.y + center.y);
        center = parentTransform.TransformPoint(center);
        Vector3 position = new Vector3(center.x + offset.x, center.y + offset.y,
            Mathf.Min(unit.UnitTransform.position.z - 1, ((int)unit.Lane) * 1000 + 1));
		return position;
	}

    /// <summary>
    /// A player-owned character's ammo flies right and is moved from an enemy sight layer to the
    /// matching ally one. Any other owner's ammo flies left with the reverse mapping. Layers
    /// outside the three pairs stay unchanged.
    /// </summary>
    protected void FlipAmmo(Ammo ammo){
        if (OwnerCharacter.UnitOwner == UnitOwner.Player){
            ammo.FlyingDirection = Character.Direction.Right;
            switch(ammo.gameObject.layer){
                case (int)CustomLayer.EnemySight:
                    ammo.gameObject.layer = (int)CustomLayer.AllySight;
                    break;
                case (int)CustomLayer.EnemyPortalSight:
                    ammo.gameObject.layer = (int)CustomLayer.AllyPortalSight;
                    break;
                case (int)CustomLayer.EnemyWildSight:
                    ammo.gameObject.layer = (int)CustomLayer.AllyWildSight;
                    break;
                default: break;
            }    
        }
        else{
            ammo.FlyingDirection = Character.Direction.Left;
            switch(ammo.gameObject.layer){
                case (int)CustomLayer.AllySight:
                    ammo.gameObject.layer = (int)CustomLayer.EnemySight;
                    break;
                case (int)CustomLayer.AllyPortalSight:
                    ammo.gameObject.layer = (int)CustomLayer.EnemyPortalSight;
                    break;
                case (int)CustomLayer.AllyWildSight:
                    ammo.gameObject.layer = (int)CustomLayer.EnemyWildSight;
                    break;
                default: break;
            }
        }
    }

	/// <summary>
	/// The prefab's own position acts as an offset from this object's position. An index past the
	/// array end spawns nothing. When the owner is inverted, the x scale is negated to mirror the
	/// effect.
	/// </summary>
	protected void AddEffect(Unit unit, int index) {
		if (effectPrefabs.Length > index) {
			if (!OwnerCharacter.InverseDirection) {
				Instantiate(effectPrefabs [index], new Vector3(this.transform.position.x + effectPrefabs [index].transform.position.x,
				                                              this.transform.position.y + effectPrefabs [index].transform.position.y,
				                                              this.transform.position.z + effectPrefabs [index].transform.position.z), Quaternion.identity);
			} else {
				GameObject effectObj = (GameObject)Instantiate(effectPrefabs [index], new Vector3(this.transform.position.x + effectPrefabs [index].transform.position.x,
				                                                                                  this.transform.position.y + effectPrefabs [index].transform.position.y,
				                                                                                  this.transform.position.z + effectPrefabs [index].transform.position.z), Quaternion.identity);
				effectObj.transform.localScale = Vector3.Scale (effectObj.transform.localScale, new Vector3 (-1, 1, 1));
			}
		}
	}
    #endregion

	#region private variables
	/// <summary>
	/// Units currently inside sight, in order of entry and without duplicates.
	/// </summary>
	protected List<Unit> targets;
    protected float cooldown;
    #endregion

    #region unity methods
    /// <summary>
    /// Must run before any trigger handler fires, since both handlers use targets.
    /// </summary>
    protected virtual void Awake() {
        targets = new List<Unit>();
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps a disable/enable cycle from attaching
    /// the handlers twice.
    /// </summary>
    protected virtual void OnEnable() {
        if (sight != null) {
            sight.TriggerEnterHandler += HandleSightTriggerEnter;
			sight.TriggerExitHandler += HandleSightTriggerExit;
        }
    }

    protected virtual void OnDisable() {
        if (sight != null) {
            sight.TriggerEnterHandler -= HandleSightTriggerEnter;
            sight.TriggerExitHandler -= HandleSightTriggerExit;
        }
    }
    #endregion

    #region private methods
    /// <summary>
    /// Only colliders with an attached Rigidbody whose GameObject has a Unit count. The Contains
    /// check stops a unit with several colliders from being listed more than once.
    /// </summary>
    protected void HandleSightTriggerEnter(Collider other) {
        Unit unit = other.attachedRigidbody != null ? other.attachedRigidbody.GetComponent<Unit>() : null;
        if (unit != null && !targets.Contains(unit)) {
            targets.Add(unit);
        }
    }

	protected void HandleSightTriggerExit(Collider other) {
		Unit unit = other.attachedRigidbody != null ? other.attachedRigidbody.GetComponent<Unit>() : null;
		if (unit != null) {
			targets.Remove(unit);
		}
	}
    #endregion
}
