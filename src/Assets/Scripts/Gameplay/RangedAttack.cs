/*
 * Ranged attack action with three hit paths: direct damage to the nearest target, a straight shot
 * from a per-combo bullet prefab, and a targeted shot aimed at the first target's body collider.
 * Bullet prefabs, start offsets and hit effects are indexed by currentCombo, and each path resets
 * the cooldown first and advances the combo last. SetupAmmo copies the action's damage, buff and
 * hit-effect settings onto each spawned bullet and mirrors it when the owner faces the other way.
 */
using UnityEngine;

public class RangedAttack : Action
{
    public GameObject[] bulletPrefabs;          // Multiple bullets allows multiple attack combos
    public Vector2[] startPositions;            // The bullet shoots from offset positions relative to the character

    // Deal damage if the direction is right
    private void DoRangedDamage ()
    {
        ResetCooldown();

        Unit target = null;
        // Starting at int.MaxValue lets any target count as closer; with no targets, target stays
        // null and only the combo advances.
        float closest = int.MaxValue;
        foreach (Unit unit in targets)
        {
            float dist = Vector3.Distance(unit.transform.position, this.transform.position);
            if (dist < closest)
            {
                closest = dist;
                target = unit;
            }
        }

        if (target != null)
        {
            GameObject hitEffect = null;
            // When hitEffects holds more entries than numberOfCombo, a random one is picked on
            // every hit; otherwise the entry for currentCombo is used, if there is one.
            if(hitEffects.Length > numberOfCombo)
            {
                hitEffect = hitEffects[Random.Range(0, hitEffects.Length)];
            }
            else if(hitEffects.Length > currentCombo)
            {
                hitEffect = hitEffects[currentCombo];
            }

            if (hitEffects.Length > currentCombo)
            {
                BoxCollider col = target.BodyCollider;
                Vector2 colHalfSize = new Vector2 (col.size.x / 4, col.size.y / 4);
                Vector2 position = new Vector2(Random.Range (- colHalfSize.x, colHalfSize.x), Random.Range (- colHalfSize.y, colHalfSize.y));		// Little offset for the hit effect
                Transform parent = target.transform.parent;
                Vector2 localOffset = col.transform.localPosition;
                Vector2 colOffset = col.center;
                colOffset = new Vector2(localOffset.x + colOffset.x, localOffset.y + colOffset.y);
                Vector2 position2D = parent.TransformPoint(colOffset);
                Vector3 hitPosition = new Vector3 (position2D.x + position.x, position2D.y + position.y, - 8);
                Instantiate (hitEffect, hitPosition, Quaternion.identity);
            }
            if (BuffDataList != null && target.UnitType != UnitType.Base)
            {
                foreach(BuffData data in BuffDataList)
                    BuffManager.AddBuff(data, target);
            }
            // Unlike the melee attack, the full power goes to the single nearest target.
            target.DealDamage (power, criticalRate, knockbackDistance);
        }
        AccumulateCombo ();
    }

    private void FireShot()
    {
        ResetCooldown();
        // No bullet is spawned when bulletPrefabs has no entry for currentCombo, but the combo
        // still advances.
        if (bulletPrefabs.Length > currentCombo)
        {
            Vector3 iniPos;
            if(startPositions.Length > currentCombo)
            {
                // Start offsets are mirrored on x when the owner faces the inverse direction; the
                // bullet's z is the attacker's z plus the prefab's own z.
                if(!OwnerCharacter.InverseDirection)
                    iniPos = new Vector3(transform.position.x + startPositions[currentCombo].x, transform.position.y + startPositions[currentCombo].y, transform.position.z + bulletPrefabs[currentCombo].transform.position.z);
                else
                    iniPos = new Vector3(transform.position.x - startPositions[currentCombo].x, transform.position.y + startPositions[currentCombo].y, transform.position.z + bulletPrefabs[currentCombo].transform.position.z);
            }
            else
            {
                iniPos = new Vector3(transform.position.x, transform.position.y, transform.position.z + bulletPrefabs[currentCombo].transform.position.z);
            }

            GameObject bulletObject = (GameObject)Instantiate(bulletPrefabs[currentCombo], iniPos, bulletPrefabs[currentCombo].transform.rotation);
            SetupAmmo(bulletObject);
        }
        AccumulateCombo();
    }

    private void FireTargetedShot()
    {
        ResetCooldown();
        if (bulletPrefabs.Length > currentCombo)
        {
            Vector3 iniPos;
            if(startPositions.Length > currentCombo)
            {
                if(!OwnerCharacter.InverseDirection)
                    iniPos = new Vector3(transform.position.x + startPositions[currentCombo].x, transform.position.y + startPositions[currentCombo].y, transform.position.z + bulletPrefabs[currentCombo].transform.position.z);
                else
                    iniPos = new Vector3(transform.position.x - startPositions[currentCombo].x, transform.position.y + startPositions[currentCombo].y, transform.position.z + bulletPrefabs[currentCombo].transform.position.z);
            }
            else
            {
                iniPos = new Vector3(transform.position.x, transform.position.y, transform.position.z + bulletPrefabs[currentCombo].transform.position.z);
            }
            GameObject bulletObject = (GameObject)Instantiate(bulletPrefabs[currentCombo], iniPos, bulletPrefabs[currentCombo].transform.rotation);
            // The prefab's Ammo component must be a TargetedAmmo, since it is cast to one below.
            Ammo ammo = SetupAmmo(bulletObject);
            // The bullet aims at the first entry of targets, not the nearest, using the world
            // position of its Colliders/Body child at the moment of firing.
            Transform targetUnitTransform = targets[0].transform;
            Transform collidersTr = targetUnitTransform.Find("Colliders/Body");
            ((TargetedAmmo)ammo).targetPosition = collidersTr.position;
        }
        AccumulateCombo();
    }

    private Ammo SetupAmmo(GameObject bulletObject)
    {
        Ammo ammo = bulletObject.GetComponent<Ammo>();
        ammo.AttackPower = Power;
        ammo.CriticalRate = criticalRate;
        ammo.KnockbackDistance = knockbackDistance;
        // The attacker's current y is handed over as the floor height.
        ammo.FloorHeight = transform.position.y;
        ammo.BuffDataList = BuffDataList;
        FlipAmmo(ammo);

        // The x scale is negated after FlipAmmo when the owner faces the inverse direction.
        if (OwnerCharacter.InverseDirection)
            ammo.transform.localScale = Vector3.Scale(ammo.transform.localScale, new Vector3(-1, 1, 1));

        // With numberOfCombo 3, five hit effects pass the whole array on; with two effects and
        // currentCombo 1 the bullet gets only hitEffects[1]; with currentCombo 2 its own
        // hitEffects are left unchanged.
        if (hitEffects.Length > numberOfCombo)
        {
            ammo.hitEffects = hitEffects;
        }
        else if (hitEffects.Length > currentCombo)
        {
            ammo.hitEffects = new GameObject[] { hitEffects[currentCombo] };
        }

        return ammo;
    }

    void TriggerRangedEffect(int index)
    {
        AddEffect(OwnerCharacter, index);
    }

    public void PlayRangedSfx(int index)
    {
        PlaySfx(index);
    }
}
