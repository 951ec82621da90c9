using UnityEngine;
/// <summary>
/// tween base with bounce effect
/// </summary>
public abstract class TweenWithBounce : UITweener{

	public float bounceVolume = 0.0f;//tween position changes range from 0 to 1, set this value to change the bounce volume.
	public bool reverseTween = false;//reverse tween position
	/// <summary>
	/// This base only holds bounceVolume and reverseTween, so subclasses have to apply them in
	/// OnUpdate.
	/// </summary>
	protected override abstract void OnUpdate (float factor, bool isFinished);
}
