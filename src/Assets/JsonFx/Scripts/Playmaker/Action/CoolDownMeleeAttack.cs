using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Advances the melee cooldown each fixed step while the state is active. It never finishes, so
	/// the transition must come from elsewhere.
	/// </summary>
	[ActionCategory(ActionCategory.AI)]
	[Tooltip(" on a Game Object.")]
	public class CoolDownMeleeAttack : FsmStateAction
	{
		/// <summary>
		/// The character to cool down.
		/// </summary>
		[RequiredField()]
		[CheckForComponent(typeof(Character))]
		[Tooltip("Character to cool down.")]
		public FsmOwnerDefault gameObject;

		// Caching.
		private MeleeAttack meleeAttack;

		public override void Reset()
		{
			gameObject = null;
		}

		// Code that runs on entering the state.
		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			meleeAttack = go.GetComponent<MeleeAttack>();
		}

		// Code that runs every frame.
		public override void OnFixedUpdate()
		{
			// A character without a MeleeAttack is skipped; no cooldown runs.
			if (meleeAttack != null)
			{
				meleeAttack.CoolDown(Time.deltaTime);
			}
		}
	}
}
