/*
 * Each frame, sets the slider to the share of hidden lines above the drawn text out of all hidden
 * lines, so 3 above and 1 below gives 0.75.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderForInputField : MonoBehaviour
{

    [SerializeField]
    ExposedInputField inputField;
    [SerializeField]
    Slider slider;

    private void Update()
    {
        int count = inputField.text.Split('\n').Length;
        
        int drawnLines = inputField.DrawnText().Split('\n').Length;

        // Split returns one more piece than there are newlines, so subtracting 1 gives the
        // line-break count.
        int predrawnLines = inputField.PreDrawnText().Split('\n').Length - 1;
        int postDrawnLines = inputField.PostDrawnText().Split('\n').Length - 1;
        
        float lerpVal2 = predrawnLines / (float) (predrawnLines + postDrawnLines);
        // When nothing is hidden, the division would be 0/0, so the slider is set to 0 instead.
        if(predrawnLines + postDrawnLines == 0)
        {
            lerpVal2 = 0;
        }

        slider.value = lerpVal2;
    }
}
