/*
 * On entering the state, caches the target's Character and calls its Knockback once. The fixed
 * update does nothing.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.AI)]
	[Tooltip("Accumulate combo of melee attack.")]
	public class Knockback : FsmStateAction
	{
		/// <summary>
		/// Character.
		/// </summary>
		[RequiredField()]
		[CheckForComponent(typeof(Character))]
		[Tooltip("Character to cool down.")]
		public FsmOwnerDefault gameObject;
		
		// Caching.
		private Character character;
		private EnvManager envManager;
		
		public override void Reset()
		{
			gameObject = null;
		}

		// Code that runs on entering the state.
		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			character = go.GetComponent<Character>();
			character.Knockback();
		}
		
		/// <summary>
		/// Clamps the parent object of the character's unit transform to the map. Player units pass
		/// (-1, 0) and other units pass (0, -1).
		/// </summary>
		private void BoundInMap()
		{
			if (character != null)
			{
				if (character.UnitOwner == UnitOwner.Player)
				{
					envManager.BoundInMap(character.UnitTransform.parent.gameObject, -1, 0);
				}
				else
				{
					envManager.BoundInMap(character.UnitTransform.parent.gameObject, 0, -1);
				}
			}
		}

		
		// Code that runs every frame.
		public override void OnFixedUpdate()
		{
		}
	}
}
