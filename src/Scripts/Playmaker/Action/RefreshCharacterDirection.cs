/*
 * PlayMaker action that, on every update, mirrors the character's transform on x to match
 * MoveDirection. Left makes scale.x negative, Right makes it positive, and None restores the
 * resting facing: positive for player units and negative for others. For non-player units the
 * child "Colliders" gets an x scale opposite in sign to the body's. Combined with the parent's
 * scale, this keeps the colliders' world x scale negative whichever way the body faces. With
 * resetOnExit, leaving the state applies the None facing.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Character)]
	[Tooltip("Check if a character need move and send an event.")]
	public class RefreshCharacterDirection : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(Character))]
		[Tooltip("Character to check.")]
		public FsmOwnerDefault gameObject;

		[Tooltip("Reset on exit?")]
		public bool resetOnExit;

		private Character character;
		private Transform transform;
		private Transform colliderTransform;

		public override void Reset ()
		{
			gameObject = null;
			resetOnExit = false;
			character = null;
			transform = null;
			colliderTransform = null;
		}

		public override void OnEnter ()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget (gameObject);
			// The collider child is found by name directly under UnitTransform, not under the
			// owner object.
			character= go.GetComponent<Character> ();
			transform = character.UnitTransform;
			colliderTransform = transform.Find("Colliders");
		}

		public override void OnUpdate ()
		{
			// Guards against updates before OnEnter has cached the character and transform.
			if (character != null && transform != null) {
				RefreshDirection();
			}
		}

		public void RefreshDirection() {
			switch (character.MoveDirection) {
			case Character.Direction.Left:
				// Only the sign flips and the magnitude is kept. For example, (2,2,1) moving Left
				// becomes (-2,2,1), and further Left updates leave it there.
				if (transform.localScale.x > 0) {
					transform.localScale = new Vector3 (-transform.localScale.x, transform.localScale.y, transform.localScale.z);					
				}
				if (character.UnitOwner != UnitOwner.Player) {
					// Body scale -2 gives collider scale 1, and body scale 2 gives -1. Either way
					// the collider's world x scale is negative.
					colliderTransform.localScale = new Vector3 (transform.localScale.x < 0 ? 1 : -1, 1, 1);
				}
				break;
			case Character.Direction.Right:
				if (transform.localScale.x < 0) {
					transform.localScale = new Vector3 (-transform.localScale.x, transform.localScale.y, transform.localScale.z);				
				}
				if (character.UnitOwner != UnitOwner.Player) {
					colliderTransform.localScale = new Vector3 (transform.localScale.x < 0 ? 1 : -1, 1, 1);
				}
				break;
			// With no movement, player units face positive x and others face negative x.
			case Character.Direction.None:
				if (character.UnitOwner == UnitOwner.Player) {
					if (transform.localScale.x < 0) {
						transform.localScale = new Vector3 (-transform.localScale.x, transform.localScale.y, transform.localScale.z);
					}
				} else {
					if (transform.localScale.x > 0) {
						transform.localScale = new Vector3 (-transform.localScale.x, transform.localScale.y, transform.localScale.z);
					}
					colliderTransform.localScale = new Vector3 (transform.localScale.x < 0 ? 1 : -1, 1, 1);
				}
				break;
			}
			
			// Refresh transform.
			transform.position = transform.position;
		}

		public override void OnExit ()
		{
			// Applies the same resting facing as the None case, then rewrites the position the
			// same way RefreshDirection does.
			if (resetOnExit && transform != null) {
				if (character.UnitOwner == UnitOwner.Player) {
					if (transform.localScale.x < 0) {
						transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
					}
				} else {
					if (transform.localScale.x > 0) {
						transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
					}
					colliderTransform.localScale = new Vector3(transform.localScale.x < 0 ? 1 : -1, 1, 1);
				}
				transform.position = transform.position;			
			}
		}
	}
}
