/*
 * Plays board levels to their end and checks what follows: passing, running out of moves or time,
 * buying more with rubies, the end dialog's buttons and pausing. Each test seeds prefs through
 * Load and drives the level with drags, waits and clicks. It polls with Until for a dialog to
 * appear, then reads the dialog from the screen with Block and the saved results through the
 * controllers' getters.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class LevelEndTests : GameTest
{
	/// <summary>
	/// Level 101 has one move, so this drag spends it and the test waits until the buy dialog
	/// offers more; prefs pass through to Load.
	/// </summary>
	private static void FailLevel101(params (string, int)[] prefs)
	{
		Load(2, 101, prefs);
		Do("drag 3 0 2 0");
		Until(() => Find<BuyMoveDialog>() != null);
	}

	[Theory]
	[InlineData(0, 106, 107)]
	[InlineData(100000, 110, 110)]
	public void GoalsMet_LeftMovesBecomeThunders_PassSavesStarsUnlockAndBestScore(int best, int unlock, int unlocked)
	{
		Load(2, 106, ("my_score_106", best), ("unlock_level", unlock));
		Do("drag 2 0 2 1");
		Until(() => Board.numMove.Number == 0);
		int thunders = Board.GetCoverTiles(t => t is Thunder).Count;
		Do("wait 0.7");
		Assert.Equal(thunders + 2, Board.GetCoverTiles(t => t is Thunder).Count);
		Until(() => Find<EndLevelDialog>() != null);
		Do("wait 1.1");
		// One star per threshold reached: a score of 50 passes 30 and 45 but not 60, so it earns
		// two.
		int score = Board.score.Number, stars = (score >= 30 ? 1 : 0) + (score >= 45 ? 1 : 0) + (score >= 60 ? 1 : 0);
		string dialog = Block("EndLevelDialog");
		Assert.Contains("Retry|Next|Quit|", dialog);
		Assert.Contains("Status <level_passed>", dialog);
		Assert.Equal(stars, Regex.Matches(dialog, "shown").Count);
		Assert.Equal(stars, LevelController.GetNumStar(106));
		Assert.Equal(unlocked, LevelController.GetUnlockLevel());
		Assert.Equal(Math.Max(best, score), FaceController.GetMyScore(106));
	}

	[Fact]
	public void GoalsMetInTimeLevel_LeftTimeBecomesThunders_TimerStopsAtZero()
	{
		Load(2, 108);
		Do("drag 2 0 2 1");
		Until(() => Find<EndLevelDialog>() != null);
		Assert.Contains("Status <level_passed>", Block("EndLevelDialog"));
		Assert.Equal("Time \"0:00\"", Block("Time"));
	}

	[Fact]
	public void LastMoveOnLava_EndsOnlyAfterTheStrike()
	{
		Load(2, 109);
		Tile[] hit = Tiles("0 2;2 1;1 0");
		Do("drag 1 1 1 0");
		// The dialog waits for the lava strike, so the struck tiles are already gone when it
		// appears.
		Until(() => Find<BuyMoveDialog>() != null);
		Assert.All(hit, t => Assert.True(Gone(t)));
	}

	[Fact]
	public void OutOfMoves_ShowsBuyMoreDialog()
	{
		FailLevel101();
		Assert.Contains("Title \"Out of moves!\"|Message \"Buy more moves to continue\"|Icon <moves>", Block("BuyMoveDialog"));
	}

	[Fact]
	public void TimeLevel_CountsDownEachSecond_TimeUpShowsBuyMoreDialog()
	{
		Load(2, 107);
		Assert.Equal("Time \"0:02\"", Block("Time"));
		Do("wait 1");
		Assert.Equal("Time \"0:01\"", Block("Time"));
		Do("wait 1");
		Assert.Equal("Time \"0:00\"", Block("Time"));
		Do("wait 0.3");
		Assert.Contains("Title \"Time Up!\"", Block("BuyMoveDialog"));
	}

	[Theory]
	[InlineData(101, "drag 3 0 2 0", "Moves \"5\"")]
	[InlineData(107, "wait 2", "Time \"0:30\"")]
	public void PlayOn_WithFiveRubies_AsksThenTakesFiveForMore(int level, string play, string more)
	{
		Load(2, level, ("ruby_balance", 5));
		Do(play);
		Until(() => Find<BuyMoveDialog>() != null);
		Do("click PlayOn");
		Assert.NotNull(Block("YesNoDialog"));
		// Opening the question costs nothing; only Yes takes the five rubies, leaving 0.
		Assert.Equal(5, CurrencyController.GetBalance());
		Do("click Yes");
		Do("wait 0.4");
		Assert.Equal(0, CurrencyController.GetBalance());
		Assert.Equal(more, Block(more.Split(' ')[0]));
		Assert.Null(Find<Dialog>());
	}

	[Fact]
	public void PlayOn_WithFewRubies_ShopOpensOverIt_GiveUpShowsFailed()
	{
		FailLevel101(("ruby_balance", 4));
		Do("click PlayOn");
		Assert.Equal((null, true), (Find<BuyMoveDialog>(), Find<ShopDialog>() != null));
		Do("click Close");
		Do("wait 0.3");
		Assert.NotNull(Find<BuyMoveDialog>());
		Do("click GiveUp");
		string dialog = Block("EndLevelDialog");
		Assert.Contains("Status <level_failed>", dialog);
		Assert.DoesNotContain("Next", dialog);
		// Giving up keeps the four rubies, the unlock at 1 and no stars for level 101.
		Assert.Equal((4, 1, 0), (CurrencyController.GetBalance(), LevelController.GetUnlockLevel(), LevelController.GetNumStar(101)));
	}

	[Theory]
	[InlineData("Retry", "Board")]
	[InlineData("Quit", "Map")]
	public void EndDialog_RetryRestartsTheLevel_QuitGoesToMap(string button, string scene)
	{
		FailLevel101();
		Do("click GiveUp");
		Do("click " + button);
		Do("wait 0.3");
		Assert.True(Showing(scene));
		Assert.Equal(101, LevelController.GetCurrentLevel());
	}

	[Fact]
	public void Pause_ByButtonOrEscape_EscapeNotOverADialog()
	{
		Load(2, 101);
		Do("click Pause");
		Dialog pause = Find<Dialog>();
		Do("esc");
		Do("wait 0.4");
		// Escape over the pause dialog opens no second one.
		Assert.Same(pause, Find<Dialog>());
		Do("click Close");
		Do("wait 0.3");
		Assert.Null(Find<Dialog>());
		Do("esc");
		Assert.Contains("Title \"PAUSED\"", Block("PauseDialog"));
	}
}
