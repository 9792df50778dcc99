using UnityEngine;

/// <summary>Plays the host's scene as the host does: frames of 1/60 s, lines typed one frame apart.</summary>
static class Play
{
	public static void Run(float seconds)
	{
		for (float t = 0; t < seconds; t += 1 / 60f) PlayerLoop.RunFrame(1 / 60f);
	}

	/// <summary>Each line typed (or keys pressed) as the host does, one frame apart.</summary>
	public static void Type(params string[] lines)
	{
		foreach (string line in lines) {
			Keyboard.Type(line);
			PlayerLoop.RunFrame(1 / 60f);
		}
	}

	/// <summary>What the game wrote to standard error (its errors and exceptions) while the action ran.</summary>
	public static string Errors(System.Action action)
	{
		System.IO.TextWriter was = System.Console.Error;
		var errors = new System.IO.StringWriter();
		System.Console.SetError(errors);
		try { action(); } finally { System.Console.SetError(was); }
		return errors.ToString();
	}

	/// <summary>A fresh scene, run for 0.2 s.</summary>
	public static void Start()
	{
		Scene.Build();
		Run(0.2f);
	}
}
