// Test helper: the host's scene and frame loop, with time stepped frame by frame, in a folder of
// its own for the stand-ins' data.
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
	public static string Dir;

	public static void Start()
	{
		Engine.Reset();
		Dir = Path.Combine(Path.GetTempPath(), "poker-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Dir);
		Environment.SetEnvironmentVariable("APP42_DATA", Path.Combine(Dir, "App42"));
		Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Dir, "prefs.json"));
		PlayerPrefs.Reload();
		// The table's state that an earlier test left behind.
		GameData.admin_id = string.Empty;
		GameData.roomPlayers.Clear();
		GameData.hasGameStarted = GameData.isReady = GameData.isSitting = GameData.isPlaying = false;
		GameData.user_inGameBalance = GameData.user_inGameBaseBalance = 0;
		Scene.BuildGame();
	}

	// Runs the frame loop for that much game time, giving the servers a moment each frame.
	public static void Run(float seconds)
	{
		for (float t = 0; t < seconds; t += 1f / 30f)
		{
			Engine.Step(1f / 30f);
			Thread.Sleep(1);
		}
	}

	public static string Show() { return Program.Show(); }
}
