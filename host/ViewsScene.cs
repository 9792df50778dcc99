using UnityEngine;

public static class ViewsScene
{
	public static void Build()
	{
	}
}
