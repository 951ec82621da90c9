/*
 * Moves an object horizontally each fixed step in the direction held by a Character, then clamps
 * it to the map through the environment manager. The moved object and the character can be
 * separate objects. On entry, non-hero characters get a direction by owner: right for player
 * units, left for others. Heroes keep whatever direction is already set.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.AI)]
	[Tooltip("Check if a character need move and send an event.")]
	public class MoveCharacter : FsmStateAction
	{
		/// <summary>
		/// Character.
		/// </summary>
		[RequiredField()]
		[Tooltip("GameObject to move.")]
		public FsmOwnerDefault gameObject;
		
		/// <summary>
		/// Character.
		/// </summary>
		[RequiredField()]
		[CheckForComponent(typeof(Character))]
		public FsmOwnerDefault characterObject;
		
		// Caching.
		private Transform transform;
		private Character character;
		private EnvManager envManager;
		
		public override void Reset()
		{
			gameObject = null;
			characterObject = null;
		}

		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			transform = go.transform;
			
			GameObject characterObj = Fsm.GetOwnerDefaultTarget(characterObject);
			character = characterObj.GetComponent<Character>();

			if (character.UnitType != UnitType.Hero)
			{
				if (character.UnitOwner == UnitOwner.Player)
				{
					character.MoveDirection = Character.Direction.Right;
				}
				else
				{
					character.MoveDirection = Character.Direction.Left;
				}
			}

			// When no "GameCore" object exists, envManager stays null and movement skips the map
			// clamp.
			GameObject envObj = GameObject.Find("GameCore");
			if (envObj != null)
			{
				envManager = envObj.GetComponent<EnvManager>();
			}
		}
		
		public override void OnFixedUpdate()
		{
			if (transform != null && character != null)
			{
				Move(character.MoveDirection, character);
			}
		}
		
		#region Public Functions
		
		public void Move(Character.Direction moveDirection, Character character)
		{
			Vector3 pos = transform.localPosition;
			switch(moveDirection)
			{
				case Character.Direction.Left:
					// Within a fixed update, deltaTime divided by fixedDeltaTime is 1. So
					// MoveSpeed 50 moves 50 × 0.006 = 0.3 local units per step. Direction None
					// leaves x unchanged.
					pos.x += -character.MoveSpeed * Time.deltaTime * 0.006f / Time.fixedDeltaTime;
					break;
				case Character.Direction.Right:
					pos.x += character.MoveSpeed * Time.deltaTime * 0.006f / Time.fixedDeltaTime;
					break;
			}
			transform.localPosition = pos;
			
			if (envManager != null)
			{
				// Player units and other units pass different BoundInMap arguments. For non-player
				// units the profile's game mode chooses: PVE passes (0, -1), other modes use the
				// defaults.
				if (character.UnitOwner == UnitOwner.Player)
				{
					envManager.BoundInMap(transform.gameObject, -1, 0);
				}
                else
                {
					if ( Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE )
					{
						envManager.BoundInMap(transform.gameObject, 0, -1);
					}
					else
					{
						envManager.BoundInMap(transform.gameObject);
					}
                }
			}
		}
		
		#endregion
	}
}
