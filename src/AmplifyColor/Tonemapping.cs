/*
 * Tonemapping choices for AmplifyColor; Disabled is zero, so unset fields mean no tonemapping.
 */
namespace AmplifyColor
{
	public enum Tonemapping
	{
		Disabled,
		Photographic,
		FilmicHable,
		FilmicACES
	}
}
