/*
 * One buff application: time is the elapsed counter that Buff.Update advances against length, and
 * Clone returns a shallow memberwise copy.
 */
using UnityEngine;
using System;

public class BuffData : ICloneable
{
  public string id;
  public string name;
  public float chance;
  public float value;
  public float length;
  public float time;
  public string visualEffectName;
  public bool effectOnly;

	#region ICloneable
	public object Clone()
	{
		return this.MemberwiseClone();
	}
	#endregion
}
