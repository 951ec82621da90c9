using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Advances the healing cooldown each fixed step while the state is active. It never finishes,
	/// so the transition must come from elsewhere.
	/// </summary>
	[ActionCategory(ActionCategory.AI)]
	[Tooltip(" on a Game Object.")]
	public class CoolDownHealingSpell : FsmStateAction
	{
		/// <summary>
		/// The character to cool down.
		/// </summary>
		[RequiredField()]
		[CheckForComponent(typeof(Character))]
		[Tooltip("Character to cool down.")]
		public FsmOwnerDefault gameObject;

		// Caching.
		private HealingSpell healingSpell;

		public override void Reset()
		{
			gameObject = null;
		}

		// Code that runs on entering the state.
		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			healingSpell = go.GetComponent<HealingSpell>();
		}

		// Code that runs every frame.
		public override void OnFixedUpdate()
		{
			// A character without a HealingSpell is skipped; no cooldown runs.
			if (healingSpell != null)
			{
				healingSpell.CoolDown(Time.deltaTime);
			}
		}
	}
}
