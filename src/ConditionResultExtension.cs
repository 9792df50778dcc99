/// <summary>
/// Only True maps to true, and Negate swaps True and False while leaving other results unchanged.
/// </summary>
public static class ConditionResultExtension {
	public static bool BoolValue(this ConditionResult c) {
		return c == ConditionResult.True;
	}

	public static ConditionResult Negate(this ConditionResult c) {
		if (c == ConditionResult.True) {
			return ConditionResult.False;
		}
		if (c == ConditionResult.False) {
			return ConditionResult.True;
		}
		return c;
	}
}
