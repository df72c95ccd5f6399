using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Rules of the board: what level codes mean and what each tile may do. Every tile test is false
/// for null.
/// </summary>
public static class Utils
{
	public static void LoadLevelJson (int level)
	{
		TextAsset text = Resources.Load<TextAsset>("Levels/" + level);
		GameState.LoadedLevelNode = JSON.Parse(text.text);
	}

	/// <summary>
	/// A "p" and a digit d in a code put a backplane of layers 0 to d under the cell's tile, as in
	/// "rp1".
	/// </summary>
	public static int? GetBackplane (string code)
	{
		int index = code.IndexOf('p');
		return index == -1 ? null : (int)char.GetNumericValue(code[index + 1]);
	}

	public static bool IsNormalTile (string code)
	{
		return code.Contains("r") || code.Contains("n");
	}

	public static bool IsStoneTile (string code)
	{
		return code.Contains("s");
	}

	public static bool IsStarTile (string code)
	{
		return code.Contains("$");
	}

	/// <summary>
	/// Ice added after a tile's code, as in "ri1"; a bare "i1" is spawned by SpawnItem itself.
	/// </summary>
	public static bool IsIceTile (string code)
	{
		return code.IndexOf('i') > 0;
	}

	/// <summary>
	/// A colour: plain tiles, thunders and fires carry one.
	/// </summary>
	public static bool IsNormalTile (Tile tile)
	{
		return tile != null && tile.type < Tile.TileType.Hole;
	}

	public static bool IsSpecialTile (Tile tile)
	{
		return tile is Thunder || tile is Lava || IsFireTile(tile);
	}

	public static bool IsHoleTile (Tile tile)
	{
		return tile != null && tile.type == Tile.TileType.Hole;
	}

	public static bool IsStoneTile (Tile tile)
	{
		return tile is Stone;
	}

	public static bool IsIceTile (Tile tile)
	{
		return tile is Ice;
	}

	public static bool IsBoxTile (Tile tile)
	{
		return tile is Box;
	}

	public static bool IsBackplaneTile (Tile tile)
	{
		return tile is Backplane;
	}

	public static bool IsLavaTile (Tile tile)
	{
		return tile is Lava;
	}

	public static bool IsThunderTile (Tile tile)
	{
		return tile is Thunder && tile.hasThunder;
	}

	public static bool IsFireTile (Tile tile)
	{
		return tile != null && tile.hasFire;
	}

	public static bool IsClockTile (Tile tile)
	{
		return tile != null && tile.hasClock;
	}

	public static bool IsAlive (Tile tile)
	{
		return tile != null && tile.status != Tile.Status.WillBeDestroyed && tile.status != Tile.Status.Destroyed;
	}

	public static bool MustBeUnlock (Tile tile)
	{
		return tile != null && tile.hasLock;
	}

	/// <summary>
	/// Colours, specials, lava and items fall and can be swapped unless locked.
	/// </summary>
	public static bool CanTileMove (Tile tile)
	{
		return (IsNormalTile(tile) || tile is Lava || tile is Star) && !tile.hasLock;
	}

	/// <summary>
	/// Lava only swaps with a colour, which it then strikes.
	/// </summary>
	public static bool CanBeSwapped (Tile a, Tile b)
	{
		return CanTileMove(a) && CanTileMove(b) && (!(a is Lava || b is Lava) || IsNormalTile(a) || IsNormalTile(b));
	}

	public static bool CanTileBeMatched (Tile tile)
	{
		return IsNormalTile(tile);
	}

	/// <summary>
	/// Thunder and fire remove colours only; obstacles break beside a cleared cell instead, and
	/// items and lava stay.
	/// </summary>
	public static bool CanBeExploded (Tile tile)
	{
		return IsNormalTile(tile);
	}

	/// <summary>
	/// A tile may come to rest in a board cell that is empty or holds only backplanes.
	/// </summary>
	public static bool CanBeFilled (Vector2 pos)
	{
		return TileUtils.IsInBoard(pos) && IsEmpty(pos);
	}

	/// <summary>
	/// A falling tile goes through empty cells, holes, and the empty cells above the board where
	/// new tiles spawn.
	/// </summary>
	public static bool CanBePassed (Vector2 pos)
	{
		return IsEmpty(pos) || IsHoleTile(TileRegion.instance.GetTile(pos));
	}

	private static bool IsEmpty (Vector2 pos)
	{
		List<Tile> tiles = TileRegion.instance.GetTiles(pos);
		return tiles == null || tiles.TrueForAll(x => IsBackplaneTile(x));
	}

	/// <summary>
	/// The top tile of each cell in the column that has one, bottom first, so lower tiles fall
	/// first; a tile under ice is not listed and never moves.
	/// </summary>
	public static List<Tile> GetAllTilesInCol (int col)
	{
		return TileUtils.GetTilesInCol(col).FindAll(x => x != null);
	}

	/// <summary>
	/// The clock sits on the bottom edge of the tile's image (100 size units to a world unit, as
	/// for the board in TileRegion.Load); clocks ride plain colour tiles only.
	/// </summary>
	public static float GetDeltaY (Tile tile)
	{
		return -((NormalTile)tile).imageTransform.sizeDelta.y / 200;
	}
}
