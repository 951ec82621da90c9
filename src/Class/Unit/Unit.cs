/*
 * Represents one unit on the field. It owns health and the HP bar, resolves incoming damage,
 * criticals, knockback and healing, and drives a PlayMakerFSM by sending named events. Awake
 * locates the colliders and FSM by child names, Start finds the HP bar sprites, and the Hp setter
 * keeps the bar width in step with health. Death flows from DealDamage to SendDeathEvent; GoToHell
 * then raises unitDeadEvent and fades the sprites until DestroySelf raises unitDestroyEvent and
 * removes the parent object.
 */
using UnityEngine;
using System.Collections;

public class Unit : MonoBehaviour
{
    #region Constant Event Value
    /// <summary>
    /// These event names are sent to the FSM with SendEvent, so they must match the FSM's own event
    /// names.
    /// </summary>
    public const string KNOCKDOWN_EVENT_NAME = "START_KNOCKDOWN";
    public const string DEATH_EVENT_NAME = "GO_TO_HELL";
    protected const string GAME_OVER_EVENT_NAME = "GAME_OVER";
    #endregion
    
    #region Constant Critical Distance
    /// <summary>
    /// Critical hits knock a unit back at least this far, even when the hit carries a smaller or
    /// zero knockback.
    /// </summary>
    public const float CRITICAL_KNOCKBACK_DISTANCE = 2.2f;
    #endregion

    #region Constant HP Bar Sprite Name
    private const string SPRITE_PLAYER_HP = "hp_bar_green";
    private const string SPRITE_ENEMY_HP = "hp_bar_red";
    #endregion

    /* MonoBehaviour Inspector Value */
    [SerializeField]
    protected PlayMakerFSM fsm;

    /* Component */
    protected exSprite sprite;
    /// <summary>
    /// HP bar parts are found by name in Start, and any of them stays null if the bar is missing.
    /// </summary>
    protected tk2dSlicedSprite hpSprite;
    protected tk2dSprite hpBGSprite;
    protected tk2dSprite hpFrameSprite;

    /* Status Data */
    protected string summonKey;
    /// <summary>
    /// Only use in PVP mode. Host will set Summon Name. Card Player will use Huge Monster Prefab Name as Summon Name.
    /// </summary>
    protected string summonName;

    protected UnitType unitType;
    /// <summary>
    /// These defaults start the unit at half health until something assigns Hp.
    /// </summary>
    protected float hp = 50.0f;
    protected float maxHp = 100.0f;
    protected float resistCritical = 0.0f;
    protected float defense = 0.0f;

    /* Reference Object */
    [SerializeField]
    protected UnitOwner unitOwner;
    public GamePlayMode gameMode;

    /* Knockback data */
    protected float maxKnockbackDistance = 0.0f;

    /* Animation Controller Variable */
    protected string lastAnimationName = null;

    /* Sfx Variable */
    public AudioClip[] sfxClips;

    /* Sprite Render Variable */
    [SerializeField]
    protected Material material;
    /// <summary>
    /// While this is false, the fade, tint and bleed code leave the material untouched, so the unit
    /// stays transparent.
    /// </summary>
    private bool isVisible = true;

    /// <summary>
    /// Called with no arguments at the start of every three-argument DealDamage, before any PVP or
    /// defense check.
    /// </summary>
    public DamageDelegate dealDamageDelegate;
    public DamageDelegate healDamageDelegate;

    /* Event for Unit Manage*/
    public event UnitEventHandler unitDeadEvent;
    public event UnitEventHandler unitDestroyEvent;

    [SerializeField]
    protected Transform colliderParent = null;
    /// <summary>
    /// Set in Awake from the Body child of the collider parent, and left null when there is none.
    /// </summary>
    private BoxCollider bodyCollider;

    protected Transform unitTransform;
    public bool syncPosition = false;

    /* Public Property */   
    public string SummonKey
    {
        get
        {
            return summonKey;
        }
        set
        {
            summonKey = value;
        }
    }

