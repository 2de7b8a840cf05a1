/*
 * Decides whether a match-3 board still has a legal move, and whether a given swap of two cells is
 * allowed and would have an effect. CheckAvailableMove first scans every cell for a booster that
 * can be swapped with a suitable neighbour. It then scans for a three-cell line that one swap can
 * complete, and the first hit is passed to mapController.SetHelpGrid and ends the scan.
 * CheckSwappable tests whether two tiles may physically trade places, while CheckSwapExecutable
 * tests whether the trade would match, fire two boosters, or pair a rainbow or magnet with a
 * coloured tile.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapConditionCheckerMatch3 : IMapConditionChecker
{
	private MapController mapController;

	/// <summary>
	/// Scratch list holding the up to three cells of the line being examined in
	/// CheckNormalGemMoveInGrid; allocated once with capacity 16 and cleared per direction, so the
	/// scan builds no new list per call.
	/// </summary>
	private List<Grid> checkingGroup;

	public MapConditionCheckerMatch3(MapController mc)
	{
		mapController = mc;
		checkingGroup = new List<Grid>(16);
	}

	/// <summary>
	/// Returns true as soon as any move exists and, as a side effect, marks the found pair through
	/// SetHelpGrid. Booster swaps are searched across the whole board before normal gem moves, so
	/// when both exist the hint shows the booster pair.
	/// </summary>
	public bool CheckAvailableMove()
	{
		for (int i = 0; i < mapController.gridList.Count; i++)
		{
			Grid grid = mapController.gridList[i];
			if (CheckToSwapBoosterItem(grid))
			{
				return true;
			}
		}
		for (int j = 0; j < mapController.gridList.Count; j++)
		{
			Grid grid = mapController.gridList[j];
			if (CheckNormalGemMoveInGrid(grid))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Looks for a booster on this cell that can be swapped in a swappable direction. A rainbow or
	/// magnet needs a swappable, coloured, hittable neighbour. Any other activable booster needs a
	/// neighbour that is itself activable, a booster-with-booster combo. Neither cell may carry an
	/// ice_cage modifier.
	/// </summary>
	private bool CheckToSwapBoosterItem(Grid grid)
	{
		if (grid == null || grid.gridData.gridType == GridData.GridType.NULL_GRID)
		{
			return false;
		}
		Tile tile = grid.GetTile();
		// Caged or non-activable tiles cannot start a booster swap, so the cell is rejected before
		// any neighbour is looked at.
		if (tile == null || !tile.isSpecialActivable || tile.tileData.tileModifierType == TileData.TileModifierType.ice_cage)
		{
			return false;
		}
		for (int i = 0; i < GameConstants.DIRECTIONS_SWAPPABLE.Count; i++)
		{
			Grid.Direction direction = GameConstants.DIRECTIONS_SWAPPABLE[i];
			Grid gridInDir = grid.GetGridInDir(direction);
			if (gridInDir == null || gridInDir.gridData.gridType == GridData.GridType.NULL_GRID)
			{
				continue;
			}
			Tile tile2 = gridInDir.GetTile();
			if (tile2 == null)
			{
				continue;
			}
			if (tile.tileData.tileType == TileData.TileType.rainbow || tile.tileData.tileType == TileData.TileType.magnet)
			{
				if (tile2.isSwappable && tile2.isColored && tile2.isHit && grid.GetTile().tileData.tileModifierType != TileData.TileModifierType.ice_cage && gridInDir.GetTile().tileData.tileModifierType != TileData.TileModifierType.ice_cage)
				{
					mapController.SetHelpGrid(grid, gridInDir);
					return true;
				}
			}
			else if (tile2.isSpecialActivable && grid.GetTile().tileData.tileModifierType != TileData.TileModifierType.ice_cage && gridInDir.GetTile().tileData.tileModifierType != TileData.TileModifierType.ice_cage)
			{
				mapController.SetHelpGrid(grid, gridInDir);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Walks three cells in a line from this cell in each matchable direction. When two of the
	/// three share a hit type, it asks whether the odd cell can be swapped with a neighbour holding
	/// the needed type.
	/// </summary>
	private bool CheckNormalGemMoveInGrid(Grid grid)
	{
		if (grid == null || grid.gridData.gridType == GridData.GridType.NULL_GRID)
		{
			return false;
		}
		Tile tile = grid.GetTile();
		if (tile == null || !tile.isHit)
		{
			return false;
		}
		for (int i = 0; i < GameConstants.DIRECTIONS_CHECK_MATCHABLE3.Count; i++)
		{
			Grid.Direction direction = GameConstants.DIRECTIONS_CHECK_MATCHABLE3[i];
			// Reset per direction; the group holds the current line so that its own cells are
			// excluded as swap partners in the partner search below.
			checkingGroup.Clear();
			checkingGroup.Add(grid);
			Grid gridInDir = grid.GetGridInDir(direction);
			if (gridInDir == null || gridInDir.gridData.gridType == GridData.GridType.NULL_GRID)
			{
				continue;
			}
			Tile tile2 = gridInDir.GetTile();
			// The second and third cells must be swappable, whereas the starting cell was only
			// required to be hittable.
			if (tile2 == null || !tile2.isSwappable)
			{
				continue;
			}
			checkingGroup.Add(gridInDir);
			Grid gridInDir2 = gridInDir.GetGridInDir(direction);
			if (gridInDir2 == null || gridInDir2.gridData.gridType == GridData.GridType.NULL_GRID)
			{
				continue;
			}
			Tile tile3 = gridInDir2.GetTile();
			if (tile3 == null || !tile3.isSwappable)
			{
				continue;
			}
			checkingGroup.Add(gridInDir2);
			Grid oddGrid = null;
			Grid colorGrid = null;
			// Example: with tiles A A B, the third cell is odd and must receive another A.
			if (Tile.CheckSameHit(tile, tile2))
			{
				oddGrid = gridInDir2;
				colorGrid = grid;
			}
			else if (Tile.CheckSameHit(tile2, tile3))
			{
				// With tiles B A A, the second and third match, so the first cell is odd and must
				// receive an A.
				oddGrid = grid;
				colorGrid = gridInDir;
			}
			else if (Tile.CheckSameHit(tile, tile3))
			{
				// With tiles A B A, the ends match, so the middle cell is odd and colorGrid is the
				// far end.
				oddGrid = gridInDir;
				colorGrid = gridInDir2;
			}
			// No two of the three share a hit type, so no single swap can complete this line.
			if (oddGrid == null || colorGrid == null)
			{
				continue;
			}
			for (int j = 0; j < GameConstants.DIRECTIONS_SWAPPABLE.Count; j++)
			{
				Grid.Direction direction2 = GameConstants.DIRECTIONS_SWAPPABLE[j];
				Grid gridInDir3 = oddGrid.GetGridInDir(direction2);
				// Skips cells of the line itself, so the partner must sit beside or beyond the odd
				// cell.
				if (gridInDir3 == null || gridInDir3.gridData.gridType == GridData.GridType.NULL_GRID || checkingGroup.Contains(gridInDir3))
				{
					continue;
				}
				Tile partnerTile = gridInDir3.GetTile();
				// The partner must share the hit type of colorGrid's tile, and both cells that
				// would actually be swapped, the odd cell and the partner, must be free of
				// ice_cage.
				if (partnerTile != null && partnerTile.isHit && partnerTile.isSwappable && Tile.CheckSameHit(colorGrid.GetTile(), partnerTile) && oddGrid.GetTile().tileData.tileModifierType != TileData.TileModifierType.ice_cage && gridInDir3.GetTile().tileData.tileModifierType != TileData.TileModifierType.ice_cage)
				{
					mapController.SetHelpGrid(oddGrid, gridInDir3);
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Reports whether this cell and the next two cells along any direction in
	/// DIRECTIONS_CHECK_MATCHABLE3 are all present, hittable and share one hit type, i.e. a line of
	/// three starting at this cell.
	/// </summary>
	public bool CheckHitInGrid(Grid grid)
	{
		if (grid == null || grid.gridData.gridType == GridData.GridType.NULL_GRID)
		{
			return false;
		}
		Tile tile = grid.GetTile();
		if (tile == null || !tile.isHit)
		{
			return false;
		}
		for (int i = 0; i < GameConstants.DIRECTIONS_CHECK_MATCHABLE3.Count; i++)
		{
			Grid.Direction direction = GameConstants.DIRECTIONS_CHECK_MATCHABLE3[i];
			Grid gridInDir = grid.GetGridInDir(direction);
			if (gridInDir == null || gridInDir.gridData.gridType == GridData.GridType.NULL_GRID)
			{
				continue;
			}
			Tile tile2 = gridInDir.GetTile();
			if (tile2 == null || !tile2.isHit)
			{
				continue;
			}
			Grid gridInDir2 = gridInDir.GetGridInDir(direction);
			if (gridInDir2 == null || gridInDir2.gridData.gridType == GridData.GridType.NULL_GRID)
			{
				continue;
			}
			Tile tile3 = gridInDir2.GetTile();
			if (tile3 != null && tile3.isHit && Tile.CheckSameHit(tile, tile2, tile3))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Checks only whether two cells may trade tiles: they must be adjacent in a swappable
	/// direction, both tiles must be present and swappable, and neither may be moving or being
	/// cleared. Whether the swap achieves anything is decided by CheckSwapExecutable.
	/// </summary>
	public bool CheckSwappable(Grid grid1, Grid grid2)
	{
		if (grid1 == null || grid2 == null || grid1.gridData.gridType == GridData.GridType.NULL_GRID || grid2.gridData.gridType == GridData.GridType.NULL_GRID)
		{
			return false;
		}
		// The direction from grid1 to grid2 must be listed in DIRECTIONS_SWAPPABLE, which rejects
		// non-neighbours and any direction not listed there.
		Grid.Direction dirOfGrid = grid1.GetDirOfGrid(grid2);
		if (!GameConstants.DIRECTIONS_SWAPPABLE.Contains(dirOfGrid))
		{
			return false;
		}
		Tile tile = grid1.GetTile();
		Tile tile2 = grid2.GetTile();
		if (tile == null || tile2 == null || !tile.isSwappable || !tile2.isSwappable)
		{
			return false;
		}
		// Tiles still animating or being cleared cannot be swapped yet.
		if (tile.isMoving || tile2.isMoving || tile.isOnClearingProcess || tile2.isOnClearingProcess)
		{
			return false;
		}
		if (tile.isSwappable && tile2.isSwappable)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Decides whether a swap has an effect, trying in order: either tile forming a match at the
	/// other cell, two activable boosters, then a rainbow or magnet paired with a coloured,
	/// hittable tile. Adjacency and movement are not checked here.
	/// </summary>
	public bool CheckSwapExecutable(Grid grid1, Grid grid2)
	{
		if (grid1 == null || grid2 == null || grid1.gridData.gridType == GridData.GridType.NULL_GRID || grid2.gridData.gridType == GridData.GridType.NULL_GRID)
		{
			return false;
		}
		Tile tile = grid1.GetTile();
		Tile tile2 = grid2.GetTile();
		if (tile == null || tile2 == null)
		{
			return false;
		}
		// Each tile is tested at the cell it would move into, with comeDir pointing back at the
		// cell it left, so the vacated cell, which will then hold the other tile, is not counted.
		if (CheckMatchSwap(grid1.GetTile(), grid2, grid2.GetDirOfGrid(grid1)) || CheckMatchSwap(grid2.GetTile(), grid1, grid1.GetDirOfGrid(grid2)))
		{
			return true;
		}
		if (tile.isSpecialActivable && tile2.isSpecialActivable)
		{
			return true;
		}
		if (tile.tileData.tileType == TileData.TileType.rainbow || tile2.tileData.tileType == TileData.TileType.rainbow || tile.tileData.tileType == TileData.TileType.magnet || tile2.tileData.tileType == TileData.TileType.magnet)
		{
			// When both tiles are rainbow or magnet, tile2 is taken as the partner.
			Tile partnerTile;
			if (tile.tileData.tileType == TileData.TileType.rainbow || tile.tileData.tileType == TileData.TileType.magnet)
			{
				partnerTile = tile2;
			}
			else
			{
				partnerTile = tile;
			}
			if (partnerTile.isColored && partnerTile.isHit)
			{
				return true;
			}
		}
		return false;
	}

	public bool CheckMatchSwap(Tile testTile, Grid targetGrid, Grid.Direction comeDir)
	{
		// A tile that is not hittable can never form a match, so it fails before any counting.
		if (testTile == null || !testTile.isHit)
		{
			return false;
		}
		return CheckMatchNormalSwap(testTile, targetGrid, comeDir);
	}

	/// <summary>
	/// For each matchable direction, counts consecutive tiles with the same hit type on both sides
	/// of targetGrid. Counting stops at a missing or non-MATCH_GRID cell, an empty or non-hittable
	/// tile, or a different hit type. Example: placing A into a cell with A on its left and A A on
	/// its right gives a count of 3 on that axis. One A on each side gives 2, which is also enough.
	/// </summary>
	private bool CheckMatchNormalSwap(Tile testTile, Grid targetGrid, Grid.Direction comeDir)
	{
		int maxCount = 0;
		int longLineCount = 0;
		for (int i = 0; i < GameConstants.DIRECTIONS_CHECK_MATCHABLE3.Count; i++)
		{
			int count = 0;
			Grid.Direction direction = GameConstants.DIRECTIONS_CHECK_MATCHABLE3[i];
			if (direction != comeDir)
			{
				for (Grid gridInDir = targetGrid.GetGridInDir(direction); gridInDir != null && gridInDir.gridData.gridType == GridData.GridType.MATCH_GRID; gridInDir = gridInDir.GetGridInDir(direction))
				{
					Tile tile = gridInDir.GetTile();
					if (tile == null || !tile.isHit)
					{
						break;
					}
					if (Tile.CheckSameHit(testTile, tile))
					{
						count++;
					}
					else
					{
						break;
					}
				}
			}
			// The opposite side of the same axis adds to the same count, so a tile dropped between
			// two equal tiles counts as a line.
			direction = Grid.GetOpposedDir(direction);
			if (direction != comeDir)
			{
				for (Grid gridInDir2 = targetGrid.GetGridInDir(direction); gridInDir2 != null && gridInDir2.gridData.gridType == GridData.GridType.MATCH_GRID; gridInDir2 = gridInDir2.GetGridInDir(direction))
				{
					Tile tile2 = gridInDir2.GetTile();
					if (tile2 == null || !tile2.isHit)
					{
						break;
					}
					if (Tile.CheckSameHit(testTile, tile2))
					{
						count++;
					}
					else
					{
						break;
					}
				}
			}
			if (count > maxCount)
			{
				maxCount = count;
			}
			if (count > 2)
			{
				longLineCount++;
			}
		}
		// Two matching neighbours plus the tested tile itself make three in a row.
		return maxCount >= 2;
	}

	/// <summary>
	/// Returns true when, on either side of targetGrid in any matchable direction other than
	/// comeDir, the next two tiles share a colour. Unlike CheckMatchNormalSwap, it compares with
	/// CheckSameColor, ignores cell type and isHit, and does not join the two sides of an axis.
	/// </summary>
	private bool TestColorMatchWildCard(Tile testTile, Grid targetGrid, Grid.Direction comeDir)
	{
		int maxCount = 0;
		int longLineCount = 0;
		for (int i = 0; i < GameConstants.DIRECTIONS_CHECK_MATCHABLE3.Count; i++)
		{
			int count = 0;
			Grid.Direction direction = GameConstants.DIRECTIONS_CHECK_MATCHABLE3[i];
			if (direction != comeDir)
			{
				Grid gridInDir = targetGrid.GetGridInDir(direction);
				Grid gridInDir2 = (gridInDir != null) ? gridInDir.GetGridInDir(direction) : null;
				if (gridInDir != null && gridInDir2 != null)
				{
					Tile tile = gridInDir.GetTile();
					Tile tile2 = gridInDir2.GetTile();
					if (tile != null && tile2 != null && Tile.CheckSameColor(tile, tile2))
					{
						return true;
					}
				}
			}
			direction = Grid.GetOpposedDir(direction);
			if (direction != comeDir)
			{
				Grid gridInDir3 = targetGrid.GetGridInDir(direction);
				Grid gridInDir4 = (gridInDir3 != null) ? gridInDir3.GetGridInDir(direction) : null;
				if (gridInDir3 != null && gridInDir4 != null)
				{
					Tile tile3 = gridInDir3.GetTile();
					Tile tile4 = gridInDir4.GetTile();
					if (tile3 != null && tile4 != null && Tile.CheckSameColor(tile3, tile4))
					{
						return true;
					}
				}
			}
			if (count > maxCount)
			{
				maxCount = count;
			}
			if (count > 2)
			{
				longLineCount++;
			}
		}
		return false;
	}
}
