/*
 * Moves a transform's localPosition from "from" to "to" under UITweener timing. OnUpdate remaps
 * the tween factor so the position overshoots by bounceVolume and then settles. Begin starts the
 * tween through UITweener.Begin, using the current position as the start.
 */
using UnityEngine;

/// <summary>
/// modified tween position to accept tween with bounce effect.
/// use reverseTween to invert tween effect.
/// </summary>
[AddComponentMenu("NGUI/Tween/Position With Bounce")]
public class TweenPositionwithBounce : TweenWithBounce
{
	public Vector3 from;
	public Vector3 to;
	Transform mTrans;
	
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	public Vector3 position { get { return cachedTransform.localPosition; } set { cachedTransform.localPosition = value; } }

	protected override void OnUpdate (float factor, bool isFinished)
	{		
		float tmpFactor = factor;
		if(reverseTween)
		{
			// With bounceVolume at or above 0, reversing starts the tween at "to" and ends it at
			// "from".
			tmpFactor = 1f - factor;
		}
		
		float fct = 0;
		// For bounceVolume b > 0, the factor t rises as t·(1+b)/(1-b) until t = 1-b, where it
		// reaches 1+b. The second branch reduces to 2-t and brings it back to 1 at t = 1. For
		// example, with b = 0.2: t = 0.4 gives 0.6, t = 0.8 gives 1.2, t = 0.9 gives 1.1. When b
		// is 0 or less, only the first branch runs, and b = 0 gives a plain linear tween.
		if (tmpFactor < 1 - bounceVolume || bounceVolume <= 0f)
		{
			fct = tmpFactor / ((1 - bounceVolume)/(1+bounceVolume));
		}
		else
		{
			fct = tmpFactor + ((bounceVolume * 2) * (1 - tmpFactor) / bounceVolume);
		}
		
		cachedTransform.localPosition = from * (1f - fct) + to * fct;
	}

	static public TweenPositionwithBounce Begin (GameObject go, float duration, Vector3 pos) 
	{
		TweenPositionwithBounce comp = UITweener.Begin<TweenPositionwithBounce>(go, duration);
		comp.from = comp.position;
		comp.to = pos;
		return comp;
	}
}
