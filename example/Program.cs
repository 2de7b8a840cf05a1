using System;
using System.Globalization;

/// <summary>
/// dotnet run --project example -- LEVEL [SEED]
/// Builds the scene, plays the engine's part at 60 frames a second and takes commands on stdin, a
/// line each: swap C1 R1 C2 R2, tap C R, booster NAME C R, wait SECONDS, quit. After each the board
/// is run until idle and printed.
/// </summary>
static class Program
{
	static int Main(string[] args)
	{
		int level = 1;
		int seed = 0;
		if (args.Length > 0 && !int.TryParse(args[0], out level)) {
			Console.Error.WriteLine("usage: LEVEL [SEED]");
			return 2;
		}
		if (args.Length > 1 && !int.TryParse(args[1], out seed)) {
			Console.Error.WriteLine("usage: LEVEL [SEED]");
			return 2;
		}

		Scene scene = SceneBuilder.Build(level, args.Length > 1 ? seed : (int?)null);
		if (!Settle(scene)) {
			return 1;
		}

		string line;
		while ((line = Console.ReadLine()) != null) {
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) {
				continue;
			}
			if (words[0] == "quit") {
				break;
			}
			string error = Run(scene, words);
			if (error != null) {
				Console.WriteLine("error: " + error);
				continue;
			}
			Console.WriteLine("> " + string.Join(" ", words));
			Settle(scene);
		}
		return 0;
	}

	/// <summary>
	/// Runs the board until idle and prints it; false when the game built no board.
	/// </summary>
	static bool Settle(Scene scene)
	{
		if (!scene.RunUntilIdle()) {
			Console.WriteLine("(the board is still busy)");
		}
		if (scene.mapController.gridList.Count == 0) {
			return false;
		}
		Console.Write(scene.PrintBoard());
		return true;
	}

	/// <summary>
	/// Plays one command; returns what is wrong with it, or null.
	/// </summary>
	static string Run(Scene scene, string[] words)
	{
		int[] n;
		switch (words[0]) {
			case "swap":
				if (!Numbers(words, 1, 4, out n)) {
					return "swap C1 R1 C2 R2";
				}
				scene.Swap(n[0], n[1], n[2], n[3]);
				return null;
			case "tap":
				if (!Numbers(words, 1, 2, out n)) {
					return "tap C R";
				}
				scene.Tap(n[0], n[1]);
				return null;
			case "booster":
				if (words.Length != 4 || Array.IndexOf(Enum.GetNames(typeof(Booster.BoosterType)), words[1]) < 0 || !Numbers(words, 2, 2, out n)) {
					return "booster BREAKER|COLUMN_BREAKER|ROW_BREAKER C R";
				}
				scene.DragBooster((Booster.BoosterType)Enum.Parse(typeof(Booster.BoosterType), words[1]), n[0], n[1]);
				return null;
			case "wait":
				float seconds;
				if (words.Length != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0) {
					return "wait SECONDS";
				}
				scene.Step((int)Math.Ceiling(seconds / Scene.FRAME));
				return null;
			default:
				return "unknown command '" + words[0] + "' (swap, tap, booster, wait, quit)";
		}
	}

	static bool Numbers(string[] words, int start, int count, out int[] numbers)
	{
		numbers = new int[count];
		if (words.Length != start + count) {
			return false;
		}
		for (int i = 0; i < count; i++) {
			if (!int.TryParse(words[start + i], out numbers[i])) {
				return false;
			}
		}
		return true;
	}
}
