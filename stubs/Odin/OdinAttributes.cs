// Stand-in for Sirenix.OdinInspector (Odin Inspector asset, not available here): inspector attributes that do nothing.
using System;

namespace Sirenix.OdinInspector
{
	public enum ButtonSizes { Small, Medium, Large, Gigantic }

	/// <summary>
	/// Each constructor here drops its arguments, so nothing can be read back from these
	/// attributes; Odin's own attributes keep their arguments in fields.
	/// </summary>
	public sealed class BoxGroupAttribute : Attribute
	{
		public BoxGroupAttribute(string group, bool showLabel = true, bool centerLabel = false, float order = 0)
		{
		}
	}

	public sealed class ButtonAttribute : Attribute
	{
		public ButtonAttribute()
		{
		}

		public ButtonAttribute(string name)
		{
		}

		public ButtonAttribute(ButtonSizes size)
		{
		}
	}

	public sealed class DisableIfAttribute : Attribute
	{
		public DisableIfAttribute(string memberName)
		{
		}
	}

	public sealed class DisableInPlayModeAttribute : Attribute
	{
	}

	public sealed class EnableIfAttribute : Attribute
	{
		public EnableIfAttribute(string memberName)
		{
		}
	}

	public sealed class GUIColorAttribute : Attribute
	{
		public GUIColorAttribute(float r, float g, float b, float a = 1f)
		{
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public sealed class HideIfAttribute : Attribute
	{
		public HideIfAttribute(string memberName, bool animate = true)
		{
		}

		public HideIfAttribute(string memberName, object optionalValue, bool animate = true)
		{
		}
	}

	public sealed class HideInEditorModeAttribute : Attribute
	{
	}

	public sealed class IndentAttribute : Attribute
	{
		public IndentAttribute(int indentLevel = 1)
		{
		}
	}

	public sealed class MinMaxSliderAttribute : Attribute
	{
		public MinMaxSliderAttribute(float minValue, float maxValue, bool showFields = false)
		{
		}
	}

	public sealed class MultiLinePropertyAttribute : Attribute
	{
		public MultiLinePropertyAttribute(int lines = 3)
		{
		}
	}

	public sealed class OnValueChangedAttribute : Attribute
	{
		public OnValueChangedAttribute(string methodName, bool includeChildren = false)
		{
		}
	}

	public sealed class PropertyOrderAttribute : Attribute
	{
		public PropertyOrderAttribute(int order)
		{
		}
	}

	public sealed class ReadOnlyAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public sealed class ShowIfAttribute : Attribute
	{
		public ShowIfAttribute(string memberName, bool animate = true)
		{
		}

		public ShowIfAttribute(string memberName, object optionalValue, bool animate = true)
		{
		}
	}

	public sealed class ShowInInspectorAttribute : Attribute
	{
	}

	public sealed class VerticalGroupAttribute : Attribute
	{
		public VerticalGroupAttribute(string groupId, float order = 0)
		{
		}
	}
}
