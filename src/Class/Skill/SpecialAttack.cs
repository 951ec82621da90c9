/*
 * Carries out one step of a special attack combo, either by damaging every unit in the inherited
 * targets collection directly or by spawning a projectile that carries the attack's stats. Both
 * entry points call ResetCooldown first, index their per-step arrays (hit effects, bullet prefabs,
 * start offsets) by currentCombo, and call AccumulateCombo last, so every lookup in one call uses
 * the same step. Arrays shorter than the current step are tolerated, because the matching effect,
 * bullet or offset is skipped or replaced by a default.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialAttack : Action
{
    [SerializeField]
    private GameObject[] bulletPrefabs;
    [SerializeField]
    private Vector3[] startPositions;

    /// <summary>
    /// Handed by reference to each spawned Ammo in FireShot; it stays null until a caller assigns
    /// it.
    /// </summary>
    private Dictionary<string, string> specialKeyConfig = null;
    public Dictionary<string, string> SpecialKeyConfig
    {
        get
        {
            return specialKeyConfig;
        }
        set
        {
            specialKeyConfig = value;
        }
    }

    public void DoMeleeDamage()
    {
        ResetCooldown();

        if (targets.Count > 0)
        {
            // Power is split evenly, so power 90 against 3 targets deals 30 to each. The enclosing
            // count check keeps this division from seeing zero.
            float finalPower = power / targets.Count;
                
            // Only one hit effect is spawned for the whole swing, at a blended point. With hit
            // points A, B and C the result is ((A+B)/2 + C)/2, so later targets weigh more.
            Vector3? avaHitPos = null;
            foreach (Unit unit in targets)
            {
                if (hitEffects.Length > currentCombo)
                {
                    BoxCollider collider = unit.BodyCollider;
                    Transform unitTransform = unit.transform.parent;
                    // A quarter of the box size each way keeps the random offset inside the middle
                    // half of the body collider.
                    Vector2 range = new Vector2(collider.size.x / 4.0f, collider.size.y / 4.0f);
                    Vector2 offset = new Vector2(Random.Range(-range.x, range.x), Random.Range(-range.y, range.y));
                    Vector2 colliderPos = collider.transform.localPosition;
                    Vector2 colliderCenter = collider.center;
                    colliderCenter = new Vector2(colliderPos.x + colliderCenter.x, colliderPos.y + colliderCenter.y);
                    colliderCenter = unitTransform.TransformPoint(colliderCenter);
                    // The z value is fixed at -8 whatever the unit's own depth.
                    Vector3 hitPos = new Vector3(colliderCenter.x + offset.x, colliderCenter.y + offset.y, -8.0f);

                    if (avaHitPos == null)
                        avaHitPos = hitPos;
                    else
                        avaHitPos = Vector3.Lerp(avaHitPos.Value, hitPos, 0.5f);
                }

                if (BuffDataList != null)
                {
                    // Base units never receive buffs, but they still take the damage below.
                    if (unit.UnitType != UnitType.Base)
                    {
                        foreach (BuffData buff in BuffDataList)
                        {
                            BuffManager.AddBuff(buff, unit);
                        }
                    }
                }

                unit.DealDamage(finalPower, criticalRate, knockbackDistance);
            }

            if (hitEffects.Length > currentCombo)
            {
                // avaHitPos holds a value here because the same length check ran inside the loop
                // for at least one target.
                Instantiate(hitEffects[currentCombo], avaHitPos.Value, Quaternion.identity);
            }
        }

        AccumulateCombo();
    }
    
    public void FireShot()
    {
        ResetCooldown();

        if (bulletPrefabs.Length > currentCombo)
        {
            Vector3 startPos;
            if (startPositions.Length > currentCombo)
            {
                // Facing the other way mirrors only the x offset. An offset of (1.5, 0.5, 0) from
                // x 10 starts at x 11.5, or at 8.5 when inverted.
                if (OwnerCharacter.InverseDirection == false)
                {
                    startPos = new Vector3(transform.position.x + startPositions[currentCombo].x,
                                            transform.position.y + startPositions[currentCombo].y,
                                            transform.position.z + startPositions[currentCombo].z);
                }
                else
                {
                    startPos = new Vector3(transform.position.x - startPositions[currentCombo].x,
                                            transform.position.y + startPositions[currentCombo].y,
                                            transform.position.z + startPositions[currentCombo].z);
                }
            }
            else
                startPos = transform.position;

            GameObject bulletInstance = (GameObject)Instantiate(bulletPrefabs[currentCombo], startPos, Quaternion.identity);
            Ammo ammo = bulletInstance.GetComponent<Ammo>();
            ammo.AttackPower = power;
            ammo.CriticalRate = criticalRate;
            ammo.KnockbackDistance = knockbackDistance;
            ammo.SpecialKeyConfig = SpecialKeyConfig;
            FlipAmmo(ammo);
            if (OwnerCharacter.InverseDirection)
            {
                // Negating the x scale flips the bullet to match the mirrored start offset.
                ammo.transform.localScale = Vector3.Scale(ammo.transform.localScale, new Vector3(-1, 1, 1));
            }
            // With more effects than combo steps, the bullet gets the whole array. Otherwise it
            // gets only this step's effect, or none if the array is too short.
            if (hitEffects.Length > numberOfCombo)
            {
                ammo.hitEffects = hitEffects;
            }
            else if (hitEffects.Length > currentCombo)
                ammo.hitEffects = new GameObject[] { hitEffects[currentCombo] };

            if (BuffDataList != null)
                ammo.BuffDataList = BuffDataList;
        }

        AccumulateCombo();
    }
}
