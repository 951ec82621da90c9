/*
 * Caches buff effect prefabs, loaded lazily by name from Resources/Prefabs/Buffs and kept even
 * when the load returns null. Also applies buffs to units by chance.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffManager {
	
	public static Dictionary<string, GameObject> visualEffects = new Dictionary<string, GameObject>();
	
	public static GameObject GetVisualEffect(string name) {
		if (! visualEffects.ContainsKey (name)) {
			visualEffects.Add (name, Resources.Load("Prefabs/Buffs/" + name) as GameObject);
		}
		return visualEffects [name];
	}
	
	public static void PreloadVisualEffects() {
	}
	
	public static void ReleaseVisualEffectsCache() {
		visualEffects.Clear ();
	}
	
	public static void AddBuff(BuffData buffData, Unit target) {
		// A chance of 0.25 applies about one call in four; an existing component of the buff's
		// name is reused.
		float tierDraw = Random.Range(0f, 1f);
		if (tierDraw < buffData.chance) {
			Buff buff = target.GetComponent(buffData.name) as Buff;
			if( buff == null) {
				buff = target.gameObject.AddComponent(buffData.name) as Buff;
			}
		
			buff.AddBuff(buffData.Clone() as BuffData);
		}
	}
}
