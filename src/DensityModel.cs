/// <summary>
/// Ways of choosing a density model; Explicit is zero, so it is the default.
/// </summary>
public enum DensityModel
{
	Explicit,
	ComplexModel,
	SimpleModel,
	CurveByDepthValue
}
