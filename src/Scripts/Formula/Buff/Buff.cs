/*
 * Keeps a unit's buff entries of one kind, keyed by id, and turns them into a single summed value
 * each frame. Update advances every entry's time, drops expired entries, and passes the sum of the
 * live values that are not effect-only to UpdateValue. When the last entry goes, Reset runs and
 * the component removes itself. Subclasses apply the value through UpdateValue and undo it through
 * Reset.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Buff : MonoBehaviour
{
  private int nextBuffIndex = 1;
  public int NextBuffIndex { get { return nextBuffIndex; } }
	public Dictionary<string, BuffData> buffs;
	protected Unit ownerUnit;
	private Dictionary<string, GameObject> visualEffects;

	protected abstract void Reset ();

	protected abstract void UpdateValue (float value);

	protected virtual void Awake ()
	{
		ownerUnit = GetComponent<Unit> ();
		buffs = new Dictionary<string, BuffData> ();
		visualEffects = new Dictionary<string, GameObject>();
	}

	protected virtual void Update ()
	{
		float value = 0;
		// Iterates a copy because expired entries are removed from buffs inside the loop.
		Dictionary<string, BuffData> tmpBuffs = new Dictionary<string, BuffData> (buffs);
		foreach (KeyValuePair<string, BuffData> item in tmpBuffs)
		{
      item.Value.time += Time.deltaTime;
			// A length of 0 or less never expires.
			if (item.Value.length <= 0 || item.Value.time < item.Value.length)
			{
			  if (!item.Value.effectOnly)
			  {
			    value += item.Value.value;
			  }
			}
			else
			{
				RemoveBuff (item.Value.id);
          if (buffs.Count <= 0)
          {
            Reset ();
            Radical.RemoveComponent (gameObject, GetType ());
            // Returns without calling UpdateValue, leaving the state that Reset restored.
            return;
          }
			}
		}
    UpdateValue (value);
	}

	#region Public
	public virtual void AddStack(BuffData buff)
	{
		if (buffs.ContainsKey (buff.id))
		{
			// E.g. id slow with nextBuffIndex 4 becomes slow004.
			buff.id = buff.id + nextBuffIndex.ToString("000");
		}
		buffs.Add (buff.id, buff);
		nextBuffIndex ++;

		Debug.Log("AddStack " + Time.realtimeSinceStartup);
	}

	public virtual void AddBuff(BuffData buff)
	{
		if (buffs.ContainsKey(buff.id))
		{
			// A repeated id replaces the entry only if its length beats the remaining time. E.g.
			// length 5 at time 3 leaves 2, so a new length of 3 wins, and the existing visual
			// effect stays.
			if (buff.length > (buffs[buff.id].length - buffs[buff.id].time))
			{
				buffs[buff.id] = buff;
			}
		}
    else
    {
      buffs.Add(buff.id, buff);
      nextBuffIndex ++;

      float value = 0;
      Dictionary<string, BuffData> tmpBuffs = new Dictionary<string, BuffData> (buffs);
      foreach (KeyValuePair<string, BuffData> item in tmpBuffs)
      {
        // This immediate sum includes effect-only entries; the next Update recomputes it without
        // them.
        value += item.Value.value;
      }
      UpdateValue (value);

      BoxCollider unitCollider = ownerUnit.BodyCollider;
      Transform effectPosition = unitCollider.transform;
      GameObject effect = Instantiate (BuffManager.GetVisualEffect (buff.visualEffectName)) as GameObject;
      effect.transform.parent = ownerUnit.UnitTransform.parent;
      // Z is the smaller of one below the unit's z and lane*1000+1, e.g. lane 2 at z 2500 gives
      // min(2499, 2001) = 2001.
      effect.transform.position = new Vector3(effectPosition.position.x + unitCollider.center.x, effectPosition.position.y + unitCollider.center.y, 
                                              Mathf.Min(ownerUnit.UnitTransform.position.z - 1, (int)ownerUnit.Lane * 1000 + 1));
      visualEffects.Add(buff.id, effect);
    }

		Debug.Log ("AddBuff " + GetType () + " " + Time.realtimeSinceStartup);
	}
		
	public virtual void RemoveBuff (string id)
	{
		buffs.Remove (id);
		if (visualEffects.ContainsKey (id))
		{
			Destroy (visualEffects [id]);
		}
		visualEffects.Remove (id);
	}
	#endregion

	#region Protected
	protected virtual void RemoveStack(BuffData buff)
	{
		buffs.Remove (buff.id);
	}
	#endregion
}
