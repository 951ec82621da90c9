/*
 * Tweens localScale from "from" to "to" with the same overshoot curve as the position tween. Its
 * bounceVolume and reverseTween fields are declared here rather than inherited. It can also flag a
 * parent UITable to reposition on each update.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Tween/Scale With Bounce")]
public class TweenScaleWithBounce : UITweener
{
	public bool updateTable = false;
	public float bounceVolume = 0.0f;
	public bool reverseTween = false;
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	
	Transform mTrans;
	UITable mTable;
	
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	public Vector3 scale { get { return cachedTransform.localScale; } set { cachedTransform.localScale = value; } }

	protected override void OnUpdate (float factor, bool isFinished)
	{	
		float tmpfactor = factor;
		if(reverseTween)
		{
			tmpfactor = 1f - factor;
		}
		
		float fct = 0;
		// Same curve as the position tween. With from (1,1,1), to (2,2,2) and bounceVolume 0.2,
		// the scale peaks at 2.2 when the factor is 0.8 and returns to 2 at the end.
		if (tmpfactor < 1 - bounceVolume || bounceVolume <= 0f)
		{
			fct = tmpfactor / ((1 - bounceVolume)/(1+bounceVolume));
		}
		else
		{
			fct = tmpfactor + ((bounceVolume * 2) * (1 - tmpfactor) / bounceVolume);
		}
		
		cachedTransform.localScale = from * (1f - fct) + to * fct;
		
		if (updateTable)
		{
			// The parent UITable is searched for once and cached. If none is found, updateTable is
			// turned off so the search doesn't repeat on every update.
			if (mTable == null)
			{
				mTable = NGUITools.FindInParents<UITable>(gameObject);
				
				if (mTable == null)
				{
					updateTable = false;
					return;
				}
			}
			// Set on every update so the table lays out its children again as this item's scale
			// changes.
			mTable.repositionNow = true;
		}
	}

	static public TweenScaleWithBounce Begin (GameObject go, float duration, Vector3 scale)
	{
		TweenScaleWithBounce comp = UITweener.Begin<TweenScaleWithBounce>(go, duration);
		comp.from = comp.scale;
		comp.to = scale;
		return comp;
	}
}
