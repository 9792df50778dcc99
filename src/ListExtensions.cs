using System;
using System.Collections.Generic;

public static class ListExtensions
{
	/// <summary>
	/// True when at least one element matches, the counterpart of List.TrueForAll.
	/// </summary>
	public static bool TrueForOne<T>(this List<T> list, Predicate<T> match)
	{
		foreach (T item in list)
		{
			if (match(item))
			{
				return true;
			}
		}
		return false;
	}
}
