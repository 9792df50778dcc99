/// <summary>
/// Supplies an overriding whale scale value and whether to use the baby model.
/// </summary>
public interface IWhaleScaleOverride
{
	float OverrideWhaleScale { get; }

	bool UseBabyWhaleModel { get; }
}
