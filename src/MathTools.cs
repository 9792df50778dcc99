using UnityEngine;

public static class MathTools
{
	/// <summary>
	/// The vector seen from above: x stays x and z becomes y.
	/// </summary>
	public static Vector2 SwivelXZ(Vector3 vector)
	{
		return new Vector2(vector.x, vector.z);
	}

	/// <summary>
	/// Where a world object appears on a screen-space canvas, through the main camera: in the local
	/// space of canvasElement, or in world (canvas pixel) space when inWorldSpace is set.
	/// </summary>
	public static Vector3 GetCanvasPosition(Transform canvasElement, Transform worldObject, bool inWorldSpace = false)
	{
		Camera camera = Camera.main;
		Vector3 viewPoint = camera.transform.InverseTransformPoint(worldObject.position);
		float halfHeight = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.PI / 180f) * viewPoint.z;
		float aspect = (float)Screen.width / Screen.height;

		Vector3 screenPoint = new Vector3(
			(viewPoint.x / (halfHeight * aspect) + 1f) * 0.5f * Screen.width,
			(viewPoint.y / halfHeight + 1f) * 0.5f * Screen.height,
			0f);

		return inWorldSpace ? screenPoint : canvasElement.InverseTransformPoint(screenPoint);
	}

	/// <summary>
	/// The nearest multiple of step: RoundTo(12.6, 5) is 15.
	/// </summary>
	public static float RoundTo(float value, float step)
	{
		return Mathf.Round(value / step) * step;
	}

	public static Vector3 RoundTo(Vector3 value, Vector3 step)
	{
		return new Vector3(RoundTo(value.x, step.x), RoundTo(value.y, step.y), RoundTo(value.z, step.z));
	}

	public static float FloorTo(float value, float step)
	{
		return Mathf.Floor(value / step) * step;
	}

	public static float CeilTo(float value, float step)
	{
		return Mathf.CeilToInt(value / step) * step;
	}
}
