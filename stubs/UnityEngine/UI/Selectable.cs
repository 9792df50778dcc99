// Stand-in for UnityEngine.UI.Selectable (Unity UI, not available here): selecting it takes the focus from the focused InputField.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public virtual void Select()
		{
			if (InputField.Focused != null) InputField.Focused.DeactivateInputField();
		}
	}
}
