using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Cell geometry of the board. Positions are (col, row) with row 0 at the bottom; lists of tiles
/// hold the top tile of each cell, or null where the cell is empty or off the board.
/// </summary>
public static class TileUtils
{
	public static int numRow;
	public static int numCol;

	/// <summary>
	/// Left to right.
	/// </summary>
	public static List<Vector2> GetPositionsInRow (int row)
	{
		return GetPositions(new Vector2(0, row), new Vector2(numCol - 1, row));
	}

	/// <summary>
	/// Bottom to top.
	/// </summary>
	public static List<Vector2> GetPositionsInCol (int col)
	{
		return GetPositions(new Vector2(col, 0), new Vector2(col, numRow - 1));
	}

	public static List<Tile> GetTilesInRow (int row)
	{
		return GetTiles(GetPositionsInRow(row));
	}

	public static List<Tile> GetTilesInCol (int col)
	{
		return GetTiles(GetPositionsInCol(col));
	}

	public static List<Tile> GetTiles (List<Vector2> positions)
	{
		return positions.Select(x => TileRegion.instance.GetTile(x)).ToList();
	}

	/// <summary>
	/// The cells on the straight or diagonal line from one cell to the other, both included, in
	/// that order.
	/// </summary>
	public static List<Vector2> GetPositions (Vector2 from, Vector2 to)
	{
		Vector2 step = new Vector2(Math.Sign(to.x - from.x), Math.Sign(to.y - from.y));
		int count = (int)Mathf.Max(Mathf.Abs(to.x - from.x), Mathf.Abs(to.y - from.y));
		List<Vector2> positions = new List<Vector2>();

		for (int i = 0; i <= count; i++)
		{
			positions.Add(from + step * i);
		}

		return positions;
	}

	public static List<Vector2> GetPositions (List<Tile> tiles)
	{
		return tiles.Select(x => x.position).ToList();
	}

	/// <summary>
	/// Up, down, left, right; cells off the board are included.
	/// </summary>
	public static List<Vector2> GetAround4Positions (Vector2 pos)
	{
		return new List<Vector2>{ pos + Vector2.up, pos + Vector2.down, pos + Vector2.left, pos + Vector2.right };
	}

	public static List<Vector2> GetAround4Positions (List<Vector2> positions)
	{
		return positions.SelectMany(x => GetAround4Positions(x)).ToList();
	}

	public static List<Tile> GetAround4Tiles (Vector2 pos)
	{
		return GetTiles(GetAround4Positions(pos));
	}

	/// <summary>
	/// The square of cells within distance of pos, pos included, row by row from the top left.
	/// For distance 1: 0 top-left, 1 up, 2 top-right, 3 left, 4 pos, 5 right, 6 lower-left, 7 down,
	/// 8 lower-right.
	/// </summary>
	public static List<Vector2> GetAroundPositions (Vector2 pos, int distance)
	{
		List<Vector2> positions = new List<Vector2>();

		for (int r = distance; r >= -distance; r--)
		{
			positions.AddRange(GetPositions(pos + new Vector2(-distance, r), pos + new Vector2(distance, r)));
		}

		return positions;
	}

	public static List<Tile> GetAroundTiles (Vector2 pos, int distance)
	{
		return GetTiles(GetAroundPositions(pos, distance));
	}

	/// <summary>
	/// True for side neighbours only.
	/// </summary>
	public static bool NearBy (Vector2 a, Vector2 b)
	{
		return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y) == 1;
	}

	public static bool IsInBoard (Vector2 pos)
	{
		return pos.x >= 0 && pos.x < numCol && pos.y >= 0 && pos.y < numRow;
	}

	/// <summary>
	/// Destroyed tiles compare equal to null and count as still.
	/// </summary>
	public static bool AreTilesMoving (List<Tile> tiles)
	{
		return tiles.Exists(x => x != null && x.IsMoving());
	}
}
