// Stand-in for UnityEngine's inspector attributes (Unity engine): Range, Tooltip, HideInInspector, RequireComponent, SerializeField.
using System;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute {
		public RangeAttribute(float min, float max) { }
	}

	public sealed class TooltipAttribute : Attribute {
		public TooltipAttribute(string tooltip) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	// Instantiate copies the fields marked so (and public ones).
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	// AddComponent adds the required component first.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}

namespace UnityEngine.SocialPlatforms {
	public interface ISocialPlatform {}	// the namespace's one type: QuizPopup names the namespace only
}
