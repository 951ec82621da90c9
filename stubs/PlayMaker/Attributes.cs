// Stand-in for the PlayMaker attributes that actions carry (editor hints; nothing here reads them).
using System;

namespace HutongGames.PlayMaker {
	public enum ActionCategory { AI, Animation, Character, ScriptControl }
	public enum UIHint { Animation }

	/// <summary>
	/// Arguments are dropped here; PlayMaker's attributes keep them for its editor.
	/// </summary>
	public sealed class ActionCategoryAttribute : Attribute {
		public ActionCategoryAttribute(string category) { }
		public ActionCategoryAttribute(ActionCategory category) { }
	}

	public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string text) { } }

	public sealed class RequiredFieldAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class CheckForComponentAttribute : Attribute { public CheckForComponentAttribute(Type type) { } }

	public sealed class HasFloatSliderAttribute : Attribute { public HasFloatSliderAttribute(float min, float max) { } }

	public sealed class UIHintAttribute : Attribute { public UIHintAttribute(UIHint hint) { } }
}
