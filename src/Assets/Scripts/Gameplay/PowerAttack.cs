using UnityEngine;

/// <summary>
/// Power-named wrappers that forward unchanged to StrongAttack; effects always attach to
/// OwnerCharacter.
/// </summary>
public class PowerAttack : StrongAttack {
    // Deal damage
    protected void DoPowerDamage () {
        DoStrongDamage();
    }

    // If the attack involves a shot
    protected void FirePowerShot () {
        FireStrongShot();
    }

    protected void TriggerPowerEffect (int index) {
        AddEffect (OwnerCharacter, index);
    }

    protected void PlayPowerSfx(int index)
    {
        PlaySfx(index);
    }
}
