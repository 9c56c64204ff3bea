using System;
using System.IO;
using Xunit;

// The engine stand-in is one global state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the player does, in a fresh save folder, and drives it with the player's commands.
public static class Play
{
	public static GamePlayer Start(string scene, int seed = 1, string dataDir = null)
	{
		if (dataDir == null)
		{
			dataDir = Path.Combine(Path.GetTempPath(), "sp-test-" + Guid.NewGuid().ToString("N"));
		}
		return new GamePlayer(dataDir, seed, scene);
	}
}
