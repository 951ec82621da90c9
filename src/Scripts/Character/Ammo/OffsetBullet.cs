/*
 * Fires a linear iTween move by the inherited distance vector from the current position, with a
 * random shift added only to the end height, and calls Explode on arrival.
 */
using UnityEngine;

/// <summary>
/// 從水平位置往上或往下偏移的Bullet，偏移值會從-offsetValue到offsetValue之間隨機取得
/// </summary>
public class OffsetBullet : Bullet
{
	[SerializeField]
	private float offsetValue;

	/// <summary>
	/// 子彈朝目標方向射出，且最後會累死爆炸
	/// </summary>
	protected override void Fire ()
	{
		// Drawn once per shot, so an offsetValue of 0 gives a straight shot.
		float randomOffset = Random.Range (-offsetValue, offsetValue);
		IsFlying = true;
		RefreshFlyingDirection ();
		iTween.MoveTo (
			gameObject, 
			iTween.Hash ("x", ammoTransform.position.x + distance.x,
		             "y", ammoTransform.position.y + distance.y + randomOffset,
		             "speed", speed, "easetype", iTween.EaseType.linear, 
             "oncomplete", "Explode"));
	}
}
