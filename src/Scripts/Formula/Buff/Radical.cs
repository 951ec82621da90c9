/*
 * Destroys one component of the given type if there is one; Unity removes it at the end of the
 * frame.
 */
using UnityEngine;
using System;

public static class Radical
{
	// 移除GameObject上指定型別的Component
	public static void RemoveComponent (GameObject gameObject, Type type)
	{
		Component component = gameObject.GetComponent (type);
		if (component != null)
		{
			UnityEngine.Object.Destroy (component);
		}
	}
}
