/*
 * Melee attack action whose damage step splits power across all current targets, applies buffs,
 * spawns one combined hit effect and then advances the combo.
 */
using UnityEngine;

public class MeleeAttack : Action {
    // Deal damage
    private void DoMeleeDamage () {
        ResetCooldown();
        if (targets.Count > 0) {
            // Example: power 30 on 3 targets gives each target 10.
            float split = power / targets.Count;	// Power splits!

            Vector3? hitEffect = null;
            foreach (Unit target in targets) {
                if (hitEffects.Length > currentCombo) {
                    BoxCollider col = target.BodyCollider;
                    Vector2 colHalfSize = new Vector2 (col.size.x / 4, col.size.y / 4);
                    // Random offset of up to a quarter of the collider size each way, so the
                    // effect lands in the middle half of the body box.
                    Vector2 position = new Vector2(Random.Range (- colHalfSize.x, colHalfSize.x), Random.Range (- colHalfSize.y, colHalfSize.y));		// Little offset for the hit effect
                    Transform parent = target.transform.parent;
                    Vector2 localOffset = col.transform.localPosition;
                    Vector2 colOffset = col.center;
                    colOffset = new Vector2(localOffset.x + colOffset.x, localOffset.y + colOffset.y);
                    // Collider centre plus its local position, mapped to world space through the
                    // target's parent.
                    Vector2 position2D = parent.TransformPoint(colOffset);
                    Vector3 finalPosition = new Vector3 (position2D.x + position.x, position2D.y + position.y, - 8);
                    if (hitEffect.HasValue) {
                        // Each target is blended halfway into the running point, so later targets
                        // weigh more: with A, B, C the effect sits at A/4 + B/4 + C/2.
                        hitEffect = Vector3.Lerp (hitEffect.Value, finalPosition, 0.5f);
                    }
                    else {
                        hitEffect = finalPosition;
                    }
                }
                if (BuffDataList != null && target.UnitType != UnitType.Base) {
                    foreach(BuffData data in BuffDataList)
                        BuffManager.AddBuff(data, target);
                }
                target.DealDamage (split, criticalRate, knockbackDistance);
			}
            if (hitEffects.Length > currentCombo) {
                Instantiate (hitEffects[currentCombo], hitEffect.Value, Quaternion.identity);
            }
        }
        // The combo advances even when there were no targets.
        AccumulateCombo ();
    }

    private void TriggerMeleeEffect(int index) {
        AddEffect(OwnerCharacter, index);
    }

    public void PlayMeleeSfx()
    {
        PlaySfx(0);
    }

    public void PlayMeleeSfx(int index)
    {
        PlaySfx(index);
    }
}
