/*
 * Heals allied units that its inherited sight collects, and separately tracks opposing units that
 * touch an optional "Colliders/Body" trigger. NeedToUse is true when any target is alive and below
 * full health, and IsBeingWatched when any opposing unit is present. Heal resets the cooldown and
 * heals only the first eligible target, spawning a hit effect chosen by currentCombo.
 */
using UnityEngine;
using System.Collections.Generic;

public class HealingSpell : Action {
	#region properties
	public bool NeedToUse {
		get {
			foreach (Unit item in targets) {
				if (item.Hp > 0 && item.Hp < item.MaxHp) {
                    return true;
                }
            }
            return false;
		}
	}

	public bool IsBeingWatched {
		get {
			return enemies.Count > 0;
		}
	}
	#endregion

	#region private variables
	private List<Unit> enemies;
	private PhysicsEventDispatcher body;
	#endregion

	#region unity methods
	protected override void Awake() {
		base.Awake();
		
		enemies = new List<Unit> ();
		
		// Without this child, enemies stays empty and IsBeingWatched is always false.
		Transform tBody = transform.Find ("Colliders/Body");
		if (tBody != null) {
			body = tBody.GetComponent<PhysicsEventDispatcher> ();
		}
	}
	
	protected override void OnEnable() {
		base.OnEnable ();

		if (body != null) {
			body.TriggerEnterHandler += HandleTriggerEnter;
			body.TriggerExitHandler += HandleTriggerExit;
		}
	}
	
	protected override void OnDisable() {
		base.OnDisable ();
		
		if (body != null) {
			body.TriggerEnterHandler -= HandleTriggerEnter;
			body.TriggerExitHandler -= HandleTriggerExit;
		}
	}
	#endregion

	#region private methods
	/// <summary>
	/// The Unit is looked up two levels above the touching collider. Units that are this one or
	/// share its owner are ignored.
	/// </summary>
	private void HandleTriggerEnter(Collider other) {
		Transform parent = other.transform.parent;
		if (parent != null) {
			parent = parent.parent;
			if (parent != null) {
				Unit enemy = parent.GetComponent<Unit> ();
				Unit mySelf = this.GetComponent<Unit> ();
				if (enemy != null 
				   && enemy != mySelf 
					&& enemy.UnitOwner != mySelf.UnitOwner
				    && !enemies.Contains (enemy)) {
					enemies.Add (enemy);
				}
			}
		}
	}

	/// <summary>
	/// No owner check is needed, because removing a unit that was never added does nothing.
	/// </summary>
	private void HandleTriggerExit(Collider other) {
		Transform parent = other.transform.parent;
		if (parent != null) {
			parent = parent.parent;
			if (parent != null) {
				Unit enemy = parent.GetComponent<Unit> ();
				if (enemy != null) {
					enemies.Remove (enemy);
				}
			}
		}
	}
	#endregion

    #region private methods
    /// <summary>
    /// Stops after the first target that is alive and not at full health, so one call heals at most
    /// one unit.
    /// </summary>
    private void Heal() {
        ResetCooldown();
        
		foreach (Unit item in targets) {
            if (item.Hp > 0 && item.Hp < item.MaxHp)
            {
                item.HealDamage(power, criticalRate);
                if (hitEffects.Length > currentCombo) {
                    Instantiate(hitEffects[currentCombo], CalculateEffectPosition(item), Quaternion.identity);
                }
                return;
			}
		}
	}

	private void TriggerHealingEffect(int index) {
		AddEffect (OwnerCharacter, index);
	}

	public void PlayHealSfx(int index) {
		PlaySfx (index);
	}
	#endregion
}
