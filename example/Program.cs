// The start: the host's part. Engine scenes are not written, so Scenes.cs builds each one in code; this file runs
// frames on virtual time and takes typed commands on standard input (see the README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
	private const float FRAME = 0.02f;

	public static void Main(string[] args)
	{
		Console.OutputEncoding = Encoding.UTF8;
		Scenes.Register();
		if (args.Length > 1)
			UnityEngine.Random.InitState(int.Parse(args[1]));
		Engine.LoadScene(args.Length > 0 ? int.Parse(args[0]) : 0);
		Engine.Frame(FRAME);
		Engine.Frame(FRAME);
		Console.Write(Screen());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			try
			{
				if (!Run(words))
					return;
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
			{
				Console.WriteLine("? " + line);
			}
		}
	}

	/// <summary>
	/// Runs one typed command; false to quit.
	/// </summary>
	public static bool Run(string[] words)
	{
		float[] n = words[0] == "click" ? null : words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
		if ((words[0] == "tap" || words[0] == "drag") && TileRegion.instance == null)
		{
			Console.WriteLine("no board");
			return true;
		}
		switch (words[0])
		{
			case "click":
				Button button = Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Button>()).LastOrDefault(b => b.gameObject.activeInHierarchy && b.name == string.Join(" ", words.Skip(1)));
				if (button == null)
					Console.WriteLine("no button " + string.Join(" ", words.Skip(1)));
				else
					button.onClick.Invoke();
				break;
			case "tap":
				Point(n[0], n[1]);
				TileRegion.instance.OnPointerDown(new PointerEventData());
				break;
			case "drag":
				Point(n[0], n[1]);
				TileRegion.instance.OnPointerDown(new PointerEventData());
				Engine.Frame(FRAME);
				Point(n[2], n[3]);
				TileRegion.instance.OnDrag(new PointerEventData());
				break;
			case "esc":
				Input.Press(KeyCode.Escape);
				break;
			case "wait":
				for (int i = 1; i < n[0] / FRAME; i++)
					Engine.Frame(FRAME);
				break;
			case "show":
				Console.Write(Screen());
				return true;
			case "quit":
				return false;
			default:
				Console.WriteLine("? " + string.Join(" ", words));
				return true;
		}
		// A second frame lets a scene that the first one loaded start.
		Engine.Frame(FRAME);
		Engine.Frame(FRAME);
		return true;
	}

	/// <summary>
	/// Puts the pointer on a board cell: whole numbers are the cell's centre, and +-0.5 reach its edges.
	/// </summary>
	private static void Point(float col, float row)
	{
		Vector3 origin = TileRegion.instance.transform.position;
		Input.mousePosition = origin + new Vector3((col + 0.5f) * 0.69f + 0.065f, (row + 0.5f) * 0.69f + 0.065f);
	}

	/// <summary>
	/// The active objects as an indented tree, with their text or sprite; the board as a grid of cell codes.
	/// </summary>
	public static string Screen()
	{
		StringBuilder s = new StringBuilder();
		foreach (GameObject root in Engine.Roots.Where(r => r.activeSelf))
			Print(root.transform, 0, s);
		return s.ToString();
	}

	private static void Print(Transform t, int depth, StringBuilder s)
	{
		if (!t.gameObject.activeSelf)
			return;
		string indent = new string(' ', depth * 2);
		s.Append(indent).Append(t.name);
		string text = t.GetComponent<Text>()?.text ?? t.GetComponent<TextMesh>()?.text;
		if (text != null)
			s.Append(" \"").Append(text).Append('"');
		Sprite sprite = t.GetComponent<Image>()?.sprite;
		if (sprite != null)
			s.Append(" <").Append(sprite.name).Append('>');
		if (t.GetComponent<SnapScrollRect>() != null)
			s.Append(" page ").Append(t.GetComponent<SnapScrollRect>().currentPage + 1);
		if (t.GetComponent<Animator>()?.GetBool("show") == true)
			s.Append(" [shown]");
		AudioSource audio = t.GetComponent<AudioSource>();
		if (audio?.lastPlayed != null)
			s.Append(audio.isPlaying ? " playing " : " last played ").Append(audio.lastPlayed.name);
		s.AppendLine();
		if (t.GetComponent<TileRegion>() != null)
		{
			Board(TileRegion.instance, indent + "  ", s);
			return;
		}
		foreach (Transform child in t)
			Print(child, depth + 1, s);
	}

	private static void Board(TileRegion region, string indent, StringBuilder s)
	{
		for (int r = region.numRow - 1; r >= 0; r--)
		{
			s.Append(indent).Append(r).Append(' ');
			for (int c = 0; c < region.numCol; c++)
			{
				List<Tile> stack = region.GetTiles(new Vector2(c, r)) ?? new List<Tile>();
				// A backplane of layers 0..d shows as its top layer, as in the level code.
				s.Append(string.Concat(stack.Where((tile, i) => !(tile is Backplane && i + 1 < stack.Count && stack[i + 1] is Backplane)).Select(Code)).PadRight(8));
			}
			s.AppendLine();
		}
		s.Append(indent).Append("  ").AppendLine(string.Concat(Enumerable.Range(0, region.numCol).Select(c => c.ToString().PadRight(8))));
		if (region.selectedImage.activeSelf)
			s.Append(indent).AppendLine("selected " + region.GetTilePosition(region.selectedImage.transform.position));
	}

	/// <summary>
	/// A tile's part of its cell code, as in the level files; l locked, c clock, * shaking as a hint.
	/// </summary>
	private static string Code(Tile tile)
	{
		string code = tile switch
		{
			Thunder t => "t" + (int)t.type + (t.isHorizontal ? 0 : 1),
			Backplane b => "p" + b.backplaneType,
			Stone st => "s" + st.stoneType,
			Ice ice => "i" + ice.iceType,
			Star star => "$" + star.starType,
			Box => "b",
			Lava => "e",
			NormalTile nt => "n" + (int)nt.type,
			_ when tile.hasFire => "f" + (int)tile.type,
			_ => "-",
		};
		return code + (tile.hasLock ? "l" : "") + (tile.hasClock ? "c" : "") + (tile.GetComponent<Animator>()?.GetBool("shake") == true ? "*" : "");
	}
}
