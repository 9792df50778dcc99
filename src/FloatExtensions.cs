namespace ExtraMath
{
	public static class FloatExtensions
	{
		/// <summary>
		/// The nearest multiple of step, as MathTools.RoundTo.
		/// </summary>
		public static float RoundTo(this float value, float step)
		{
			return MathTools.RoundTo(value, step);
		}
	}
}
