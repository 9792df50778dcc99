public static class KeywordExtensions {

	/// <summary>
	/// VeryUp, VeryDown, VeryLeft and VeryRight give their base direction and true; any other
	/// position comes back unchanged with false.
	/// </summary>
	public static bool IsExtremePosition(this Position position, out Position basePosition) {
		switch (position) {
			case Position.VeryUp: basePosition = Position.Up; return true;
			case Position.VeryDown: basePosition = Position.Down; return true;
			case Position.VeryLeft: basePosition = Position.Left; return true;
			case Position.VeryRight: basePosition = Position.Right; return true;
			default: basePosition = position; return false;
		}
	}
}
