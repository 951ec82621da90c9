/*
 * Holds a character's special attacks and effect prefabs and relays index-based calls to them. The
 * shot relay hands the pool's owner to the chosen attack before firing, because the shot reads the
 * owner's facing; the melee relay does not. Effect spawning places a prefab at this object's
 * position, offset by the prefab's own stored position, and mirrors that x offset and flips the
 * scale when the owner faces the other way.
 */
using UnityEngine;

public class SpecialAttackPool : MonoBehaviour
{
    [SerializeField]
    private SpecialAttack[] specialAttacks;

    [SerializeField]
    private GameObject[] effectPrefabs;

    public int pendingSpecialAttack;

    // Owner
    protected Character ownerCharacter;

    /* Public Properties */
    public SpecialAttack[] SpecialAttacks
    {
        get
        {
            return specialAttacks;
        }
        set
        {
            specialAttacks = value;
        }
    }

    public Character OwnerCharacter
    {
        get
        {
            // Resolved lazily from a Character on the same object the first time it is read,
            // unless a setter has already assigned one.
            if (ownerCharacter == null)
            {
                ownerCharacter = GetComponent<Character>();
            }
            return ownerCharacter;
        }
        set
        {
            ownerCharacter = value;
        }
    }
    
    /* Private Methods */
    private void DoSpecialMeleeDamage(int index)
    {
        // The index must lie within specialAttacks, because it is used without a range check.
        specialAttacks[index].DoMeleeDamage();
    }

    private void FireSpecialShot(int index)
    {
        // FireShot reads OwnerCharacter.InverseDirection, so the owner is assigned before the
        // call.
        specialAttacks[index].OwnerCharacter = OwnerCharacter;
        specialAttacks[index].FireShot();
    }

    private void TriggerSpecialAttackEffect(int index)
    {
        if (effectPrefabs.Length > index)
        {
            if (OwnerCharacter.InverseDirection == false)
            {
                // The prefab's own transform position serves as the spawn offset from this object.
                Instantiate(effectPrefabs[index],
                    new Vector3(transform.position.x + effectPrefabs[index].transform.position.x,
                                transform.position.y + effectPrefabs[index].transform.position.y,
                                transform.position.z + effectPrefabs[index].transform.position.z),
                    Quaternion.identity);
            }
            else
            {
                GameObject instanceObj = (GameObject)Instantiate(effectPrefabs[index],
                    new Vector3(transform.position.x - effectPrefabs[index].transform.position.x,
                                transform.position.y + effectPrefabs[index].transform.position.y,
                                transform.position.z + effectPrefabs[index].transform.position.z),
                    Quaternion.identity);
                instanceObj.transform.localScale = Vector3.Scale(instanceObj.transform.localScale, new Vector3(-1, 1, 1));
            }
        }
    }
}
