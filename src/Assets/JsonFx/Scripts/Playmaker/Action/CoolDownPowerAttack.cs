using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Advances the power-attack cooldown each fixed step while the state is active. It never
	/// finishes, so the transition comes from elsewhere.
	/// </summary>
	[ActionCategory(ActionCategory.AI)]
	[Tooltip(" on a Game Object.")]
	public class CoolDownPowerAttack : FsmStateAction
	{
		/// <summary>
		/// The character to cool down.
		/// </summary>
		[RequiredField()]
		[Tooltip("Character to cool down.")]
		public FsmOwnerDefault gameObject;

		// Caching.
		private PowerAttack powerAttack;

		public override void Reset()
		{
			gameObject = null;
		}

		// Code that runs on entering the state.
		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			powerAttack = go.GetComponent<PowerAttack>();
		}

		// Code that runs every frame.
		public override void OnFixedUpdate()
		{
			// A character without a PowerAttack is skipped; no cooldown runs.
			if (powerAttack != null)
			{
				powerAttack.CoolDown(Time.deltaTime);
			}
		}
	}
}
