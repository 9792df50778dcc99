using UnityEngine;

public static class WorldScene
{
	public static void Build()
	{
	}
}
