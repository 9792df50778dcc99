/*
 * Copies five wave vectors and a global amplitude multiplier into global shader properties, so
 * every material that reads those names sees the same wave settings. Values are pushed once in
 * Start, which also runs in edit mode. They are pushed again each frame only when setInUpdate is
 * on, so inspector edits otherwise reach shaders only on the next Start. Read-only properties
 * expose the same values to C# code.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WaterShaderParameters : MonoBehaviour
{
	[SerializeField]
	private bool setInUpdate;
	[SerializeField]
	private float globalAmplitudeMultiplier = 0.6f;
	[SerializeField]
	private Vector4 waveParameters1;
	[SerializeField]
	private Vector4 waveParameters2;
	[SerializeField]
	private Vector4 waveParameters3;
	[SerializeField]
	private Vector4 waveParameters4;
	[SerializeField]
	private Vector4 waveParameters5;

	private WaterShaderParameters instance;

	public Vector4 WaveArgs1 { get { return waveParameters1; } }
	public Vector4 WaveArgs2 { get { return waveParameters2; } }
	public Vector4 WaveArgs3 { get { return waveParameters3; } }
	public Vector4 WaveArgs4 { get { return waveParameters4; } }
	public Vector4 WaveArgs5 { get { return waveParameters5; } }
	public float GlobalAmplitudeMultiplier { get { return globalAmplitudeMultiplier; } }

	private void UpdateParameters()
	{
		// These property names must match the ones the water shaders declare, or the values are
		// set but never read.
		Shader.SetGlobalVector("_WaveArgs1", waveParameters1);
		Shader.SetGlobalVector("_WaveArgs2", waveParameters2);
		Shader.SetGlobalVector("_WaveArgs3", waveParameters3);
		Shader.SetGlobalVector("_WaveArgs4", waveParameters4);
		Shader.SetGlobalVector("_WaveArgs5", waveParameters5);
		Shader.SetGlobalFloat("_GlobalAmplitudeMultiplier", globalAmplitudeMultiplier);
	}

	private void Start()
	{
		UpdateParameters();
	}

	private void Update()
	{
		if (setInUpdate)
		{
			UpdateParameters();
		}
	}
}
