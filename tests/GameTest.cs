using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the program as Program.Main does, on fresh PlayerPrefs; fails a test whose run logged an engine error or
/// clicked a missing button.
/// </summary>
public abstract class GameTest : IDisposable
{
	private readonly string prefs = Path.GetTempFileName();
	private readonly TextWriter stdout = Console.Out, stderr = Console.Error;
	protected readonly StringWriter output = new StringWriter(), log = new StringWriter();

	protected GameTest()
	{
		PlayerPrefs.path = prefs;
		Console.SetOut(output);
		Console.SetError(log);
	}

	public void Dispose()
	{
		Console.SetOut(stdout);
		Console.SetError(stderr);
		File.Delete(prefs);
		Assert.DoesNotContain("ERROR", log.ToString());
		Assert.DoesNotContain("no button", output.ToString());
	}

	/// <summary>
	/// Loads a scene (a board scene on the given level, slid in and ready) after saving the given prefs.
	/// </summary>
	protected static void Load(int scene, int level = 0, params (string key, int value)[] prefs)
	{
		foreach (var (key, value) in prefs)
			PlayerPrefs.SetInt(key, value);
		if (level > 0)
			PlayerPrefs.SetInt("current_level", level);
		GameState.LoadedLevelNode = null;
		UnityEngine.Random.InitState(1);
		Scenes.Register();
		Engine.LoadScene(scene);
		Do(scene == 2 ? "wait 1" : "wait 0.1");
	}

	protected static void Do(string command) => Program.Run(command.Split(' '));

	protected static void Until(Func<bool> done, float seconds = 15)
	{
		for (float t = 0; !done(); t += 0.1f)
		{
			Assert.True(t < seconds, "timed out");
			Do("wait 0.1");
		}
	}

	protected static string Screen => Program.Screen();

	/// <summary>
	/// The screen's line for the named object and the lines under it, trimmed and joined by '|'.
	/// </summary>
	protected static string Block(string name)
	{
		string[] lines = Screen.Split(Environment.NewLine);
		int i = Array.FindLastIndex(lines, l => l.Trim() == name || l.TrimStart().StartsWith(name + " "));
		if (i < 0)
			return null;
		int depth = lines[i].Length - lines[i].TrimStart().Length;
		return string.Join("|", lines.Skip(i).TakeWhile((l, k) => k == 0 || l.Length - l.TrimStart().Length > depth).Select(l => l.Trim()));
	}

	/// <summary>
	/// A board cell's code as the screen draws it.
	/// </summary>
	protected static string Cell(int col, int row)
	{
		string[] lines = Screen.Split(Environment.NewLine);
		int board = Array.IndexOf(lines, "Board");
		string line = lines[board + Board.numRow - row];
		int[] starts = Regex.Matches(lines[board + Board.numRow + 1], @"\d+").Select(m => m.Index).Append(line.Length).ToArray();
		return line.Substring(starts[col], starts[col + 1] - starts[col]).Trim();
	}

	protected static TileRegion Board => TileRegion.instance;

	protected static Tile T(int col, int row) => Board.GetTile(new Vector2(col, row));

	/// <summary>
	/// The tiles now in cells given as "c r;c r...".
	/// </summary>
	protected static Tile[] Tiles(string cells) => cells.Split(';').Select(p => p.Split(' ').Select(int.Parse).ToArray()).Select(p => T(p[0], p[1])).ToArray();

	protected static bool Gone(Tile tile) => tile == null;

	protected static T Find<T>() where T : Component => Engine.Roots.SelectMany(r => r.GetComponentsInChildren<T>()).LastOrDefault(x => x.gameObject.activeInHierarchy);

	protected static bool Showing(string root) => Engine.Roots.Any(r => r.name == root);
}
