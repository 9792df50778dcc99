// The scene that the Unity editor held, built in code: each part with the game's own components
// and their inspector values in plainest working form.
using UnityEngine;

public static class Scene
{
	public static void Build()
	{
		PlayerLoop.Reset();
		StartScene.Build();
		ViewsScene.Build();
		WorldScene.Build();
	}
}
