using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Advances the mighty-attack cooldown each fixed step while the state is active. It never
	/// finishes, so the transition comes from elsewhere.
	/// </summary>
	[ActionCategory(ActionCategory.AI)]
	[Tooltip(" on a Game Object.")]
	public class CoolDownMightyAttack : FsmStateAction
	{
		/// <summary>
		/// The character to cool down.
		/// </summary>
		[RequiredField()]
		[CheckForComponent(typeof(Character))]
		[Tooltip("Character to cool down.")]
		public FsmOwnerDefault gameObject;

		// Caching.
		private MightyAttack mightyAttack;

		public override void Reset()
		{
			gameObject = null;
		}

		// Code that runs on entering the state.
		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			mightyAttack = go.GetComponent<MightyAttack>();
		}

		// Code that runs every frame.
		public override void OnFixedUpdate()
		{
			// A character without a MightyAttack is skipped; no cooldown runs.
			if (mightyAttack != null)
			{
				mightyAttack.CoolDown(Time.deltaTime);
			}
		}
	}
}
