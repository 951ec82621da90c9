/*
 * Pushes a horizontal wave from the smallest x among the summoned hero and listed enemies, plus
 * offset, and advances it in steps driven by sprite animation events rather than a tween. A pool
 * of cloned animated sprites is cycled. A NextWave frame event shows the next clone one step
 * ahead, and a MoveWave event moves the ammo forward by moveOffsetX. Once the ammo's x is no
 * longer below distance.x, the next NextWave event explodes it. Hits drain AttackPower as a pool,
 * one hit per unit, and each new clone takes an alpha that reflects the power left.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 從遠處水平推進的子彈，推到最遠處的單位之後的水平位置
/// </summary>
public class Wave : Ammo
{
  /// <summary>
  /// Frame event names, compared case-insensitively with each frame's eventInfo.
  /// </summary>
  private const string NEXT_WAVE = "NextWave";
  private const string MOVE_WAVE = "MoveWave";
  private const string FADE_IN = "fadeIn";
  private const string FADE_OUT = "fadeOut";

  [SerializeField]
	private float speed = 1;
	[SerializeField]
	private float offset;
  [SerializeField]
  private float moveOffsetX = 1f;
  [SerializeField]
  private float fadeInDuration;
	[SerializeField]
	private float fadeOutDuration;
	/// <summary>
	/// Number of clones built in Awake and reused in rotation.
	/// </summary>
	[SerializeField]
  private int spriteQueueSize = 3;
	[SerializeField]
	private tk2dAnimatedSprite orgSprite;
	private List<Unit> targets;
  private float maxAttackPower;
  [SerializeField]
  private Queue<tk2dAnimatedSprite> spriteQueue;

  /// <summary>
  /// 覆寫Ammo的Awake
  /// </summary>
  protected override void Awake ()
	{
		base.Awake ();
		targets = new List<Unit> ();
    spriteQueue = new Queue<tk2dAnimatedSprite> ();
    // Falls back to the first animated sprite among the children when none is assigned.
    if (orgSprite == null)
    {
      orgSprite = GetComponentInChildren<tk2dAnimatedSprite> ();
    }
    for (int i = 0; i < spriteQueueSize; i++)
    {
      // Clones are instantiated without a parent, which is why Explode destroys them one by one.
      tk2dAnimatedSprite wave = ((GameObject)Instantiate(orgSprite.gameObject)).GetComponent<tk2dAnimatedSprite> ();
      wave.gameObject.name = "cloneWave" + i;
      // Routes each clone's frame events and clip completion back to this component.
      wave.animationEventDelegate = AnimationEventDelegate;
      wave.animationCompleteDelegate = CompleteAniamtion;
      // Clones stay hidden and idle until NextWave shows one.
      wave.playAutomatically = false;
      wave.renderer.enabled = false;
      spriteQueue.Enqueue (wave);
    }
    ActivateCollision (false);
	}

  /// <summary>
  /// 子彈朝目標方向射出，且最後會累死爆炸
  /// </summary>
  protected override void Fire ()
	{
    Debug.Log ("Fire");
		IsFlying = true;
		maxAttackPower = AttackPower;
		UnitManager unitManager = GameObject.Find ("GameCore").GetComponent<UnitManager> ();
		Dictionary<string, Character> enemySpawnList = unitManager.UnitCounter.EnemySpawnList;
		float posX = unitManager.SummonedHero.UnitTransform.position.x;
		foreach (string key in enemySpawnList.Keys) {
			Character enemy = enemySpawnList [key];
			posX = Mathf.Min (enemy.UnitTransform.position.x, posX);
		}
		ammoTransform.position = new Vector3 (posX + offset, ammoTransform.position.y, ammoTransform.position.z);
		RefreshFlyingDirection ();

    // The first wave is shown at once; later ones come only from frame events.
    ActivateCollision (true);
    NextWave ();
  }

  public void AnimationEventDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum)
  {
    // Frames whose eventInfo matches neither name do nothing.
    if (frame.eventInfo.ToUpper() == NEXT_WAVE.ToUpper ())
    {
      NextWave();
    }
    else if (frame.eventInfo.ToUpper () == MOVE_WAVE.ToUpper())
    {
      MoveWave();
    }
  }

  public void NextWave ()
  {
    // distance.x is compared as an x coordinate. E.g. with the ammo at 2 and distance.x 10, waves
    // keep spawning until MoveWave steps reach 10, and the next event then explodes it.
    if (ammoTransform.position.x < distance.x)
    {
      tk2dAnimatedSprite wave = spriteQueue.Dequeue ();
      wave.transform.position = new Vector3 (ammoTransform.position.x + moveOffsetX, ammoTransform.position.y, ammoTransform.position.z);
      wave.renderer.enabled = true;
      wave.Play ();
      // Alpha comes from the remaining power, 0.2 when drained and 1.0 at full, as in Tide.
      wave.color = new Color (1, 1, 1, ((AttackPower / maxAttackPower) * 0.8f + 0.2f));
      // Put back at the end of the queue, so with 3 clones the fourth wave reuses the first clone.
      spriteQueue.Enqueue (wave);
    }
    else
    {
      Explode ();
    }
  }

  public void MoveWave ()
  {
    ammoTransform.position = new Vector3 (ammoTransform.position.x + moveOffsetX, ammoTransform.position.y, ammoTransform.position.z);
  }

  public void CompleteAniamtion (tk2dAnimatedSprite sprite, int clipId)
  {
    // A finished clone is only hidden and stays in the queue for reuse.
    sprite.renderer.enabled = false;
  }

  private void SpriteExplode (GameObject sender)
  {
    Destroy (sender);
  }

  /// <summary>
  /// 碰觸事件
  /// </summary>
  /// <param name="other">Other.</param>
  protected override void OnTriggerEnter (Collider other)
  {
    Debug.Log ("Wave OnTriggerEnter - " + AttackPower);
    if (IsFlying) {
      Unit unit = other.attachedRigidbody != null ? other.attachedRigidbody.GetComponent<Unit> () : null;
      // Each unit is damaged once; later contacts with the same unit are ignored.
      if (unit != null && !targets.Contains (unit)) {
        targets.Add (unit);
  
        if (hitEffects != null && hitEffects.Length > 0) {
          GameObject effect = hitEffects [UnityEngine.Random.Range (0, hitEffects.Length)];
          BoxCollider collider = unit.BodyCollider;
          Vector2 size = new Vector2 (collider.size.x / 4, collider.size.y / 4);
          Vector2 effectOffset = new Vector2 (UnityEngine.Random.Range (-size.x, size.x), UnityEngine.Random.Range (-size.y, size.y));
  
          Transform parentTransform = unit.transform.parent;
  
          Vector2 position = collider.transform.localPosition;
          Vector2 center = collider.center;
          center = new Vector2 (position.x + center.x, position.y + center.y);
          center = parentTransform.TransformPoint (center);
  
          Vector3 pos = new Vector3 (center.x + effectOffset.x, center.y + effectOffset.y, -8f);
          Instantiate (effect, pos, Quaternion.identity);
        }
  
        if (BuffDataList != null) {
          foreach (BuffData buff in BuffDataList) {
            BuffManager.AddBuff (buff, unit);
          }
        }
  
        // Damage is capped at the unit's Hp and the pool shrinks by that capped amount, e.g. 40
        // power against Hp 25 leaves 15.
        float demage = Mathf.Min (AttackPower, unit.Hp);
        unit.DealDamage (demage, CriticalRate, KnockbackDistance);
        AttackPower -= demage;
        // Collision shuts off when the pool is drained, but waves keep advancing until the x
        // threshold is reached.
        if (AttackPower <= 0) {
          ActivateCollision (false);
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
    // Empties the pool so that no clone outlives the wave.
    while (spriteQueue.Count > 0)
    {
      Destroy (spriteQueue.Dequeue ().gameObject);
    }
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
}
