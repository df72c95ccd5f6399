/*
 * Plays board levels through Program commands and checks what each action leaves behind. Each test
 * loads a level with Load, which seeds the random generator and waits a second, then sends drags,
 * taps and waits. It then checks the score, the moves left, the cell codes drawn on the screen, or
 * whether tile objects taken beforehand now compare equal to null. Tiles are captured before the
 * action so later checks follow those objects, not whatever refills their cells.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BoardTests : GameTest
{
	[Fact]
	public void SwapMakingARun_ClearsIt_Scores30_UsesAMove_Refills()
	{
		Load(2, 101);
		Tile[] run = Tiles("0 0;1 0;3 0");
		Do("drag 3 0 2 0");
		Do("wait 0.3");
		// Level 101 gives one move: the run takes numMove from 1 to 0 and scores 30, while the
		// swap that goes back in the next test keeps it at 1.
		Assert.Equal((30, 0), (Board.score.Number, Board.numMove.Number));
		Do("wait 0.2");
		Assert.All(run, t => Assert.True(Gone(t)));
		Until(() => Board.GetCoverTiles(t => t == null).Count == 0, 2);
	}

	[Fact]
	public void SwapMakingNoRun_GoesBack()
	{
		Load(2, 101);
		Tile[] pair = Tiles("0 2;1 2");
		Do("drag 0 2 1 2");
		Do("wait 1");
		Assert.Equal(pair, Tiles("0 2;1 2"));
		Assert.Equal((0, 1), (Board.score.Number, Board.numMove.Number));
	}

	[Fact]
	public void Hint_ShakesTheOnlyMoveAfterFourSeconds()
	{
		Load(2, 101);
		Do("wait 3");
		Assert.DoesNotContain("*", Screen);
		Do("wait 1");
		// Still no star after three seconds; one second later both tiles of the only swap, (2, 0)
		// and (3, 0), are drawn with it.
		Assert.Equal(("n1*", "n0*"), (Cell(2, 0), Cell(3, 0)));
	}

	[Fact]
	public void NoMove_BoardIsReshuffled()
	{
		Load(2, 102);
		Tile[] tiles = Tiles("0 0;1 0;0 1;1 1");
		Do("wait 2");
		Assert.Equal("fade_in_out", Board.noFindMatch.lastTrigger);
		Assert.Single(tiles.Select(t => t.type).Distinct());
	}

	[Theory]
	[InlineData("2 1 2 0", 2, "e")]
	[InlineData("5 1 5 0", 5, "t11")]
	[InlineData("3 0 2 0", 2, "f1")]
	public void FiveFourOrCrossingRuns_LeaveLavaThunderOrFire(string drag, int col, string code)
	{
		Load(2, 103);
		Do("drag " + drag);
		Do("wait 0.4");
		Assert.Equal(code, Cell(col, 0));
	}

	[Theory]
	[InlineData("0 2 1 2", "1 0;1 1;0 2;0 1;2 1;3 1;4 1", 350)]
	[InlineData("4 4 4 3", "2 4;3 4;4 4;2 3;3 3;4 3;2 2;3 2;4 2", 630)]
	public void MatchedThunderOrFire_ClearsItsRowOr3x3(string drag, string cells, int score)
	{
		Load(2, 104);
		Tile[] all = Board.GetAllTiles().ToArray(), hit = Tiles(cells);
		Do("drag " + drag);
		Do("wait 0.3");
		Assert.Equal(score, Board.score.Number);
		Do("wait 0.2");
		Assert.All(hit, t => Assert.True(Gone(t)));
		Assert.Equal(hit.Length, all.Count(Gone));
	}

	[Fact]
	public void LavaSwappedWithAColour_StrikesEveryTileOfIt()
	{
		Load(2, 104);
		Tile[] all = Board.GetAllTiles().ToArray(), hit = Tiles("4 0;3 0;0 4");
		Do("drag 4 0 3 0");
		Do("wait 0.9");
		Assert.All(hit, t => Assert.True(Gone(t)));
		Assert.Equal(hit.Length, all.Count(Gone));
		Assert.Equal((30, 9), (Board.score.Number, Board.numMove.Number));
	}

	[Fact]
	public void ClearedCell_BreaksStoneBoxAndIceBeside_ThenAllRefills()
	{
		Load(2, 105);
		Tile[] broken = Tiles("0 2;1 2;3 1");
		Do("drag 2 0 2 1");
		Do("wait 0.5");
		Assert.All(broken, t => Assert.True(Gone(t)));
		Assert.Equal(("n4i0", "n5"), (Cell(2, 2), Cell(3, 1)));
		Until(() => Board.GetCoverTiles(t => t == null).Count == 0, 2);
	}

	[Fact]
	public void Run_UnlocksLockedTile_ClearsBackplane_ItemFallsToBottomAndCounts()
	{
		Load(2, 106);
		Tile locked = T(0, 1);
		Assert.Equal(("n1l", "p0n1", "Mission0|Icon <mission0>|Count \"1\""), (Cell(0, 1), Cell(1, 1), Block("Mission0")));
		Do("drag 2 0 2 1");
		Do("wait 0.4");
		// Unlocking keeps the same Tile object in place; only its drawn code drops the l.
		Assert.Same(locked, T(0, 1));
		Assert.Equal("n1", Cell(0, 1));
		Do("wait 1.2");
		Assert.Equal("Mission0|Icon <mission0>|Done <check>", Block("Mission0"));
		Assert.Equal("Mission1|Icon <mission1>|Done <check>", Block("Mission1"));
	}

	[Fact]
	public void UnderFifteenSeconds_RefillBringsAClock_MissionItemStillFallsIn()
	{
		Load(2, 110);
		UnityEngine.Random.InitState(4);
		Do("drag 1 0 1 1");
		Do("wait 1.5");
		Assert.Equal((1, 1), (Board.GetCoverTiles(t => t is Star).Count, Board.GetCoverTiles(t => t != null && t.hasClock).Count));
	}

	[Theory]
	[InlineData("1.45 1.45")]
	[InlineData("0.55 0.55")]
	public void Tap_AnywhereInsideATile_SelectsIt(string point)
	{
		Load(2, 101);
		Do("tap " + point);
		Assert.Contains("selected (1, 1)", Screen);
	}

	[Fact]
	public void AroundPositions_RowByRowFromTopLeft()
	{
		Vector2[] expected = { new(0, 2), new(1, 2), new(2, 2), new(0, 1), new(1, 1), new(2, 1), new(0, 0), new(1, 0), new(2, 0) };
		Assert.Equal(expected, TileUtils.GetAroundPositions(new Vector2(1, 1), 1));
	}

	[Theory]
	[InlineData("n2i1", true)]
	[InlineData("i1", false)]
	public void IceCode_CountsOnlyAfterATileCode(string code, bool overTile)
	{
		Assert.Equal(overTile, Utils.IsIceTile(code));
	}
}
