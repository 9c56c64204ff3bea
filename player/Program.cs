// The start of the game: parses the options, then passes each line of standard input to the GamePlayer.
using System;
using System.IO;

public static class Program
{
	public static int Main(string[] args)
	{
		// Defaults: saves go to ./save, no seed is set, and the game starts at titlescreen.
		string dataDir = Path.Combine(Directory.GetCurrentDirectory(), "save");
		int? seed = null;
		string scene = "titlescreen";
		for (int i = 0; i < args.Length; i++)
		{
			int n;
			// An option without its value, or --seed with a non-integer, falls through to the
			// usage branch and exits with 2. A bare word names the scene, and the last one wins.
			if (args[i] == "--data" && i + 1 < args.Length) dataDir = args[++i];
			else if (args[i] == "--server" && i + 1 < args.Length) UnityEngine.Application.server = args[++i];
			else if (args[i] == "--seed" && i + 1 < args.Length && int.TryParse(args[i + 1], out n)) { seed = n; i++; }
			else if (args[i].StartsWith("--"))
			{
				Console.Error.WriteLine("usage: Player [--data DIR] [--seed N] [--server URL] [scene]");
				return 2;
			}
			else scene = args[i];
		}

		GamePlayer player = new GamePlayer(dataDir, seed, scene);
		Console.Write(player.Opening);
		string line;
		while (!player.Finished && (line = Console.ReadLine()) != null)
			Console.Write(player.Execute(line));
		// When input ends without a quit, one is run anyway, so the game's quit handling still
		// happens.
		if (!player.Finished) Console.Write(player.Execute("quit"));
		return 0;
	}
}
