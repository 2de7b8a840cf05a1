using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
	const TileData.TileColor BLUE = TileData.TileColor.blue;
	const TileData.TileColor RED = TileData.TileColor.red;

	// Level 1 with no match and one move kept in the bottom right (orange never spawns on level 1),
	// so the turn end finds a move and does not reshuffle.
	static Scene Level1()
	{
		Scene scene = Board.Level1();
		Board.Paint(scene, 1, ".......o", ".....oo");
		return scene;
	}

	static bool Full(Scene scene)
	{
		return scene.mapController.gridList.All(grid => grid.gridData.gridType == GridData.GridType.NULL_GRID || grid.GetTile() != null);
	}

	static List<Tile> Clearing(Scene scene)
	{
		return scene.mapController.gridList.Select(grid => grid.GetTile()).Where(tile => tile != null && tile.isOnClearingProcess).ToList();
	}

	// The clearing cells are exactly those of the pattern (column, row).
	static bool Is(Scene scene, System.Func<int, int, bool> pattern)
	{
		HashSet<Grid> cleared = new HashSet<Grid>(Clearing(scene).Select(tile => tile.grid));
		return cleared.SetEquals(scene.mapController.gridList.Where(grid => pattern(grid.gridPosition.Column, grid.gridPosition.Row)));
	}

	// The swap's tiles have landed and its match is processed, the clears not yet finished.
	static void SwapAndProcess(Scene scene, int column1, int row1, int column2, int row2)
	{
		scene.Swap(column1, row1, column2, row2);
		scene.Step(12);
	}

	[Fact]
	public void MatchingSwapClearsRefillsAndSpendsAMove()
	{
		Scene scene = Level1();
		Board.Paint(scene, 1, "..b", "bbr");
		Tile above = scene.TileAt(0, 1);

		scene.Swap(2, 1, 2, 0);
		Assert.True(scene.RunUntilIdle());

		Assert.Same(above, scene.TileAt(0, 0));
		Assert.True(Full(scene));
		Assert.Equal(19, GameManager.MOVE);
		Assert.Equal("19", scene.moveText.text);
		Assert.Equal(65, scene.starCounter.score);
		Assert.Equal("swap", scene.audioSource.played[0].name);
	}

	[Fact]
	public void TapTapWithoutMatchBouncesBack()
	{
		Scene scene = Level1();
		Tile t1 = scene.TileAt(0, 0);
		Tile t2 = scene.TileAt(1, 0);

		scene.Tap(0, 0);
		scene.Tap(1, 0);
		scene.Step(5);
		Assert.Same(t1, scene.TileAt(1, 0));
		Assert.True(scene.RunUntilIdle());

		Assert.Same(t1, scene.TileAt(0, 0));
		Assert.Same(t2, scene.TileAt(1, 0));
		Assert.Equal(Vector3.zero, t1.transform.localPosition);
		Assert.Equal(20, GameManager.MOVE);
		Assert.Equal("wrong_swap", scene.audioSource.played.Single().name);
	}

	static TileData.TileType Made(int column, int row, int[] swap, int topRow, params string[] rows)
	{
		Scene scene = Level1();
		Board.Paint(scene, topRow, rows);
		scene.Swap(swap[0], swap[1], swap[2], swap[3]);
		Assert.True(scene.RunUntilIdle());
		return scene.TileAt(column, row).tileData.tileType;
	}

	[Fact]
	public void ShapesMakeTheirSpecials()
	{
		// A line of four across made by an up-down swap, and one up-down made by a sideways swap.
		Assert.Equal(TileData.TileType.column_breaker, Made(2, 0, new[] { 2, 1, 2, 0 }, 1, "..b", "bbrb"));
		Assert.Equal(TileData.TileType.row_breaker, Made(0, 0, new[] { 1, 1, 0, 1 }, 3, "b", "b", "rb", "b"));
		Assert.Equal(TileData.TileType.bomb_breaker, Made(2, 0, new[] { 3, 0, 2, 0 }, 2, "..b", "..b", "bbrb"));
		Assert.Equal(TileData.TileType.rainbow, Made(2, 0, new[] { 2, 1, 2, 0 }, 1, "..b", "bbrbb"));
		Assert.Equal(TileData.TileType.x_breaker, Made(1, 0, new[] { 2, 1, 1, 1 }, 1, "r.r", "rr"));
	}

	[Fact]
	public void ColumnBreakerInAMatchClearsItsColumn()
	{
		Scene scene = Level1();
		Board.Paint(scene, 1, "..b", ".br");
		Board.Set(scene.TileAt(0, 0), BLUE, TileData.TileType.column_breaker);

		SwapAndProcess(scene, 2, 1, 2, 0);

		Assert.True(Is(scene, (c, r) => c == 0 || r == 0 && c <= 2));
		Assert.True(scene.RunUntilIdle());
		Assert.True(Full(scene));
	}

	[Fact]
	public void RainbowSwappedWithAGemClearsThatColour()
	{
		Scene scene = Level1();
		Tile rainbow = scene.TileAt(0, 0);
		Board.Set(rainbow, BLUE, TileData.TileType.rainbow);
		Assert.Equal(RED, scene.TileAt(1, 0).tileData.tileColor);

		SwapAndProcess(scene, 0, 0, 1, 0);

		List<Tile> reds = scene.mapController.gridList.Select(grid => grid.GetTile()).Where(tile => tile.isColored && tile.tileData.tileColor == RED).ToList();
		Assert.Equal(reds.Count + 1, Clearing(scene).Count);
		Assert.All(reds, tile => Assert.True(tile.isOnClearingProcess));
		Assert.True(rainbow.isOnClearingProcess);
		Assert.True(scene.RunUntilIdle());
		Assert.True(Full(scene));
		Assert.Equal(19, GameManager.MOVE);
	}

	[Fact]
	public void TwoSpecialsSwappedBothFire()
	{
		Scene scene = Level1();
		Board.Set(scene.TileAt(0, 1), BLUE, TileData.TileType.row_breaker);
		Board.Set(scene.TileAt(1, 1), RED, TileData.TileType.column_breaker);

		SwapAndProcess(scene, 0, 1, 1, 1);

		// The column breaker now stands in column 0 and the row breaker in row 1.
		Assert.True(Is(scene, (c, r) => c == 0 || r == 1));
	}

	[Fact]
	public void Level2RefillsThroughThePortal()
	{
		Scene scene = Board.Level2();
		// A match in column 3 fires a row breaker along row 3, which holds the portal's outlet.
		Board.Set(scene.TileAt(3, 3), BLUE, TileData.TileType.row_breaker);
		Board.Paint(scene, 2, "...b", "..br");
		Tile atInlet = scene.TileAt(4, 5);

		scene.Swap(2, 1, 3, 1);
		Assert.True(scene.RunUntilIdle());

		Assert.Equal(4, atInlet.grid.gridPosition.Column);
		Assert.True(atInlet.grid.gridPosition.Row < 4);
		Assert.True(Full(scene));

		// On a fresh board a column breaker empties column 4 up to its spawner, so new tiles come
		// in through the portal; the first of them plays the drop sound.
		scene = Board.Level2();
		Board.Set(scene.TileAt(4, 6), BLUE, TileData.TileType.column_breaker);
		int played = scene.audioSource.played.Count;
		scene.mapController.ExecuteTile(scene.TileAt(4, 6), scene.GridAt(4, 6), true);
		scene.mapController.StartProcessingPhase(false);
		Assert.True(scene.RunUntilIdle());
		Assert.Equal(1, scene.audioSource.played.Skip(played).Count(clip => clip == scene.soundController.dropClip));
		Assert.True(Full(scene));
		// With no start cells the fill order falls back to every cell of the 9-by-9 board.
		Assert.Equal(Enumerable.Range(0, 81), MapUtilities.GetIndexListFromStartedIndex(scene.mapController.gridList, null, Grid.Direction.BOTTOM));
	}

	[Fact]
	public void SquareMoveIsFoundWithTheOddGemAtItsCorner()
	{
		Scene scene = Board.Level1();
		MapController map = scene.mapController;
		// Oranges on three cells of the square at (1, 3), the odd gem at its anchor, and one beside it.
		Board.Paint(scene, 4, ".oo", "o.o");

		Assert.True(map.mapConditionCheckerMatch2x2.CheckAvailableMove());
		Assert.Same(scene.GridAt(1, 3), map.helpGrid1);
		Assert.Same(scene.GridAt(0, 3), map.helpGrid2);
	}

	[Fact]
	public void Level2SlidesDiagonallyPastTheWatermelon()
	{
		Scene scene = Board.Level2();
		Board.Paint(scene, 2, "...b", ".bbr");
		Tile melon = scene.TileAt(1, 2);
		Tile cage = scene.TileAt(2, 4);
		Tile fountain = scene.TileAt(4, 2);

		scene.Swap(3, 2, 3, 1);
		Assert.True(scene.RunUntilIdle());

		// Nothing falls through the watermelon, so the cells under it were filled from the side.
		Assert.Same(melon, scene.TileAt(1, 2));
		Assert.Same(cage, scene.TileAt(2, 4));
		Assert.True(Full(scene));
		Assert.Equal(TileData.TileType.match_object, scene.TileAt(1, 1).tileData.tileType);
		// The turn ended once: the fountain rose one level.
		Assert.Equal(2, fountain.tileData.data);
	}

	[Fact]
	public void MatchAfterTheDropIsClearedToo()
	{
		Scene scene = Level1();
		// After row 0 clears, the oranges in row 2 drop beside the one at (3, 1).
		Board.Paint(scene, 2, ".oo", "...o", "bbr");
		Board.Paint(scene, 1, "..b");

		scene.Swap(2, 1, 2, 0);
		Assert.True(scene.RunUntilIdle());

		// Only the oranges kept aside are left; the move was spent once.
		Assert.Equal(19, GameManager.MOVE);
		Assert.Equal(3, scene.mapController.gridList.Count(grid => grid.GetTile().tileData.tileColor == TileData.TileColor.orange));
	}

	[Fact]
	public void HintPulsesAfterIdleAndProcessingHidesIt()
	{
		Scene scene = Level1();
		MapController map = scene.mapController;
		Board.Paint(scene, 1, "..b", "bbr");
		scene.Swap(2, 1, 2, 0);
		Assert.True(scene.RunUntilIdle());

		scene.Step(280);
		Assert.False(map.isShowingHelp);
		scene.Step(25);
		Assert.True(map.isShowingHelp);
		Assert.True(map.mapConditionChecker.CheckSwappable(map.helpGrid1, map.helpGrid2));
		Assert.True(map.mapConditionChecker.CheckSwapExecutable(map.helpGrid1, map.helpGrid2) || map.mapConditionCheckerMatch2x2.CheckSwapExecutable(map.helpGrid1, map.helpGrid2));
		Tile hinted = map.helpGrid1.GetTile();
		scene.Step(10);
		Assert.True(hinted.transform.localScale.x > 1);

		map.StartProcessingPhase(false);
		Assert.False(map.isShowingHelp);
		Assert.Equal(Vector3.one, hinted.transform.localScale);
	}

	[Fact]
	public void BoardWithNoMoveIsReshuffled()
	{
		// The calm board keeps no move after this match, so the turn end reshuffles it.
		Scene scene = Board.Level1();
		MapController map = scene.mapController;
		Board.Paint(scene, 1, "..b", "bbr");
		List<Tile> before = map.gridList.Select(grid => grid.GetTile()).ToList();

		scene.Swap(2, 1, 2, 0);
		Assert.True(scene.RunUntilIdle());

		Assert.True(map.mapConditionChecker.CheckAvailableMove() || map.mapConditionCheckerMatch2x2.CheckAvailableMove());
		Assert.DoesNotContain(map.gridList, grid => map.mapConditionChecker.CheckHitInGrid(grid));
		Assert.True(map.gridList.Where((grid, i) => grid.gridPosition.Column >= 4 && before[i] != grid.GetTile()).Count() > 10);
		Assert.False(scene.gamePlayController.noAnyMove);

		// Blockers everywhere: no shuffle can give a move.
		foreach (Grid grid in map.gridList)
		{
			Board.Set(grid.GetTile(), BLUE, TileData.TileType.ice_cube);
		}
		map.FinishProcessingPhase(true);
		Assert.True(scene.gamePlayController.noAnyMove);
	}

	[Fact]
	public void Level0TutorialOpensTheBoardOnTheFirstMatch()
	{
		Scene scene = SceneBuilder.Build(0, 1);
		Assert.True(scene.RunUntilIdle());
		Assert.True(scene.introduce.activeSelf);
		Tile outside = scene.TileAt(0, 3);

		// A matching swap outside the tutorial cells, then idle time: nothing happens, no hint.
		scene.Swap(0, 3, 1, 3);
		Assert.True(scene.RunUntilIdle());
		scene.Step(400);
		Assert.Same(outside, scene.TileAt(0, 3));
		Assert.Equal(15, GameManager.MOVE);
		Assert.False(scene.mapController.isShowingHelp);

		scene.Swap(4, 0, 4, 1);
		Assert.True(scene.RunUntilIdle());

		Assert.Equal(14, GameManager.MOVE);
		Assert.Equal(LayerMask.GetMask("Grid"), (int)scene.touchInputHandler.touchInputMask);
		Assert.All(new[] { 2, 3, 4, 9, 10, 11 }, i => Assert.Equal(15, scene.mapController.gridList[i].gameObject.layer));
		Assert.False(scene.introduce.activeSelf);
		Assert.True(scene.gamePlayController.isTurnHelp);
		scene.Step(320);
		Assert.True(scene.mapController.isShowingHelp);
	}

	[Fact]
	public void UpgradeTileMakesSpecialsOnlyFromBiggerShapesOfGems()
	{
		Scene scene = Level1();
		MapController map = scene.mapController;
		Tile gem = scene.TileAt(3, 3);
		Tile special = scene.TileAt(4, 3);
		Board.Set(special, BLUE, TileData.TileType.row_breaker);

		Assert.False(map.UpgradeTile(gem, 2, 1, Grid.Direction.TOP, Grid.Direction.RIGHT, new List<Grid>(), false));
		Assert.False(map.UpgradeTile(special, 4, 2, Grid.Direction.TOP, Grid.Direction.RIGHT, new List<Grid>(), true));
		Assert.Equal(TileData.TileType.match_object, gem.tileData.tileType);
		Assert.Equal(TileData.TileType.row_breaker, special.tileData.tileType);

		// A cascade has no swap: the line's own direction decides.
		Assert.True(map.UpgradeTile(gem, 3, 1, Grid.Direction.UNKNOWN, Grid.Direction.TOP, new List<Grid>(), false));
		Assert.Equal(TileData.TileType.column_breaker, gem.tileData.tileType);
		Assert.Equal("col_" + gem.tileData.tileColor, gem.mainRender.sprite.name);

		// Growing, it does not fire nor clear.
		Assert.True(gem.isTransforming);
		map.ExecuteTile(gem, gem.grid, false);
		Assert.Empty(Clearing(scene));
		scene.Step(20);
		Assert.False(gem.isTransforming);
	}

	static bool Fires(TileData.TileType type, int column, int row, System.Func<int, int, bool> pattern)
	{
		Scene scene = Level1();
		Tile tile = scene.TileAt(column, row);
		Board.Set(tile, BLUE, type);
		scene.mapController.ExecuteTile(tile, tile.grid, false);
		return Is(scene, pattern);
	}

	[Fact]
	public void ExecuteTileFiresEachPatternAndIgnoresBusyTiles()
	{
		Assert.True(Fires(TileData.TileType.row_breaker, 3, 4, (c, r) => r == 4));
		Assert.True(Fires(TileData.TileType.column_breaker, 3, 4, (c, r) => c == 3));
		Assert.True(Fires(TileData.TileType.bomb_breaker, 0, 4, (c, r) => c <= 1 && r >= 3 && r <= 5));
		Assert.True(Fires(TileData.TileType.x_breaker, 3, 4, (c, r) => c - 3 == r - 4 || c - 3 == 4 - r));
		Assert.True(Fires(TileData.TileType.match_object, 3, 4, (c, r) => c == 3 && r == 4));

		Scene scene = Level1();
		MapController map = scene.mapController;
		Tile breaker = scene.TileAt(3, 4);
		Board.Set(breaker, BLUE, TileData.TileType.row_breaker);
		breaker.isOnClearingProcess = true;
		map.ExecuteTile(breaker, breaker.grid, false);
		map.ExecuteTile(null, scene.GridAt(0, 0), false);
		Assert.Equal(new[] { breaker }, Clearing(scene));

		// A match wears the blockers around it down, a blast does not.
		Tile muffin = scene.TileAt(0, 1);
		Board.Set(muffin, BLUE, TileData.TileType.muffin);
		muffin.tileData.data = 3;
		map.ExecuteTile(scene.TileAt(0, 0), scene.GridAt(0, 0), true);
		Assert.Equal(3, muffin.tileData.data);
		map.ExecuteTile(scene.TileAt(0, 2), scene.GridAt(0, 2), false);
		Assert.Equal(2, muffin.tileData.data);
	}

	static Scene Combined(TileData.TileType type, out Tile magic, out Tile gem)
	{
		Scene scene = Level1();
		magic = scene.TileAt(0, 0);
		Board.Set(magic, BLUE, TileData.TileType.rainbow);
		Board.Set(scene.TileAt(1, 0), RED, type);
		gem = scene.mapController.gridList.Select(grid => grid.GetTile()).First(tile => tile.tileData.tileColor == RED && tile.tileData.tileType == TileData.TileType.match_object);
		scene.mapController.ActiveBoosterSwapped(magic, scene.TileAt(1, 0));
		return scene;
	}

	[Fact]
	public void RainbowWithASpecialTurnsItsColourIntoThatSpecial()
	{
		Tile magic, gem;
		Combined(TileData.TileType.x_breaker, out magic, out gem);
		Assert.Equal("x_rainbow", magic.mainRender.sprite.name);
		Assert.Equal(TileData.TileType.x_breaker, gem.tileData.tileType);
		Assert.True(gem.isOnClearingProcess);
		Combined(TileData.TileType.bomb_breaker, out magic, out gem);
		Assert.Equal("bomb_rainbow", magic.mainRender.sprite.name);
		Assert.Equal(TileData.TileType.bomb_breaker, gem.tileData.tileType);

		// Two colourless specials: the whole board.
		Assert.True(Is(Combined(TileData.TileType.rainbow, out magic, out gem), (c, r) => true));
	}
}
