/*
 * Performs a unit's strong attack, either as direct damage on every current target or as a
 * projectile, and reports whether the attack is worth starting. It calls ResetCooldown before
 * acting and AccumulateCombo afterwards, and it indexes hit effects, bullet prefabs and start
 * offsets by currentCombo. Direct damage spawns a separate hit effect on each target rather than
 * one blended effect. The remaining protected methods forward effect and sound requests by index
 * to the inherited AddEffect and PlaySfx.
 */
using UnityEngine;

public class StrongAttack : Action
{
    public GameObject[] bulletPrefabs;
    public Vector2[] startPositions;
    public bool CheckAirUnit = false;
    /// <summary>
    /// Returns false while any cooldown remains; otherwise returns true only when targets yields at
    /// least one unit.
    /// </summary>
    public bool NeedToUse
    {
        get
        {
            if (cooldown > 0.0f)
                return false;

            int count = 0;
            foreach (Unit target in targets)
            {
                ++count;
            }

            return count > 0;
        }
    }

    #region Effect Game Object

    protected void DoStrongDamage()
    {
        ResetCooldown();

        // Power is shared evenly, so 100 power on 4 targets deals 25 each; targets must be
        // non-empty when this runs.
        float finalPower = power / targets.Count;
        foreach (Unit unit in targets)
        {
            if (hitEffects.Length > currentCombo)
            {
                BoxCollider collider = unit.BodyCollider;
                Transform unitTransform = unit.transform.parent;
                // A random offset of up to a quarter of the collider size keeps each effect within
                // the middle half of the body.
                Vector2 range = new Vector2(collider.size.x / 4.0f, collider.size.y / 4.0f);
                Vector2 offset = new Vector2(Random.Range(-range.x, range.x), Random.Range(-range.y, range.y));
                Vector2 colliderPos = collider.transform.localPosition;
                Vector2 colliderCenter = collider.center;
                colliderCenter = new Vector2(colliderPos.x + colliderCenter.x, colliderPos.y + colliderCenter.y);
                colliderCenter = unitTransform.TransformPoint(colliderCenter);
                Vector3 hitPos = new Vector3(colliderCenter.x + offset.x, colliderCenter.y + offset.y, -8.0f);
                
                Instantiate(hitEffects[currentCombo], hitPos, Quaternion.identity);
            }

            if (BuffDataList != null)
            {
                // Base units take damage but never receive buffs.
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

        AccumulateCombo();
    }

    protected void FireStrongShot()
    {
        ResetCooldown();

        if (bulletPrefabs.Length > currentCombo)
        {
            Vector3 startPos;
            // Offsets are 2D, so z always stays at this object's depth, and x is mirrored when the
            // owner faces the other way.
            if (startPositions.Length > currentCombo)
            {
                if (OwnerCharacter.InverseDirection == false)
                {
                    startPos = new Vector3(transform.position.x + startPositions[currentCombo].x,
                                            transform.position.y + startPositions[currentCombo].y,
                                            transform.position.z);
                }
                else
                {
                    startPos = new Vector3(transform.position.x - startPositions[currentCombo].x,
                                            transform.position.y + startPositions[currentCombo].y,
                                            transform.position.z);
                }
            }
            else
                startPos = transform.position;

            // The prefab's own rotation is kept, so rotated projectile prefabs spawn as authored.
            GameObject bulletInstance = (GameObject)Instantiate(bulletPrefabs[currentCombo], startPos, bulletPrefabs[currentCombo].transform.rotation);
            Ammo ammo = bulletInstance.GetComponent<Ammo>();
            ammo.AttackPower = power;
            ammo.CriticalRate = criticalRate;
            ammo.KnockbackDistance = knockbackDistance;
            // Assigned without a check, so a null list reaches the ammo as null.
            ammo.BuffDataList = BuffDataList;
            if (OwnerCharacter.InverseDirection)
            {
                ammo.transform.localScale = Vector3.Scale(ammo.transform.localScale, new Vector3(-1, 1, 1));
            }

            // With more effects than combo steps, the ammo receives every effect. Otherwise it
            // gets only this step's effect, or none when the array is too short.
            if (hitEffects.Length > numberOfCombo)
            {
                ammo.hitEffects = hitEffects;
            }
            else if (hitEffects.Length > currentCombo)
                ammo.hitEffects = new GameObject[] { hitEffects[currentCombo] };
        }

        AccumulateCombo();
    }
    #endregion

    #region FSM Trigger

    protected void TriggerStrongEffect(int index)
    {
        AddEffect(OwnerCharacter, index);
    }

    protected void PlayStrongSfx(int index)
    {
        PlaySfx(index);
    }
    #endregion
}
