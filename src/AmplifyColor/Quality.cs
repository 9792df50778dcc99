/*
 * Two quality levels for AmplifyColor; Mobile is zero, so it is the default.
 */
namespace AmplifyColor
{
	public enum Quality
	{
		Mobile,
		Standard
	}
}
