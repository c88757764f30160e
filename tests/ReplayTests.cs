/*
 * Covers solutions replayed for hints: spending hints from the pause menu, recording a play and
 * replaying it, and winning every level with its shipped solution. setHints leaves 3 game hints,
 * no bought or gift hints, and the given levels already paid for. watchSolution opens the pause
 * menu and taps WATCH SOLUTION.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Snippets;
using TordeNo;
using TordeNo.Menu;
using Xunit;

/// <summary>
/// WATCH SOLUTION: hints, recording and replaying, and the shipped solution of every level.
/// </summary>
public class ReplayTests
{
	static void setHints(params int[] spent)
	{
		g.cfg.gameHints = 3;
		g.cfg.boughtHints = 0;
		g.cfg.giftHints = 0;
		g.cfg.purchasedLevelList = new List<int>(spent);
	}

	static void watchSolution()
	{
		GameDriver.tap(736, 66);
		GameDriver.tap(400, 421);
	}

	[Fact]
	public void watchingASolutionSpendsOneHintOnceAndPlaysTheLevelToItsEnd()
	{
		GameDriver.startLevel(1);
		setHints();
		watchSolution();
		Assert.Equal(FSMStatus.FSM_PLAYING, g.status);
		// Opening the offer spends nothing; YES at (350, 331) spends one hint.
		Assert.Equal(3, GTools.getRemainingHints());
		GameDriver.tap(350, 331);
		Assert.True(GameDriver.waitFor(() => g.status == FSMStatus.FSM_PLAYING));
		Assert.True(ReplayHelper.isReplayModeActive());
		Assert.Equal(2, GTools.getRemainingHints());
		Assert.True(GameDriver.stepUntil(() => g.endingLevel, 1500, 10));
		Assert.False(g.gameOver);

		g.mainFSM.initGame();
		GameDriver.waitFor(() => g.status == FSMStatus.FSM_PLAYING);
		Assert.False(ReplayHelper.isReplayModeActive());
		// A second watch of the same level, now in purchasedLevelList, costs no hint.
		watchSolution();
		Assert.True(GameDriver.waitFor(() => g.status == FSMStatus.FSM_PLAYING && ReplayHelper.isReplayModeActive()));
		Assert.Equal(2, GTools.getRemainingHints());

		g.cfg = new GameConfig();
		GameStorage.loadData();
		Assert.Equal(new List<int> { 1 }, g.cfg.purchasedLevelList);
		Assert.Equal(2, GTools.getRemainingHints());
	}

	[Fact]
	public void withNoHintsLeftYesOpensTheStoreAndUnlimitedHintsAskNothing()
	{
		GameDriver.startLevel(5);
		// Three levels paid with 3 game hints leaves none, so YES at (350, 340) opens the store.
		setHints(2, 3, 4);
		watchSolution();
		GameDriver.tap(350, 340);
		Assert.Equal(FSMStatus.FSM_MENU, g.status);
		Assert.IsType<MenuStore>(g.menuManager.getCurrentMenu());

		GameDriver.startLevel(5);
		// With 2000 gift hints, no question is asked and the level is not added to the paid list.
		g.cfg.giftHints = 2000;
		watchSolution();
		Assert.True(GameDriver.waitFor(() => g.status == FSMStatus.FSM_PLAYING && ReplayHelper.isReplayModeActive()));
		Assert.DoesNotContain(5, g.cfg.purchasedLevelList);
		setHints();
	}

	/// <summary>
	/// What a player did, saved with saveToFile, is replayed update for update, chance included.
	/// </summary>
	[Fact]
	public void aSavedRecordingReplaysTheSamePlay()
	{
		GameDriver.startLevel(7);
		var played = new List<(int, int, int)>();
		// Four phases of 60 updates each: right, right with jump, no keys, then left.
		Keys[][] input = { new[] { Keys.Right }, new[] { Keys.Right, Keys.Up }, new Keys[0], new[] { Keys.Left } };
		for (int i = 0; i < 240; i++)
		{
			GameDriver.keys(input[i / 60]);
			GameDriver.step();
			// After each update, records the player's position and the second duck's x, or 0 while
			// there are fewer than two ducks.
			played.Add((g.krusty.x, g.krusty.y, g.duckList.Count > 1 ? g.duckList[1].x : 0));
		}
		GameDriver.keys();
		ReplayHelper.saveToFile();
		// Loads the saved recording; the next 240 updates must match the record.
		g.mainFSM.initGameLoadingReplay();
		GameDriver.waitFor(() => g.status == FSMStatus.FSM_PLAYING);
		for (int i = 0; i < 240; i++)
		{
			GameDriver.step();
			Assert.Equal(played[i], (g.krusty.x, g.krusty.y, g.duckList.Count > 1 ? g.duckList[1].x : 0));
		}
		FileIO.eraseLocalFile("solution7.kml");
	}

	[Fact]
	public void everyLevelTheMenusOfferLoadsAndItsShippedSolutionWinsIt()
	{
		GameDriver.mainMenu();
		for (int level = 1; level <= 56; level++)
		{
			// Level 1 is world 0, sublevel 0, and level 56 is world 6, sublevel 7; getRealLevel
			// maps the pair to the level number.
			g.currentWorld = (level - 1) / 8;
			g.currentSubLevel = (level - 1) % 8;
			g.currentLevel = g.mainFSM.getRealLevel(g.currentWorld, g.currentSubLevel);
			g.mainFSM.initGameLoadingReplay();
			Assert.True(GameDriver.waitFor(() => g.status == FSMStatus.FSM_PLAYING));
			Assert.True(ReplayHelper.isReplayModeActive());
			Assert.True(GameDriver.stepUntil(() => g.endingLevel, 2000, 20), "level " + level);
			Assert.False(g.gameOver);
		}
	}
}
