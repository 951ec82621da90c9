/*
 * Provides empty handlers for hero shot, melee damage, special attack and sound effect calls, so
 * each call does nothing.
 */
using UnityEngine;
using MiniJSON;

public class DummyHeroReceiver : MonoBehaviour 
{
	void PlayUnitSfx(int index)
	{

	}

	void FireMightyShot() 
	{
    }

	void TriggerSpecialAttackEffect(int index) 
	{

	}

	void DoSpecialMeleeDamage(int index) 
	{

	}

	void DoMeleeDamage() 
	{

	}

	void FireSpecialShot(int index) 
	{
        
    }

	void FireShot(int index) 
	{

	}
}
