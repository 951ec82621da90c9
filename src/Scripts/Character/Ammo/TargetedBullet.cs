/*
 * Flies in a straight line to the fixed targetPosition at constant speed, turned to face it, and
 * explodes only on arrival. On arrival it spawns an optional explosion effect, mirrored to the
 * flying direction, and then destroys its whole root object.
 */
using UnityEngine;

/// <summary>
/// 朝targetPosition移動的子彈，子彈只有在到達targetPosition時才會爆炸
/// </summary>
public class TargetedBullet : TargetedAmmo
{
	public float speed = 10f;
	[SerializeField]
	private GameObject explosion;

	protected override void Awake ()
	{
		base.Awake ();
	}

	/// <summary>
	/// 子彈朝目標方向射出，且最後會累死爆炸
	/// </summary>
	protected override void Fire ()
	{
		IsFlying = true;
		RefreshFlyingDirection ();
		// Z rotation is the angle from the bullet to the target; e.g. from (0,0) to (3,3), Atan2
		// gives 45 degrees.
		ammoTransform.eulerAngles = new Vector3 (ammoTransform.eulerAngles.x, ammoTransform.eulerAngles.y, 
        Mathf.Rad2Deg * Mathf.Atan2 (targetPosition.y - ammoTransform.position.y, 
		                               targetPosition.x - ammoTransform.position.x));
		// The destination is absolute rather than an offset, so flight time grows with the
		// distance to the target.
		iTween.MoveTo (
			gameObject, 
			iTween.Hash ("x", targetPosition.x, 
		             "y", targetPosition.y, 
		             "speed", speed, "easetype", iTween.EaseType.linear, 
             "oncomplete", "Explode"));
	}

	/// <summary>
	/// 子彈爆炸會呼叫爆炸函數，停止移動，並且產生爆炸特效
	/// </summary>
	protected override void Explode ()
	{
		IsFlying = false;
		if (explosion != null) {
			GameObject explosionObj = (GameObject)Instantiate (explosion, ammoTransform.position, 
		                                                ammoTransform.rotation);
			if (explosionObj != null && FlyingDirection == Character.Direction.Left) {
				// Left forces a negative x scale taken from the prefab's magnitude, Right forces
				// it positive, and any other direction keeps the instantiated scale.
				explosionObj.transform.localScale = new Vector3 (-Mathf.Abs (explosion.transform.localScale.x),
			                                                 explosion.transform.localScale.y,
			                                                 explosion.transform.localScale.z);
			} else if (FlyingDirection == Character.Direction.Right) {
				explosionObj.transform.localScale = new Vector3 (Mathf.Abs (explosion.transform.localScale.x),
			                                                 explosion.transform.localScale.y,
			                                                 explosion.transform.localScale.z);
			}
		}
		Destroy (transform.root.gameObject);
	}
}