    public string SummonName
    {
        get
        {
            return summonName;
        }
        set
        {
            summonName = value;
        }
    }

    public UnitType UnitType
    {
        get
        {
            return unitType;
        }
        set
        {
            unitType = value;
        }
    }

    public float Hp
    {
        get
        {
            return hp;
        }
        set
        {
            // Health never goes below zero.
            hp = Mathf.Max(value, 0.0f);

            if (hpSprite != null)
            {
                Vector3 dimensions = hpSprite.dimensions;
                // The bar width is the health fraction of 53.7, with a floor of 1.36. For example,
                // 25 of 100 gives 13.425 and 0 gives 1.36, so the renderer is hidden at zero
                // instead.
                dimensions.x = Mathf.Max(1.36f, Mathf.Clamp01(hp / maxHp) * 53.7f);
                hpSprite.dimensions = dimensions;

                if (hp <= 0)
                {
                    hpSprite.renderer.enabled = false;
                }
                else
                {
                    hpSprite.renderer.enabled = true;
                }
            }
        }
    }

    public float MaxHp
    {
        get
        {
            return maxHp;
        }
        set
        {
            // Lowering the maximum below current health goes through Hp, so the bar updates;
            // raising the maximum leaves health as it is.
            if (value != maxHp)
            {
                maxHp = value;

                if (hp > maxHp)
                {
                    Hp = maxHp;
                }
            }
        }
    }

    public float ResistCritical
    {
        get
        {
            return resistCritical;
        }
        set
        {
            resistCritical = value;
        }
    }

    public float Defense
    {
        get
        {
            return defense;
        }
        set
        {
            defense = value;
        }
    }

    public UnitOwner UnitOwner
    {
        get
        {
            return unitOwner;
        }
        set
        {
            unitOwner = value;
        }
    }

    public Transform UnitTransform
    {
        get
        {
            return unitTransform;
        }
    }

    public exSprite Sprite
    {
        get
        {
            return sprite;
        }
        set
        {
            sprite = value;
        }
    }

    public PlayMakerFSM Fsm
    {
        get
        {
            return fsm;
        }
        set
        {
            fsm = value;
        }
    }

    public GamePlayMode GameMode
    {
        get
        {
            return gameMode;
        }
        set
        {
            gameMode = value;
        }
    }

    public BoxCollider BodyCollider
    {
        get
        {
            return bodyCollider;
        }
        set
        {
            bodyCollider = value;
        }
    }

    public string LastAnimationName
    {
        get
        {
            return lastAnimationName;
        }
        set
        {
            lastAnimationName = value;
        }
    }

    /// <summary>
    /// Lane which is used when use PVP game mode
    /// </summary>
    public Lanes Lane { get; set; }

    public bool SyncPosition
    {
        get
        {
            return syncPosition;
        }
        set
        {
            syncPosition = value;
        }
    }

    /* MonoBehaviour Methods */
    protected virtual void Awake()
    {
        // Cached for the shake coroutine, which moves it every frame.
        unitTransform = transform;

        if (colliderParent == null)
        {
            colliderParent = unitTransform.Find("Colliders");
        }

        if (fsm == null)
        {
            // Without an assigned FSM, one is taken from the FSM child of the parent object, and
            // that child must exist.
            fsm = unitTransform.parent.Find("FSM").GetComponent<PlayMakerFSM>();
        }

        // colliderParent must be resolved by this point, either from the inspector or from the
        // Colliders child.
        Transform bodyColliderTransform = colliderParent.Find("Body");
        if (bodyColliderTransform != null)
        {
            bodyCollider = bodyColliderTransform.GetComponent<BoxCollider>();
        }
    }

