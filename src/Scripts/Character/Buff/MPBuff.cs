/*
 * Overrides the owner side's MP generation rate with the stacked buff value. For the player it
 * writes MPGenerator.GenMPRate; for the other side it writes the enemy profile's MpData. The rate
 * to restore on Reset is read from the matching profile in Awake and kept current through
 * MPGenerator's rate-change event. Adding a zero-value buff to a player unit starts the MP debuff
 * effect, and Reset stops it.
 */
using UnityEngine;
using System;

public class MPBuff : Buff
{
  protected const string RESOURCE_EFFECT = "Effect/Item/mind/mind_effect";
	private Unit unit;
	private double orginialGenMPRate;
	private MPGenerator mpGenerator;
	private UISprite debuffIcon;

	protected override void Awake ()
	{
		base.Awake ();
		unit = GetComponent<Unit> ();
		mpGenerator = GameObject.Find ("GameCore").GetComponent<MPGenerator> ();
		// Unsubscribed in OnDestroy so the generator stops calling this buff once it is destroyed.
		mpGenerator.genMPRateChangeEvent += HandleOriginalValueChange;

		if (unit.UnitOwner == UnitOwner.Player)
		{
			orginialGenMPRate = Manager.UserProfileManager.PvpProfile.MpData.GenMPRate;
		}
		else
		{
			orginialGenMPRate = Manager.UserProfileManager.EnemyProfile.MpData.GenMPRate;
		}
	}

	void OnDestroy ()
	{
		mpGenerator.genMPRateChangeEvent -= HandleOriginalValueChange;
	}

	public override void AddBuff (BuffData buff)
	{
		base.AddBuff (buff);
		// A zero value is treated as the debuff case, and the effect shows only on the player
		// side.
		if (buff.value == 0 && unit.UnitOwner == UnitOwner.Player)
		{
      mpGenerator.PlayDebuffEffect (true);
		}
	}

	public virtual void AddStack (BuffData buff)
	{
		base.AddBuff (buff);
		if (buff.value == 0 && unit.UnitOwner == UnitOwner.Player)
		{
			mpGenerator.PlayDebuffEffect (true);
		}
	}

	protected override void Reset ()
	{
		if (unit.UnitOwner == UnitOwner.Player)
		{
			mpGenerator.GenMPRate = orginialGenMPRate;
		}
		else
		{
			// MpData is read, changed, and assigned back as a whole.
			MPData mpData = Manager.UserProfileManager.EnemyProfile.MpData;
			mpData.GenMPRate = orginialGenMPRate;
			Manager.UserProfileManager.EnemyProfile.MpData = mpData;
		}
		if (unit.UnitOwner == UnitOwner.Player)
		{
      mpGenerator.PlayDebuffEffect (false);
		}

		Debug.Log ("Reset MPBuff " + Time.realtimeSinceStartup);
	}

	protected override void UpdateValue (float value)
	{
		if (unit.UnitOwner == UnitOwner.Player)
		{
			// The value replaces the rate rather than adding to it, so a sum of 0 sets the rate to
			// 0.
			mpGenerator.GenMPRate = value;
		}
		else
		{
			MPData mpData = Manager.UserProfileManager.EnemyProfile.MpData;
			mpData.GenMPRate = value;
			Manager.UserProfileManager.EnemyProfile.MpData = mpData;
		}
	}

	/// <summary>
	/// 當MPGenerator的GenMPRate改變
	/// </summary>
	public void HandleOriginalValueChange (UnitOwner unitOwner, float genMPRate)
	{
		// Rate changes for the other side are ignored.
		if (unit.UnitOwner == unitOwner)
		{
			orginialGenMPRate = genMPRate;
		}
	}

	public void PlayBuffEffect ()
	{
    try
    {
      GameObject buffEffect = (GameObject)Instantiate (Resources.Load (RESOURCE_EFFECT, typeof(GameObject)));
      buffEffect.transform.parent = collider.transform;
      buffEffect.transform.localPosition = new Vector3 (0, 0, 1);
    }
    catch (Exception e)
    {
      Debug.LogWarning ("MPBuff PlayBuffEffect " + e.Message);
    }
  }
}
