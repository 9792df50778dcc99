// The start: plays the Unity player's part. Builds the scene, feeds the typed lines and pressed keys
// from standard input to the game, runs the player loop in real time and prints the screen's texts.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
	public const float FrameTime = 1f / 60f;

	public static void Main()
	{
		Scene.Build();
		var lines = new BlockingCollection<string>();
		new Thread(() => {
			string line;
			while ((line = System.Console.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		var screen = new ScreenPrinter();
		var clock = Stopwatch.StartNew();
		double nextFrame = 0, nextPrint = 1, endAt = double.MaxValue;
		while (clock.Elapsed.TotalSeconds < endAt) {
			string line;
			if (lines.TryTake(out line)) Keyboard.Type(line);
			else if (lines.IsCompleted && endAt == double.MaxValue) endAt = clock.Elapsed.TotalSeconds + 1;
			PlayerLoop.RunFrame(FrameTime);
			if (clock.Elapsed.TotalSeconds >= nextPrint) {
				screen.PrintChanges(System.Console.Out);
				nextPrint = clock.Elapsed.TotalSeconds + 1;
			}
			nextFrame += FrameTime;
			double wait = nextFrame - clock.Elapsed.TotalSeconds;
			if (wait > 0) Thread.Sleep(System.TimeSpan.FromSeconds(wait));
		}
		PlayerLoop.Quit();
		screen.PrintChanges(System.Console.Out);
	}
}
