/*
 * Scales a character's move speed by a buff value and keeps the Walk and Run animation playback
 * rates in step with it, restoring both on reset.
 */
using UnityEngine;

public class MoveSpeedBuff : Buff {
	private const string WALK_ANIMATION_NAME = "Walk";
    private const string RUN_ANIMATION_NAME = "Run";

    private Character character;
	private float originalMoveSpeed;
	private exSpriteAnimation spriteAnimation;
	private exSpriteAnimState moveAnimation;

	protected override void Awake() {
		base.Awake();
		character = GetComponent<Character>();
		// Captured once at Awake, so every later UpdateValue scales from this base rather than
		// compounding on an already buffed speed.
		originalMoveSpeed = character.MoveSpeed;
	}

	protected override void Reset() {
		character.MoveSpeed = originalMoveSpeed;
        if (character.animation != null && character.animation[RUN_ANIMATION_NAME] != null)
        {
            character.animation[RUN_ANIMATION_NAME].speed = 1;
        }
        if (character.animation != null && character.animation[WALK_ANIMATION_NAME] != null)
        {
            character.animation[WALK_ANIMATION_NAME].speed = 1;
        }
	}

	protected override void UpdateValue (float value)
	{
		// The factor is floored at 0.1, so value -0.5 gives half speed and value -2 gives a tenth,
		// never zero or negative.
		character.MoveSpeed = originalMoveSpeed * Mathf.Max(1 + value, 0.1f);
		if (character.animation != null) {
			if (character.animation[RUN_ANIMATION_NAME] != null) {
				character.animation[RUN_ANIMATION_NAME].speed = character.MoveSpeed / originalMoveSpeed;
			}
			if (character.animation[WALK_ANIMATION_NAME] != null) {
                    character.animation[WALK_ANIMATION_NAME].speed = character.MoveSpeed / originalMoveSpeed;
			}
		}
	}
}
