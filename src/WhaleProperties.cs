/*
 * Models how the whale's density and lung volume change with depth. Water temperature, salinity
 * and density come from WaterProperties. Tissue density follows the chosen model, and lung volume
 * comes either from body mass or from an explicit value. Air volume shrinks by a pressure factor,
 * and the results combine into total densities with empty and with full lungs. Because the class
 * runs in edit mode, Update refreshes a read-only inspector copy for the current depth.
 */
using UnityEngine;
using System;
using Sirenix.OdinInspector;

[ExecuteInEditMode]
public class WhaleProperties : MonoBehaviour
{
    public float AirDensity
    {
        get { return densityOfAir; }
    }

    public float MassAtFullScale
    {
        get { return massAtFullScaleKG; }
    }
    
    float TissueDensityAtSurface
    {
        get {return tissueDensityAtSurface;}
    }
    
    
    /// <summary>
    /// The simple model adds the fudge curve to surface density. The complex model divides surface
    /// density by (1 - compressibility × pressure factor × 0.000101325) and then adds the curve. At
    /// depth 0 with defaults, 1300 grows by well under 0.01 and the curve's -20 gives about 1280.
    /// </summary>
    float TissueDensity(float depth)
    {
        // the complex model doesnt compensate for a hyper compressable tissue, so add a fudge factor for it to compensate
        if (densityModel == DensityModel.SimpleModel)
        {
            return TissueDensityAtSurface + tissueDensityFudgeFactor.Evaluate(depth);
        }
        else
        {
            return TissueDensityAtSurface / (1 - tissueCompressability * PressureFactorAtDepth(0.1f, depth) * 0.000101325f) + tissueDensityFudgeFactor.Evaluate(depth);    
        }
    }

    /// <summary>
    /// Linear in depth; with 0.1, depth 10 gives 2 and depth 0 gives 1.
    /// </summary>
    float PressureFactorAtDepth(float compressability, float depth)
    {
        return 1 + compressability * depth;
    }
    
    float CompressableVolumeAtDepth(float volumeAtSurface, float depth, float waterDensity)
    {
        float pressureFacture = PressureFactorAtDepth(0.1f ,depth);
        // Volume scaled by (water density - air density × p) / 1000, then divided by p. With
        // volume 1, water 1025 and depth 0 this is about 1.024; at depth 10 (p = 2) it is about
        // 0.511.
        return volumeAtSurface * (waterDensity - densityOfAir * pressureFacture) / 1000f / pressureFacture;
    }

    public enum LungCapacityEstimation
    {
        Explicit,
        PerMass
    }

    [SerializeField] WaterProperties waterProperties;
    [SerializeField, ReadOnly] WhalePropertyValues debugValues;
    
    [SerializeField] DensityModel densityModel = DensityModel.ComplexModel;

    [SerializeField] float densityOfAir = 1.225f;
    [SerializeField] float massAtFullScaleKG = 25e3f;
    [SerializeField] float lengthM = 14.0f;
    [SerializeField] float tissueDensityAtSurface = 1300f;
    [SerializeField] AnimationCurve tissueDensityFudgeFactor = AnimationCurve.Linear(0, -20, 200, -20);
    [SerializeField] float tissueCompressability = 0.03f;
    
    [SerializeField] float lungCapacityPerBodyMass = 30.0f;
    
    [SerializeField] float explicitLungCapacityAtSurface = 1f;
    
    [SerializeField] AnimationCurve explicitTissueDensity = AnimationCurve.Linear(0, 1023, 200, 1023);

    [SerializeField] LungCapacityEstimation lungCapacityEstimation = LungCapacityEstimation.PerMass;

    void Update()
    {
        // Depth is positive below y = 0; above it the value is negative.
        float depth = -transform.position.y;
        debugValues = GetWhaleProperties(depth);
    }
    
    public WhalePropertyValues GetWhaleProperties(float depth)
    {
        WhalePropertyValues retValue = new WhalePropertyValues();

        waterProperties.CalcWaterProperties(depth, out retValue.seaWaterTemperature, out retValue.seaWaterSalinity, out retValue.seaWaterDensity);
        
        retValue.tissueDensityAtDepth = TissueDensity(depth);

        // PerMass with defaults gives 25000 × 30 / 1e6 = 0.75.
        retValue.lungVolumeAtSurface = lungCapacityEstimation == LungCapacityEstimation.PerMass ? (massAtFullScaleKG * lungCapacityPerBodyMass) / 1e6f : explicitLungCapacityAtSurface;
        
        retValue.airCompressionFactor = CompressableVolumeAtDepth(1f, depth, retValue.seaWaterDensity);
        retValue.lungVolumeAtDepth = CompressableVolumeAtDepth(retValue.lungVolumeAtSurface, depth, retValue.seaWaterDensity);

        retValue.tissueVolumeAtDepth = massAtFullScaleKG / retValue.tissueDensityAtDepth;
        // Mass divided by tissue volume gives back tissueDensityAtDepth.
        retValue.totalDensityAtDepthWithEmptyLung = massAtFullScaleKG / retValue.tissueVolumeAtDepth;
        retValue.massOfAirInFullLungs = densityOfAir * retValue.lungVolumeAtSurface;
        // The full-lung case adds the air's mass and the lung volume at depth to the empty-lung
        // figures.
        retValue.totalDensityAtDepthWithFullLung = (massAtFullScaleKG + retValue.massOfAirInFullLungs) / (retValue.tissueVolumeAtDepth + retValue.lungVolumeAtDepth);

        // The simple model replaces both totals with the same curve value, so lung fullness then
        // has no effect.
        if (densityModel == DensityModel.SimpleModel)
        {
            retValue.totalDensityAtDepthWithEmptyLung = explicitTissueDensity.Evaluate(depth);
            retValue.totalDensityAtDepthWithFullLung = explicitTissueDensity.Evaluate(depth);
        }

        return retValue;
    }
}


[Serializable]
public class WhalePropertyValues
{
    public float seaWaterDensity;
    public float seaWaterSalinity;
    public float seaWaterTemperature;
    public float massOfAirInFullLungs; // because compressed air is denser than regular air
    public float airCompressionFactor;
    public float totalDensityAtDepthWithEmptyLung;
    public float totalDensityAtDepthWithFullLung;
    public float tissueDensityAtDepth;
    public float tissueVolumeAtDepth;
    public float lungVolumeAtSurface;
    public float lungVolumeAtDepth;
    
    /// <summary>
    /// Mathf.Lerp clamps lungFullness to 0..1, where 0 means empty lungs and 1 means full.
    /// </summary>
    public float TotalWhaleDensity(float lungFullness)
    {
        return Mathf.Lerp(this.totalDensityAtDepthWithEmptyLung, this.totalDensityAtDepthWithFullLung, lungFullness);
    }


}
