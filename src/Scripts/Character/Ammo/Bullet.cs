/*
 * An exploding bullet stops, spawns its optional explosion facing its flight, and destroys its
 * whole root object.
 */
using UnityEngine;

// 以speed飛行的子彈，飛行結束時爆炸，產生爆炸特效
public abstract class Bullet : Ammo
{
	public float speed = 10f;
	[SerializeField]
	private GameObject explosion;

	// 子彈爆炸會呼叫爆炸函數，停止移動，並且產生爆炸特效
	protected override void Explode ()
	{
		IsFlying = false;
		if (explosion != null) {
			GameObject explosionObj = (GameObject)Instantiate (explosion, ammoTransform.position, ammoTransform.rotation);
			Vector3 scale = explosion.transform.localScale;
			// The sign of x follows the direction, whatever the prefab's own sign: negative for
			// Left, positive otherwise.
			scale.x = FlyingDirection == Character.Direction.Left ? -Mathf.Abs (scale.x) : Mathf.Abs (scale.x);
			explosionObj.transform.localScale = scale;
		}
		Destroy (transform.root.gameObject);
	}
}
