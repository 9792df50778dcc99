/*
 * Derives temperature, salinity and density of water at the object's depth and shows them as
 * read-only inspector values. Update treats the negated world y as depth every frame, in edit mode
 * as well. It passes that depth to CalcWaterProperties, which other code can also call for any
 * depth. Temperature and salinity come from depth curves. Density comes from the selected model: a
 * temperature and salinity polynomial, an explicit curve by depth, or a fixed value.
 */
using UnityEngine;
using Sirenix.OdinInspector;

[ExecuteInEditMode]
public class WaterProperties : MonoBehaviour
{
	#region: Complex Model Properties
	[Header("Complex Model Properties")]
	[SerializeField, ReadOnly]
	private float Depth;
	[SerializeField, ReadOnly]
	private float WaterTemperature;
	[SerializeField, ReadOnly]
	private float WaterDensity;
	[SerializeField, ReadOnly]
	private float WaterSalinity = 35;
	[SerializeField]
	private float WaterSurfaceTemperature = 20;
	[SerializeField]
	private float EndOfThermoclineTemperature = 5;
	[SerializeField]
	private float WaterSalinityAverage = 35;
	[SerializeField]
	private float WaterSalinityOffsets = 0.5f;
	[SerializeField]
	private AnimationCurve WaterSalinityOffsetByDepthCurve = AnimationCurve.Linear(0, 0, 1, 0);
	[Header("2 == surface, 1 == Thremocline, 0 = 0C")]
	[SerializeField]
	private AnimationCurve ThermoclineFactorByDepth;
	[SerializeField]
	private DensityModel densityModel;
	[SerializeField]
	private AnimationCurve explicitWaterDensity = AnimationCurve.Linear(0, 0, 1, 0);
	#endregion
	private void Update()
	{
		Depth = -transform.position.y;
		CalcWaterProperties(Depth, out WaterTemperature, out WaterSalinity, out WaterDensity);
	}

	public void CalcWaterProperties(float depth, out float temperature, out float salinity, out float density)
	{
		float thermoclineFactor = ThermoclineFactorByDepth.Evaluate(depth);
		// Factors from 1 to 2 blend from the thermocline-end temperature up to the surface
		// temperature. For example, 1.5 with the defaults gives Lerp(5, 20, 0.5) = 12.5. Factors
		// below 1 blend from 0 up to the thermocline end, so 0.5 gives 2.5. Mathf.Lerp clamps its
		// fraction, so factors above 2 give the surface temperature and negative factors give 0.
		if (thermoclineFactor > 1)
		{
			temperature = Mathf.Lerp(EndOfThermoclineTemperature, WaterSurfaceTemperature, thermoclineFactor - 1);
		}
		else
		{
			temperature = Mathf.Lerp(0, EndOfThermoclineTemperature, thermoclineFactor);
		}
		// With the default flat offset curve this is 35 + 0.5·0 = 35 at every depth.
		salinity = WaterSalinityAverage + WaterSalinityOffsets * WaterSalinityOffsetByDepthCurve.Evaluate(depth);

		if (densityModel == DensityModel.ComplexModel)
		{
			density = CalcWaterDensity(temperature, salinity);
		}
		else if (densityModel == DensityModel.CurveByDepthValue)
		{
			density = explicitWaterDensity.Evaluate(depth);
		}
		else
		{
			// Any other model uses a fixed density of 1027.
			density = 1027f;
		}
	}

	/// <summary>
	/// Density from polynomials in Celsius temperature and salinity as a fraction: 35 becomes 0.035.
	/// </summary>
	private float CalcWaterDensity(float temperatureCentigrade, float salinity)
	{
		float[] rho = new float[]{999.9f, 0.02034f, -0.006162f, 2.261e-05f, -4.657e-08f};
		float[] NCoefficients = new float[]{802, -2.001f, 0.01677f, -3.06e-05f, -1.613e-05f};
		// calculate density
		float salinityN = salinity / 1000;
		// A fourth-order polynomial in temperature plus salinity terms. At 20 °C and 35 the
		// pure-water part is about 998.02 and the salinity part about 26.90, giving roughly
		// 1024.9.
		float waterDensity = rho[0] +
			(rho[1] * temperatureCentigrade) +
			(rho[2] * temperatureCentigrade * temperatureCentigrade) +
			(rho[3] * temperatureCentigrade * temperatureCentigrade * temperatureCentigrade) +
			(rho[4] * temperatureCentigrade * temperatureCentigrade * temperatureCentigrade * temperatureCentigrade) +
			((NCoefficients[0] * salinityN) +
			(NCoefficients[1] * salinityN * temperatureCentigrade) +
			(NCoefficients[2] * salinityN * temperatureCentigrade * temperatureCentigrade) +
			(NCoefficients[3] * salinityN * temperatureCentigrade * temperatureCentigrade * temperatureCentigrade) +
			(NCoefficients[4] * salinityN * salinityN * temperatureCentigrade * temperatureCentigrade));

		return waterDensity;
	}
}
