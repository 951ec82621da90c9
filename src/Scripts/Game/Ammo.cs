/*
 * Base class for projectiles. Awake caches the Rigidbody and Transform and puts the body to sleep,
 * and Start then calls the subclass's Fire, which sets IsFlying and starts the movement. While
 * IsFlying is true, OnTriggerEnter handles each unit the ammo touches: it spawns a random hit
 * effect near the unit's body collider, applies the buff list unless the unit is a base, deals
 * damage, and calls Explode for single-target ammo. The combat stats and buffs are set from
 * outside through public properties, and OnTriggerEnter reads them at the moment of each hit.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Ammo : MonoBehaviour {
	/// <summary>
	/// Movement offset used by subclasses. RefreshFlyingDirection changes only the sign of x, so x
	/// can be authored with either sign and y is always kept as is.
	/// </summary>
	public Vector2 distance = new Vector2 (5, 0);

	/// <summary>
	/// When true, a hit calls Explode after the damage. When false, the ammo keeps flying and can
	/// hit more units.
	/// </summary>
	public bool singleTarget = true;

	/// <summary>
	/// One prefab is picked at random for each hit. A null or empty array spawns no effect.
	/// </summary>
	public GameObject[] hitEffects;

	public AudioClip[] sfxClips;

	#region Privates
	protected Rigidbody ammoRigidbody;

	protected Transform ammoTransform;

	private Dictionary<string, string> specialKeyConfig;
	#endregion Privates

	#region Protected Method
	protected abstract void Fire();
	
	protected abstract void Explode();
	#endregion Protected Method
	
	#region Public
	public Character.Direction FlyingDirection { get; set; }
	
	public float AttackPower { get; set; }
	
	public float CriticalRate { get; set; }

	public float KnockbackDistance { get; set; }
	
	public bool IsFlying { get; protected set; }
	
	public float FloorHeight { get; set; }
	
	public List<BuffData> BuffDataList { get; set; }

	public Dictionary<string, string> SpecialKeyConfig {
		get {
			return this.specialKeyConfig;
		}
		set {
			specialKeyConfig = value;
		}
	}
	#endregion Public
	
	#region Messages
	protected virtual void Awake () {
		ammoRigidbody = rigidbody;
		ammoTransform = transform;
		ammoRigidbody.Sleep ();
	}

	protected virtual void Start () {
		Fire ();
	}

	/// <summary>
	/// Left forces x negative and Right forces it positive. For example, (5,0) with Left becomes
	/// (-5,0), and calling again keeps (-5,0). Any other direction leaves distance unchanged.
	/// </summary>
	protected virtual void RefreshFlyingDirection () {
		if (FlyingDirection == Character.Direction.Left) {
			distance = new Vector2(-Mathf.Abs(distance.x), distance.y);
		} else if (FlyingDirection == Character.Direction.Right) {
			distance = new Vector2(Mathf.Abs(distance.x), distance.y);
		}
	}
	
	/// <summary>
	/// Colliders with no attached Rigidbody, or whose Rigidbody has no Unit, are ignored, as is any
	/// contact after IsFlying goes false.
	/// </summary>
	protected virtual void OnTriggerEnter (Collider other) {
		if (IsFlying) {
			Unit unit = other.attachedRigidbody != null ? other.attachedRigidbody.GetComponent<Unit> () : null;
			if (unit != null) {
				// 隨機產生撞擊特效
				if (hitEffects != null && hitEffects.Length > 0) {
					GameObject hitEffect = hitEffects[Random.Range(0, hitEffects.Length)];
					
					BoxCollider collider = unit.BodyCollider;
					// The offset lies within a quarter of the collider size each way, so the
					// effect lands in the middle half of the box. For example, size (2,4) gives x
					// in [-0.5,0.5] and y in [-1,1].
					Vector2 range = new Vector2(collider.size.x / 4, collider.size.y / 4);
					Vector2 effectOffset = new Vector2 (Random.Range (-range.x, range.x), Random.Range (-range.y, range.y));
					
					Transform unitParent = unit.transform.parent;
					
					// The collider transform's local position is added to the collider's center
					// offset, with z dropped by the Vector2 conversion. The sum is then taken to
					// world space through the unit's parent.
					Vector2 colliderPosition = collider.transform.localPosition;
					Vector2 colliderCenter = collider.center;
					colliderCenter = new Vector2(colliderPosition.x + colliderCenter.x, colliderPosition.y + colliderCenter.y);
					
					colliderCenter = unitParent.TransformPoint (colliderCenter);
					
					// Depth is fixed at -8, whatever the unit's own z is.
					Vector3 position = new Vector3(colliderCenter.x + effectOffset.x, colliderCenter.y + effectOffset.y, -8);
					
					Instantiate (hitEffect, position, Quaternion.identity);
				}

				// Buffs are applied before damage is dealt, and base units never receive them.
				if (BuffDataList != null && unit.UnitType != UnitType.Base) {
					foreach (BuffData BuffData in BuffDataList) {
						BuffManager.AddBuff (BuffData, unit);
					}
				}

				// 扣除血量
				unit.DealDamage (AttackPower, CriticalRate, KnockbackDistance);

				if (singleTarget) {
					// 子彈特效
					Explode ();
				}
			}
		}
	}
	#endregion Messages
	
	#region Methods
	/// <summary>
	/// Destroys the whole GameObject, not just this component.
	/// </summary>
	protected virtual void SelfDestroy () {
		Destroy (this.gameObject);
	}
	
	/// <summary>
	/// Plays the clip at index through the shared audio manager. An index at or past the array
	/// length plays nothing.
	/// </summary>
	public void PlayAmmoSfx(int index) {
		if (sfxClips.Length > index) {
			Manager.Audio.Play(sfxClips [index]);
		}
	}
	#endregion Methods
}
