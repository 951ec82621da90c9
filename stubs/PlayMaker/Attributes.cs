// Stand-in for the PlayMaker attributes that actions carry (editor hints; they keep what they are given).
using System;

namespace HutongGames.PlayMaker {
	public enum ActionCategory { AI, Animation, Character, ScriptControl }
	public enum UIHint { Animation }

	public sealed class ActionCategoryAttribute : Attribute {
		public readonly string Category;
		public ActionCategoryAttribute(string category) { Category = category; }
		public ActionCategoryAttribute(ActionCategory category) { Category = category.ToString(); }
	}

	public sealed class TooltipAttribute : Attribute {
		public readonly string Text;
		public TooltipAttribute(string text) { Text = text; }
	}

	public sealed class RequiredFieldAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class CheckForComponentAttribute : Attribute {
		public readonly Type Type;
		public CheckForComponentAttribute(Type type) { Type = type; }
	}

	public sealed class HasFloatSliderAttribute : Attribute {
		public readonly float Min, Max;
		public HasFloatSliderAttribute(float min, float max) { Min = min; Max = max; }
	}

	public sealed class UIHintAttribute : Attribute {
		public readonly UIHint Hint;
		public UIHintAttribute(UIHint hint) { Hint = hint; }
	}
}