    protected virtual void Start()
    {
        Transform hpBarTransform = unitTransform.parent.Find("HUD/HPBar");
        if (hpBarTransform != null)
        {
            // The bar is moved 5000 units toward negative z. Bar and Frame are then set to local z
            // -0.1, in front of the HPBar background sprite on that axis.
            hpBarTransform.localPosition = new Vector3(hpBarTransform.localPosition.x, hpBarTransform.localPosition.y, hpBarTransform.localPosition.z - 5000.0f);

            tk2dSlicedSprite[] bars = hpBarTransform.GetComponentsInChildren<tk2dSlicedSprite>();
            foreach (tk2dSlicedSprite spr in bars)
            {
                if (spr.name.Equals("Bar"))
                {
                    spr.transform.localPosition = new Vector3(spr.transform.localPosition.x, spr.transform.localPosition.y, -0.1f);
                    hpSprite = spr;
                }
            }

            tk2dSprite[] sprites = hpBarTransform.GetComponentsInChildren<tk2dSprite>();
            foreach (tk2dSprite spr in sprites)
            {
                if (spr.name.Equals("HPBar"))
                    hpBGSprite = spr;
                else if (spr.name.Equals("Frame"))
                {
                    spr.transform.localPosition = new Vector3(spr.transform.localPosition.x, spr.transform.localPosition.y, -0.1f);
                    hpFrameSprite = spr;
                }
            }
        }
    }
    
    /* Customized Methods */
    public virtual void DealDamage(float damage)
    {
        // The overloads fill a missing critical rate and knockback with zero.
        DealDamage(damage, 0.0f);
    }

    public virtual void DealDamage(float damage, float criticalRate)
    {
        DealDamage(damage, criticalRate, 0.0f);
    }

    public virtual void DealDamage(float damage, float criticalRate, float knockbackDistance)
    {
        if (dealDamageDelegate != null)
            dealDamageDelegate();

        // On a PVP client that is not the host, health is left alone and only hit feedback plays.
        // A Base shakes, other units shake and bleed, and a non-Base hit that carries knockback
        // shows nothing.
        if (gameMode == GamePlayMode.PVP && Manager.PhotonNetworkManager.IsHost() == false)
        {
            if (unitType == UnitType.Base || knockbackDistance <= 0.0f)
            {
                ShakeSprite();

                if (unitType != UnitType.Base)
                    Bleed();
            }
            return;
        }

        // execute critical damage
        damage -= defense;
        // Defense is subtracted as a flat amount first. When it absorbs everything, no damage,
        // knockback or effect happens.
        if (damage <= 0.0f)
        {
            // do nothing.
        }
        else
        {
            // For example, damage 30, defense 10, critical rate 0.3 and resist 0.1 leave 20 damage
            // with a 0.2 critical chance, and a critical removes 40 health. A rate of 1 or more
            // always crits; 0 or less never does.
            float finalCriticalRate = criticalRate - resistCritical;
            if (finalCriticalRate >= 1.0f || (finalCriticalRate > 0.0f && UnityEngine.Random.Range(0.0f, 1.0f) <= finalCriticalRate))
            {
                Hp -= damage * 2.0f;

                if (IsDead)
                {
                    // _hp is under 0. so I am dead.
                    SendDeathEvent();
                }
                else if (fsm != null)
                {
                    if (unitType == UnitType.Base)
                    {
                        // crystal can't be knocked down
                        ShakeSprite();
                    }
                    else
                    {
                        // A critical knock is never shorter than CRITICAL_KNOCKBACK_DISTANCE, and
                        // the stored distance keeps the largest value seen so far.
                        if (knockbackDistance > Unit.CRITICAL_KNOCKBACK_DISTANCE)
                        {
                            maxKnockbackDistance = Mathf.Max(knockbackDistance, maxKnockbackDistance);
                        }
                        else
                        {
                            maxKnockbackDistance = Mathf.Max(Unit.CRITICAL_KNOCKBACK_DISTANCE, maxKnockbackDistance);
                        }

                        fsm.SendEvent(KNOCKDOWN_EVENT_NAME);

                        Bleed();
                    }
                }
            }
            else
            {
                Hp -= damage;

                if (IsDead)
                {
                    // _hp is under 0. so I am dead.
                    SendDeathEvent();
                }
                else
                {
                    // A normal hit knocks the unit down only when it carries knockback; otherwise
                    // the unit just shakes. Bleed plays in both cases.
                    if (knockbackDistance > 0.0f)
                    {
                        maxKnockbackDistance = Mathf.Max(knockbackDistance, maxKnockbackDistance);

                        if (fsm != null)
                        {
                            fsm.SendEvent(KNOCKDOWN_EVENT_NAME);
                        }
                    }
                    else
                    {
                        ShakeSprite();
                    }

                    Bleed();
                }
            }
        }
    }

