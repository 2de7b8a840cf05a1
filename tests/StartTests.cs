/*
 * Tests the boards that SceneBuilder produces before any move. On level 1 it checks cell indexing
 * and neighbours, a full board with no match but at least one move, the spawner row and the move
 * counter. On level 2 it checks paired portals, the conveyor loop, the borders drawn around null
 * cells, and the binding of random colour names. Borders reads back the border types a cell was
 * given.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void Level1StartsFullWithNoMatchAndAMove()
	{
		Scene scene = SceneBuilder.Build(1, 7);
		// One step runs before any state is read.
		scene.Step();
		MapController map = scene.mapController;

		// 72 cells are 8 columns by 9 rows, indexed row * 8 + column: index 35 is row 4, column 3.
		Assert.Equal(72, map.gridList.Count);
		Assert.Equal(4, map.gridList[4 * 8 + 3].gridPosition.Row);
		Assert.Equal(3, map.gridList[4 * 8 + 3].gridPosition.Column);
		// TOP is the index plus 8 (row 5). BOTTOM_LEFT is 3 * 8 + 2 = 26.
		Assert.Same(map.gridList[5 * 8 + 3], map.gridList[4 * 8 + 3].GetGridInDir(Grid.Direction.TOP));
		Assert.Same(map.gridList[3 * 8 + 2], map.gridList[4 * 8 + 3].GetGridInDir(Grid.Direction.BOTTOM_LEFT));
		Assert.All(map.gridList, grid => Assert.NotNull(grid.GetTile()));
		// Neither the line checker nor the 2x2 checker may find a hit on any cell, while at least
		// one of them must find a move.
		Assert.All(map.gridList, grid => Assert.False(map.mapConditionChecker.CheckHitInGrid(grid) || map.mapConditionCheckerMatch2x2.CheckHitInGrid(grid)));
		Assert.True(map.mapConditionChecker.CheckAvailableMove() || map.mapConditionCheckerMatch2x2.CheckAvailableMove());
		// All 8 cells of the top row, row 8, are spawners.
		Assert.Equal(8, map.gridList.Count(grid => grid.gridData.gridStaticType == GridData.GridStaticType.SPAWNER_GRID && grid.gridPosition.Row == 8));
		Assert.Equal("20", scene.moveText.text);
		Assert.Equal(20, GameManager.MOVE);
	}

	[Fact]
	public void Level2BuildsPortalsConveyorsBordersAndRandomColours()
	{
		Scene scene = SceneBuilder.Build(2, 7);
		scene.Step();

		Grid inlet = scene.GridAt(4, 5);
		Grid outlet = scene.GridAt(4, 3);
		Assert.Equal(Portal.PortalType.INLET, inlet.portal.portalType);
		Assert.Equal(Portal.PortalType.OUTLET, outlet.portal.portalType);
		// Each portal refers to the other, so the link can be followed from either end.
		Assert.Same(outlet.portal, inlet.portal.portalMatched);
		Assert.Same(inlet.portal, outlet.portal.portalMatched);
		Assert.Equal(GridData.GridStaticType.PORTAL_GRID, outlet.gridData.gridStaticType);

		// The four cells at columns 6 to 7 and rows 6 to 7 form a loop, each corner type matching
		// its position.
		Assert.Equal(Conveyor.ConveyorType.TOP_LEFT_CORNER, scene.GridAt(6, 7).conveyor.conveyorType);
		Assert.Equal(Conveyor.ConveyorType.TOP_RIGHT_CORNER, scene.GridAt(7, 7).conveyor.conveyorType);
		Assert.Equal(Conveyor.ConveyorType.BOTTOM_RIGHT_CORNER, scene.GridAt(7, 6).conveyor.conveyorType);
		Assert.Equal(Conveyor.ConveyorType.BOTTOM_LEFT_CORNER, scene.GridAt(6, 6).conveyor.conveyorType);

		// (0, 0) is a null cell: (1, 0) has a line on its left and an outer bottom-left corner,
		// (0, 1) a line below, and (1, 1) an inner bottom-left corner.
		Assert.Equal(GridData.GridType.NULL_GRID, scene.GridAt(0, 0).gridData.gridType);
		Assert.Empty(Borders(scene.GridAt(0, 0)));
		Assert.Contains(BorderData.BorderType.BORDER_LEFT, Borders(scene.GridAt(1, 0)));
		Assert.Contains(BorderData.BorderType.BORDER_CORNER_BOTTOM_LEFT, Borders(scene.GridAt(1, 0)));
		Assert.Contains(BorderData.BorderType.BORDER_BOTTOM, Borders(scene.GridAt(0, 1)));
		Assert.Equal(new[] { BorderData.BorderType.INNER_CORNER_BOTTOM_LEFT }, Borders(scene.GridAt(1, 1)));
		// An inner cell away from null cells gets no border; the outlet cell at (4, 3) gets a top
		// one.
		Assert.Empty(Borders(scene.GridAt(2, 2)));
		Assert.Contains(BorderData.BorderType.BORDER_TOP, Borders(scene.GridAt(4, 3)));

		// Exactly two names, random1 and random2, are bound to distinct colours, and tiles in row
		// 7 take the colour their name was bound to.
		Dictionary<string, string> bound = scene.tileSpawner.randomTileColorDict;
		Assert.Equal(new[] { "random1", "random2" }, bound.Keys.OrderBy(key => key));
		Assert.NotEqual(bound["random1"], bound["random2"]);
		Assert.Equal(bound["random1"], scene.TileAt(0, 7).tileData.tileColor.ToString());
		Assert.Equal(bound["random1"], scene.TileAt(1, 7).tileData.tileColor.ToString());
		Assert.Equal(bound["random2"], scene.TileAt(8, 7).tileData.tileColor.ToString());
	}

	/// <summary>
	/// Collects the borderType of each child under grid.borders in child order, giving an empty
	/// list for a cell with no borders.
	/// </summary>
	static List<BorderData.BorderType> Borders(Grid grid)
	{
		List<BorderData.BorderType> types = new List<BorderData.BorderType>();
		for (int i = 0; i < grid.borders.childCount; i++)
		{
			types.Add(grid.borders.GetChild(i).GetComponent<Border>().borderType);
		}
		return types;
	}
}
