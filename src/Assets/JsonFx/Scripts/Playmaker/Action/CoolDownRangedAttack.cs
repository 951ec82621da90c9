using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Advances the ranged cooldown each fixed step while the state is active. It never finishes,
	/// so the transition must come from elsewhere.
	/// </summary>
	[ActionCategory(ActionCategory.AI)]
	[Tooltip(" on a Game Object.")]
	public class CoolDownRangedAttack : FsmStateAction
	{
		/// <summary>
		/// The character to cool down.
		/// </summary>
		[RequiredField()]
		[CheckForComponent(typeof(Character))]
		[Tooltip("Character to cool down.")]
		public FsmOwnerDefault gameObject;

		// Caching.
		private RangedAttack rangedAttack;

		public override void Reset()
		{
			gameObject = null;
		}

		// Code that runs on entering the state.
		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			rangedAttack = go.GetComponent<RangedAttack>();
		}

		// Code that runs every frame.
		public override void OnFixedUpdate()
		{
			// A character without a RangedAttack is skipped; no cooldown runs.
			if (rangedAttack != null)
			{
				rangedAttack.CoolDown(Time.deltaTime);
			}
		}
	}
}