    public void HealDamage(float amount)
    {
        HealDamage(amount, 0.0f);
    }

    public void HealDamage(float amount, float criticalRate)
    {
        // Criticals double the heal, so 15 becomes 30, and the result is clamped to maxHp. Nothing
        // here stops a dead unit from being healed.
        if (criticalRate >= 1.0f || (criticalRate > 0.0f && UnityEngine.Random.Range(0.0f, 1.0f) <= criticalRate))
        {
            Hp = Mathf.Clamp(hp + amount * 2.0f, 0.0f, maxHp);
        }
        else
        {
            Hp = Mathf.Clamp(hp + amount, 0.0f, maxHp);
        }
    }

    public bool IsDead
    {
        get
        {
            return hp <= 0.0f;
        }
    }

    public virtual void SendDeathEvent()
    {
        // Skipped while the FSM is already in its Death state, so repeated lethal hits send the
        // event only once.
        if (fsm != null && fsm.ActiveStateName != "Death")
        {
            fsm.SendEvent(DEATH_EVENT_NAME);
        }
    }

    public void SendGameOverEvent()
    {
        if (fsm != null)
        {
            fsm.SendEvent(GAME_OVER_EVENT_NAME);
        }
    }

    public void TriggerFreezeUnit(bool trigger)
    {
        // Freezing disables the FSM, and unfreezing enables it; units in the Death state are left
        // as they are.
        if (this != null && fsm.ActiveStateName != "Death")
        {
            if (fsm != null)
                fsm.enabled = !trigger;
        }
    }

