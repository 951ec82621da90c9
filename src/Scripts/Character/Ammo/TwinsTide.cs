/*
 * Tide whose alpha changes go to every sprite in spriteList; Tide's fade tweens still run only
 * when its own sprite field is set.
 */
using UnityEngine;

/// <summary>
/// 從遠處水平推進的子彈，推到最遠處的單位之後的水平位置
/// </summary>
public class TwinsTide : Tide
{
	[SerializeField]
	private tk2dBaseSprite[] spriteList;

	protected override void UpdateAlpha (float value)
	{
		if (spriteList != null)
		{
			foreach (tk2dBaseSprite item in spriteList)
			{
				item.color = new Color (1, 1, 1, value);
			}
		}
	}
}
