/*
 * Ammo whose lifetime is its default sprite animation. Fire plays the clip and, if distance.x is
 * nonzero, moves the object by distance over the clip's length. Update calls Explode, which stops
 * tweens and destroys the object, once the clip time passes its length.
 */
using UnityEngine;

public class Blowout : Ammo {
	#region Privates
	private exSpriteAnimation spriteAnimation;
	private exSpriteAnimState blowoutAnimation;
	#endregion Privates

	#region Messages
	protected override void Awake() {
		base.Awake();
		this.spriteAnimation = GetComponent<exSpriteAnimation>();
		this.blowoutAnimation = spriteAnimation.GetAnimation(spriteAnimation.defaultAnimation.name);
	}
	#endregion Messages
	
	protected override void Fire() {
		IsFlying = true;

		// With x at 0 the ammo stays where it spawned, even if y is nonzero.
		if (distance.x != 0) {
			RefreshFlyingDirection();
			iTween.MoveTo(gameObject, iTween.Hash("x", ammoTransform.position.x + distance.x, "y", ammoTransform.position.y + distance.y, "time", blowoutAnimation.length, "easetype", iTween.EaseType.linear));
		}

		spriteAnimation.Play(blowoutAnimation.name);
		// The transform is moved to a far point and straight back, so it ends the frame at its
		// original position.
		Vector3 lastVector = ammoTransform.position;
		ammoTransform.position = new Vector3(32767, 32767, 32767);
		ammoTransform.position = lastVector;
	}

	protected override void Explode() {
		IsFlying = false;
		iTween.Stop(gameObject);
		Destroy(gameObject);
	}

	private void Update() {
		// The check is strict, so Explode runs on the first frame where time exceeds length.
		if (blowoutAnimation.time > blowoutAnimation.length)
		{
			Explode();
		}
	}

	/// <summary>
	/// Declared with new, so calls made through an Ammo reference reach the base method, which has
	/// the same body.
	/// </summary>
	public new void PlayAmmoSfx(int index) {
		if (sfxClips.Length > index) {
			Manager.Audio.Play(sfxClips [index]);
		}
	}
}
