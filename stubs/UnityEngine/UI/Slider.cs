// Stand-in for UnityEngine.UI.Slider (Unity UI, not available here): a value kept in the default range 0..1.
namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		float _value;

		public float value {
			get { return _value; }
			set { _value = Mathf.Clamp01(value); }
		}
	}
}
