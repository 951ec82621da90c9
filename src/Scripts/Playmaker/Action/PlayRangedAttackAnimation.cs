/*
 * PlayMaker action that plays a clip chosen by the ranged combo. On entering, it appends the
 * owner's RangedAttack.currentCombo, as two digits, to animName and plays that exSpriteAnimation
 * clip. Each update a ClampForever clip past its end finishes the action or sends finishEvent,
 * while other wrap modes send loopEvent each time playback crosses a loop boundary. If stopOnExit
 * is set, leaving the state stops the clip when it is still playing. Any missing target, name,
 * component or clip finishes the action immediately.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory(ActionCategory.Animation)]
	[Tooltip("Plays an Sprite Animation on a Game Object.")]
	public class PlayRangedAttackAnimation : FsmStateAction
	{
		[CheckForComponent(typeof(exSpriteAnimation))]
		[RequiredField]
		[Tooltip("Game Object to play the animation on.")]
		public FsmOwnerDefault gameObject;
		
		[Tooltip("The name of the animation to play.")]
		public FsmString animName;
		
		[Tooltip("Event to send when the animation is finished playing. NOTE: Not sent with Loop or PingPong wrap modes!")]
		public FsmEvent finishEvent;

		[Tooltip("Event to send when the animation loops. If you want to send this event to another FSM use Set Event Target. NOTE: This event is only sent with Loop and PingPong wrap modes.")]
		public FsmEvent loopEvent;
		
		[Tooltip("Stop playing the animation when this state is exited.")]
		public bool stopOnExit;
		
		/// <summary>
		/// Clip resolved at OnEnter. Updates do nothing while it is null.
		/// </summary>
		private exSpriteAnimState anim;
		
		/// <summary>
		/// Clip time seen at the last update, compared against the current time to count loops.
		/// </summary>
		private float prevAnimTime;
		
		private int combo;
		
		public override void Reset()
		{
			gameObject = null;
			animName = null;
			finishEvent = null;
			loopEvent = null;
			stopOnExit = false;
		}

		public override void OnEnter()
		{
			DoPlayAnimation();
		}

		private void DoPlayAnimation()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null || string.IsNullOrEmpty(animName.Value))
			{
				Finish();
				return;
			}

			if (string.IsNullOrEmpty (animName.Value)) {
				LogWarning("Missing animName!");
				Finish();
				return;
			}
			
			var animation = go.GetComponent<exSpriteAnimation>();
			if (animation == null) {
				LogWarning("Missing animation component!");
				Finish();
				return;
			}

			RangedAttack rangedAttack = go.GetComponent<RangedAttack> ();
			if (rangedAttack == null) {
				LogWarning("Missing ranged attack component!");
				Finish();
				return;
			}

			// Example: animName "Shoot" with combo 3 looks up "Shoot03". The warning below names
			// only the base name.
			anim = animation.GetAnimation(animName.Value + rangedAttack.currentCombo.ToString("00"));
			if (anim == null) {
				LogWarning("Missing animation: " + animName.Value);
				Finish();
				return;
			}

			animation.Play(anim.name);

			prevAnimTime = anim.time;
		}
		
		public override void OnUpdate()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null || anim == null) return;
			
			// A clip counts as finished only in ClampForever mode. finishEvent takes priority over
			// Finish when it is set.
			if (anim.wrapMode == WrapMode.ClampForever && anim.time > anim.length)
			{
				if (finishEvent == null)
				{
					// non-looping animation finished
					Finish();
				}
				else
				{
					Fsm.Event(finishEvent);
				}
			}						
			
			// Example: length 0.5, previous 0.4, now 0.6. Floors 0 and 1 differ, so one loopEvent
			// is sent. A frame skip from 0.4 to 1.1 still sends only one.
			if (anim.wrapMode != WrapMode.ClampForever && anim.time > anim.length && 
			    Mathf.Floor(prevAnimTime / anim.length) < Mathf.Floor(anim.time / anim.length))
			{
				// looping... send loopEvent if we just looped (because animTime has passed the end of another loop).
				Fsm.Event(loopEvent);
			}
			// Updated every frame so each loop boundary is counted once.
			prevAnimTime = anim.time;
		}

		public override void OnExit()
		{
			if (stopOnExit)
			{
				StopAnimation();
			}
		}
		
		/// <summary>
		/// Stops the component only if the clip resolved by this action is still the one playing.
		/// </summary>
		private void StopAnimation()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go != null)
			{
				var animation = go.GetComponent<exSpriteAnimation>();
				if (animation != null && anim != null && animation.IsPlaying(anim.name))
				{
					animation.Stop();
				}
			}
		}
	}
}
