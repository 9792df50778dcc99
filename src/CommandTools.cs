using System;
using UnityEngine;

public static class CommandTools {
	/// <summary>
	/// Determines whether the the user input is close to the command.
	/// </summary>
	/// <returns><c>true</c> if toInput command is equal to the target, excluding whitespace and case-sensitivity</returns>
	/// <param name="typed">Text user typed.</param>
	/// <param name="target">Target command.</param>
	public static bool IsCloseToCommand(string typed, string target) {
		// Strips every space and ignores case, so "go  Home" matches "GoHome"; ToLower follows the
		// current culture.
		if (typed.Trim().Replace(" ", String.Empty).ToLower() == target.Trim().Replace(" ", String.Empty).ToLower()) {
			return true;
		}
		return false;
	}
}
