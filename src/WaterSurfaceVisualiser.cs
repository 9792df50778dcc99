/*
 * Draws the water surface each frame, even in the editor, as a red debug grid of wave points from
 * WaterSurfaceController.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WaterSurfaceVisualiser : MonoBehaviour
{
	private void Update()
	{
		// Samples x and z from -20 to 20, linking each point to its +1 neighbours, so lines reach
		// 21.
		for (int i = -20; i <= 20; i++)
		{
			for (int j = -20; j <= 20; j++)
			{
				Debug.DrawLine(WaterSurfaceController.GetWavePointAt(new Vector3((float)i, 0f, (float)j)), WaterSurfaceController.GetWavePointAt(new Vector3((float)(i + 1), 0f, (float)j)), Color.red);
				Debug.DrawLine(WaterSurfaceController.GetWavePointAt(new Vector3((float)i, 0f, (float)j)), WaterSurfaceController.GetWavePointAt(new Vector3((float)i, 0f, (float)(j + 1))), Color.red);
			}
		}
	}
}
