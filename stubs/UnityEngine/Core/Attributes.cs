// Stand-in for Unity's inspector and script attributes (Unity engine, not available here): markers only, except RequireComponent which AddComponent honours.
using System;

namespace UnityEngine {
	public abstract class PropertyAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	/// <summary>
	/// The argument is dropped, so unlike Unity's HeaderAttribute, and the Range, Tooltip, Space
	/// and Multiline attributes below, there is no field to read it back from.
	/// </summary>
	public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
	public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
	public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
	public class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height) { } }
	public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute(int lines) { } }

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute {
		public string fileName { get; set; }
		public string menuName { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ImageEffectOpaque : Attribute { }

	/// <summary>AddComponent adds the required component first when the object lacks it.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}

namespace UnityEngine.Serialization {
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
