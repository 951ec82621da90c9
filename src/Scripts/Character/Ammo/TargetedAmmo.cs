using UnityEngine;

/// <summary>
/// 作為子彈瞄準已知點座標
/// </summary>
public abstract class TargetedAmmo : Ammo
{
	/// <summary>
	/// World point the subclass flies to; Fire reads it, so it must be set before firing.
	/// </summary>
	public Vector2 targetPosition;
}
