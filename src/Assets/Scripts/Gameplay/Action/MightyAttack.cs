/*
 * Thin wrappers that forward a mighty attack's damage, shot, effect and sound calls to the
 * StrongAttack and Action helpers.
 */
using UnityEngine;

public class MightyAttack : StrongAttack {
    // Deal damage
    protected void DoMightyDamage() {
        DoStrongDamage();
    }

    // If the attack involves a shot
    protected void FireMightyShot() {
        FireStrongShot();
    }
    
    protected void TriggerMightyEffect(int index)
    {
        AddEffect(OwnerCharacter, index);
    }

    protected void PlayMightySfx(int index)
    {
        PlaySfx(index);
    }
}
