/*
 * On entry, sets the character's sprite animation to Idle and moves its Colliders/Body child to
 * 32767 on every axis. Missing pieces are skipped.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.AI)]
	[Tooltip(" on a Game Object.")]
	public class Defeat : FsmStateAction
	{
		/// <summary>
		/// The character going to hell.
		/// </summary>
		[RequiredField()]
		[CheckForComponent(typeof(Character))]
		public FsmOwnerDefault gameObject;
		
		public override void Reset()
		{
			gameObject = null;
		}

		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go != null)
			{
				exSpriteAnimation anim = go.GetComponent<exSpriteAnimation>();
				// A playing "Die" animation is left untouched.
				if (anim != null && !anim.IsPlaying("Die"))
				{
					anim.Play("Idle");
				}
				Transform cols = go.transform.Find("Colliders");
				if (cols != null)
				{
					Transform col = cols.Find("Body");
					if (col != null)
					{
						col.position = new Vector3(32767, 32767, 32767);
					}
				}
			}
		}
	}
}
