/*
 * Ammo that tweens by distance over time seconds with iTween while scaling by scale and, if
 * fadeOut, fading sprite alpha from 1 to 0. The move's oncomplete calls Explode, which stops all
 * tweens and destroys the object. With damageTideOut, each hit lowers AttackPower by the HP that
 * hit removed, so the blast weakens as it passes through units.
 */
using UnityEngine;

public class Blast : Ammo {
	public bool fadeOut;

	public bool damageTideOut;

	/// <summary>
	/// Passed as the ScaleBy amount, so it multiplies the current x and y scale. A value of 1
	/// leaves the size unchanged.
	/// </summary>
	public float scale = 1;

	public float time = 0.5f;

	private exSprite sprite;

	protected override void Awake () {
		base.Awake();
		sprite = GetComponent<exSprite>();
	}

	protected override void Fire () {
		IsFlying = true;
		RefreshFlyingDirection ();
		if (fadeOut) {
			// iTween calls UpdateSpriteAlpha by name each frame with the tweened value.
			iTween.ValueTo (gameObject, iTween.Hash ("from", 1, "to", 0, "time", time, "easetype", iTween.EaseType.linear, "onupdate", "UpdateSpriteAlpha"));
		}
		iTween.ScaleBy (gameObject, iTween.Hash ("amount", new Vector3 (scale, scale, 0), "time", time, "easetype", iTween.EaseType.linear));
		// The target is the start position plus distance, after RefreshFlyingDirection has set the
		// sign of x.
		iTween.MoveTo (gameObject, iTween.Hash ("x", ammoTransform.position.x + distance.x, "y", ammoTransform.position.y + distance.y, "time", time, "easetype", iTween.EaseType.linear, "oncomplete", "Explode"));
	}
	
	private void UpdateSpriteAlpha(float value) {
		// Tint is forced to white, so any color set on the sprite is replaced while fading.
		sprite.color = new Color (1, 1, 1, value);
	}
	
	protected override void Explode () {
		IsFlying = false;
		iTween.Stop (gameObject);
		Destroy (gameObject);
	}

	protected override void OnTriggerEnter(Collider other) {
		Unit unit = other.attachedRigidbody != null ? other.attachedRigidbody.GetComponent<Unit>() : null;
		if (unit != null) {
			// HP is read before the base class deals damage. If a hit takes HP from 10 to -5, the
			// clamp counts 10 as dealt and AttackPower drops by 10.
			float HpBeforeDamage = unit.Hp;
			float damageDealt = unit.Hp;
			base.OnTriggerEnter(other);
			if (damageTideOut) {
				damageDealt = HpBeforeDamage - Mathf.Max(unit.Hp, 0);
				AttackPower -= damageDealt;
			}
		}
	}
}