    public virtual void GoToHell()
    {
        Transform thisTransform = base.transform;
        Transform collidersTransform = thisTransform.Find("Colliders");

        if (collidersTransform != null)
        {
            Transform bodyTransform = collidersTransform.Find("Body");
            if (bodyTransform != null)
            {
                // Moving the body collider far away takes it out of every trigger it overlapped
                // while the unit fades.
                bodyTransform.position = new Vector3(32767.0f, 32767.0f, 32767.0f);
            }
        }

        // Force Unit Object Update
        base.transform.position = base.transform.position;

        // Fades alpha from 1 to 0.2 over one second through SetSpriteAlpha, then calls
        // DestroySelf; iTween reaches these private methods by name.
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 1,
            "to", 0.2f,
            "time", 1.0f,
            "easetype", iTween.EaseType.linear,
            "onupdate", "SetSpriteAlpha",
            "oncomplete", "DestroySelf"));
        
        // Raised right away, before the fade finishes.
        if (unitDeadEvent != null)
        {
            unitDeadEvent(this);
        }
    }

    private void SetSpriteAlpha(float value)
    {
        // The material is skipped while the unit is hidden, but the HP bar parts still fade.
        if (material != null && isVisible)
        {
            material.color = new Color(material.color.r, material.color.g, material.color.b, value);
        }

        if (hpSprite != null)
        {
            hpSprite.color = new Color(hpSprite.color.r, hpSprite.color.g, hpSprite.color.b, value);
        }

        if (hpBGSprite != null)
        {
            hpBGSprite.color = new Color(hpBGSprite.color.r, hpBGSprite.color.g, hpBGSprite.color.b, value);
        }

        if (hpFrameSprite != null)
        {
            hpFrameSprite.color = new Color(hpFrameSprite.color.r, hpFrameSprite.color.g, hpFrameSprite.color.b, value);
        }
    }

    private void SetSpriteColor(float value)
    {
        if (material != null && isVisible)
        {
            material.color = new Color(value, value, value);
        }
    }

    private void FadeOutSprite()
    {
        // The same fade as GoToHell, but down to full transparency, and without moving colliders
        // or raising unitDeadEvent.
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 1,
            "to", 0,
            "time", 1.0f,
            "easetype", iTween.EaseType.linear,
            "onupdate", "SetSpriteAlpha",
            "oncomplete", "DestroySelf"));
    }

    protected void DestroySelf()
    {
        if (unitDestroyEvent != null)
        {
            unitDestroyEvent(this);
        }

        // The parent object is kept only for an enemy Base in PVE mode; every other unit is
        // destroyed after the event.
        if (unitType != UnitType.Base || unitOwner != UnitOwner.Enemy || gameMode != GamePlayMode.PVE)
        {
            Destroy(base.transform.parent.gameObject);
        }
    }

    public void Bleed()
    {
        // Coroutines started by name can be stopped by name, so a new hit restarts the flash
        // instead of stacking a second one.
        base.StopCoroutine("DoBleed");
        base.StartCoroutine("DoBleed");
    }

    private IEnumerator DoBleed()
    {
        // Turns the material red for half a second, then back to white.
        if (material != null && isVisible)
        {
            material.color = Color.red;

            yield return new WaitForSeconds(0.5f);

            material.color = Color.white;
        }
    }

    private void ShakeSprite()
    {
        base.StopCoroutine("DoShakeSprite");
        base.StartCoroutine("DoShakeSprite");
    }

    private IEnumerator DoShakeSprite()
    {
        // The offset is x = -0.2 t sin(20 pi t) as t falls from 0.5 to 0, which gives five swings
        // whose size stays under 0.1 and shrinks to zero.
        float time = 0.5f;

        while (time > 0.0f)
        {
            unitTransform.localPosition = new Vector3(-0.2f * time * Mathf.Sin(Mathf.PI * 20.0f * time), unitTransform.localPosition.y, 0.0f);

            // The colliders move by the opposite amount in unscaled local space, so hit areas stay
            // in place while the sprite shakes.
            colliderParent.localPosition = new Vector3(-unitTransform.localPosition.x / unitTransform.localScale.x, unitTransform.localPosition.y / unitTransform.localScale.y, 0.0f);

            yield return new WaitForEndOfFrame();

            time -= Time.deltaTime;
        }

        // Both snap back to the origin once the time runs out.
        unitTransform.localPosition = Vector3.zero;
        colliderParent.localPosition = Vector3.zero;
    }

    public bool IsVisible
    {
        get
        {
            return isVisible;
        }
        set
        {
            if (value != isVisible)
            {
                isVisible = value;

                // Stopping DoBleed keeps a pending reset to white from overriding the hidden or
                // shown color set below.
                base.StopCoroutine("DoBleed");

                if (material != null)
                {
                    if (isVisible)
                    {
                        material.color = Color.white;
                    }
                    else
                    {
                        material.color = Color.clear;
                    }
                }
            }
        }
    }

    /* Play SFX */
    public void PlayUnitSfx(int index)
    {
        // Indexes past the end of the clip array are ignored.
        if (sfxClips.Length > index)
        {
            Manager.Audio.Play(sfxClips[index]);
        }
    }

    /// <summary>
    /// This is not a Unity message name, so it draws the health label only when something calls it.
    /// </summary>
    public void OnGUI2()
    {
        GUI.color = Color.red;

        UnityEngine.Vector3 originWorldPos = UnityEngine.Camera.mainCamera.WorldToScreenPoint(transform.position);
        GUI.Label(new Rect(originWorldPos.x, originWorldPos.y, 200, 20), hp + "/" + maxHp);
    }

    public delegate void DamageDelegate();
}
