/// <summary>
/// Callback invoked when an object is placed, passing an int seed.
/// </summary>
public interface IPlacable
{
	void OnPlaced(int seed);
}
