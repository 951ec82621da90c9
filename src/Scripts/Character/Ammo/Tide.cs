/*
 * Spawns a horizontal sweep at the smallest x among the summoned hero and every listed enemy, plus
 * offset, then tweens it by distance and destroys it on arrival. Each unit is hit at most once.
 * AttackPower works as a pool: every hit subtracts the damage dealt, and collision shuts off when
 * the pool is empty. The sprite's alpha tracks the share of the pool that remains, and collision
 * stays off until the optional fade-in finishes.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 從遠處水平推進的子彈，推到最遠處的單位之後的水平位置
/// </summary>
public class Tide : Ammo
{
	[SerializeField]
	private float speed = 10f;
	[SerializeField]
	private float offset;
	[SerializeField]
	private float fadeInDuration;
	[SerializeField]
	private float fadeOutDuration;
	[SerializeField]
	private tk2dBaseSprite sprite;
  /// <summary>
  /// Units already hit by this sweep; it is checked before any damage, so a unit that enters the
  /// trigger again is not hit twice.
  /// </summary>
  private List<Unit> targets;
  /// <summary>
  /// Pool size captured at Fire and used as the denominator of the alpha ratio.
  /// </summary>
  private float maxAttackPower;

  /// <summary>
  /// 覆寫Ammo的Awake
  /// </summary>
  protected override void Awake ()
	{
		base.Awake ();
		targets = new List<Unit> ();
		// Starts with no collision and fully transparent, so nothing is hit or seen before Fire.
		ActivateCollision (false);
		UpdateAlpha (0);
	}

  /// <summary>
  /// 子彈朝目標方向射出，且最後會累死爆炸
  /// </summary>
  protected override void Fire ()
	{
		IsFlying = true;
		maxAttackPower = AttackPower;
		UnitManager unitManager = GameObject.Find ("GameCore").GetComponent<UnitManager> ();
		Dictionary<string, Character> enemySpawnList = unitManager.UnitCounter.EnemySpawnList;
		float posX = unitManager.SummonedHero.UnitTransform.position.x;
		foreach (string key in enemySpawnList.Keys) {
			Character enemy = enemySpawnList [key];
			posX = Mathf.Min (enemy.UnitTransform.position.x, posX);
		}
		// E.g. hero at x 5, enemies at 2 and 8, offset -1: the sweep starts at x 1 and keeps its y
		// and z.
		ammoTransform.position = new Vector3 (posX + offset, ammoTransform.position.y, ammoTransform.position.z);
		RefreshFlyingDirection ();

		// With a fade-in, collision is enabled only by the tween's oncomplete, so the sweep cannot
		// hit anything while it fades in.
		if (fadeInDuration > 0 && sprite != null) {
			iTween.ValueTo (
				gameObject,
				iTween.Hash (
				"from", 0,
				"to", 1,
				"time", fadeInDuration,
				"easetype", iTween.EaseType.linear,
				"onupdate", "UpdateAlpha",
				"oncomplete", "ActivateCollision", "oncompleteparams", true));
		} else {
			ActivateCollision (true);
			UpdateAlpha (1);
		}

		iTween.MoveTo (
			gameObject, 
			iTween.Hash ("x", ammoTransform.position.x + distance.x, 
		             "y", ammoTransform.position.y + distance.y,
		             "speed", speed, "easetype", iTween.EaseType.linear, 
             "oncomplete", "Explode"));
	}

  /// <summary>
  /// 碰觸事件
  /// </summary>
  /// <param name="other">Other.</param>
  protected override void OnTriggerEnter(Collider other)
	{
		if (IsFlying)
		{
			Unit unit = other.attachedRigidbody != null ? other.attachedRigidbody.GetComponent<Unit>() : null;
			if (unit != null && !targets.Contains(unit))
			{
				targets.Add(unit);
	
				if (hitEffects != null && hitEffects.Length > 0)
				{
					GameObject effect = hitEffects[Random.Range(0, hitEffects.Length)];
					BoxCollider collider = unit.BodyCollider;
					Vector2 size = new Vector2(collider.size.x / 4, collider.size.y / 4);
					Vector2 effectOffset = new Vector2(Random.Range(-size.x, size.x), Random.Range(-size.y, size.y));
	
					Transform parentTransform = unit.transform.parent;
	
					Vector2 position = collider.transform.localPosition;
					Vector2 center = collider.center;
					center = new Vector2(position.x + center.x, position.y + center.y);
					center = parentTransform.TransformPoint(center);
	
					Vector3 pos = new Vector3(center.x + effectOffset.x, center.y + effectOffset.y, -8f);
					Instantiate( effect, pos, Quaternion.identity);
				}

        if (BuffDataList != null)
        {
          foreach (BuffData buff in BuffDataList)
          {
            BuffManager.AddBuff (buff, unit);
          }
        }

				// Damage is capped at the unit's Hp: power 50 against Hp 30 deals 30 and leaves 20
				// for later units.
				float demage = Mathf.Min (AttackPower, unit.Hp);
				unit.DealDamage (demage, CriticalRate, KnockbackDistance);
				AttackPower -= demage;
				if (AttackPower <= 0)
				{
					ActivateCollision(false);
				}

				if (fadeOutDuration > 0 && sprite != null) {
					// Any running value tween is stopped first. The new alpha maps the remaining
					// share into 0.2 to 1.0, e.g. 20 of 50 left gives 0.4*0.8+0.2 = 0.52.
					if (iTween.Count (gameObject, "value") > 0) { iTween.Stop (gameObject, "value"); }
					iTween.ValueTo (
						gameObject,
						iTween.Hash (
						"from", sprite.color.a,
						"to", (AttackPower / maxAttackPower) * 0.8f + 0.2f,
						"time", fadeOutDuration,
						"easetype", iTween.EaseType.linear,
						"onupdate", "UpdateAlpha"));
					Debug.Log (AttackPower + ", " + maxAttackPower);
				} else {
					UpdateAlpha ((AttackPower / maxAttackPower) * 0.8f + 0.2f);
				}
			}
		}
	}

	/// <summary>
	/// 子彈爆炸會呼叫爆炸函數，停止移動，並且產生爆炸特效
	/// </summary>
	protected override void Explode ()
	{
		IsFlying = false;
		Destroy (transform.root.gameObject);
	}

	/// <summary>
	/// 設定是否啟用自己的物理碰撞機制
	/// </summary>
	/// <param name="activate">If set to <c>true</c> activate.</param>
	private void ActivateCollision (bool activate)
	{
		collider.enabled = activate;
	}

	/// <summary>
	/// Virtual so subclasses can tint other sprites; the fade tweens call it by name on each
	/// update.
	/// </summary>
	protected virtual void UpdateAlpha (float value)
	{
		if (sprite != null)
		{
			sprite.color = new Color (1, 1, 1, value);
		}
	}
}
