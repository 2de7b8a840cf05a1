/*
 * Static helpers for a board stored as a flat row-major list of cells. They build orderings of
 * cell indices for sweeping the board in a direction, find the cells where chains start, and pick
 * random cells or tiles that meet given conditions. GetStartedIndexList finds cells with nothing
 * usable beyond them in a direction. GetIndexListFromStartedIndex then walks from those cells
 * against the direction, jumping through portals, to build an index order that follows each chain.
 * The random pickers draw at most 200 times.
 */
using System.Collections.Generic;
using UnityEngine;

public static class MapUtilities
{
	/// <summary>
	/// Orders the 72 indices of a fixed 8-wide, 9-tall board, where index = row * 8 + column.
	/// BOTTOM and TOP and their diagonals go column by column: left to right for the BOTTOM family,
	/// right to left for the TOP family, and rows 8 down to 0 for the right-hand diagonals. LEFT
	/// and RIGHT go row by row. Example: BOTTOM begins 0, 8, 16 … 64, then 1. CENTER yields an
	/// empty list.
	/// </summary>
	public static List<int> GetIDList(Grid.Direction direction)
	{
		List<int> list = new List<int>();
		switch (direction)
		{
		case Grid.Direction.BOTTOM_LEFT:
		case Grid.Direction.BOTTOM:
			for (int column = 0; column < 8; column++)
			{
				for (int row = 0; row < 9; row++)
				{
					list.Add(row * 8 + column);
				}
			}
			break;
		case Grid.Direction.BOTTOM_RIGHT:
			for (int column = 0; column < 8; column++)
			{
				for (int row = 8; row >= 0; row--)
				{
					list.Add(row * 8 + column);
				}
			}
			break;
		case Grid.Direction.TOP_LEFT:
		case Grid.Direction.TOP:
			for (int column = 7; column >= 0; column--)
			{
				for (int row = 0; row < 9; row++)
				{
					list.Add(row * 8 + column);
				}
			}
			break;
		case Grid.Direction.TOP_RIGHT:
			for (int column = 7; column >= 0; column--)
			{
				for (int row = 8; row >= 0; row--)
				{
					list.Add(row * 8 + column);
				}
			}
			break;
		case Grid.Direction.LEFT:
			for (int row = 0; row < 9; row++)
			{
				for (int column = 0; column < 8; column++)
				{
					list.Add(row * 8 + column);
				}
			}
			break;
		case Grid.Direction.RIGHT:
			for (int row = 8; row >= 0; row--)
			{
				for (int column = 0; column < 8; column++)
				{
					list.Add(row * 8 + column);
				}
			}
			break;
		case Grid.Direction.CENTER:
			break;
		default:
			for (int row = 0; row < 9; row++)
			{
				for (int column = 0; column < 8; column++)
				{
					list.Add(row * 8 + column);
				}
			}
			break;
		}
		return list;
	}

	/// <summary>
	/// Row-major index list, with any width above 9 or not positive reset to 9 and any height above
	/// 9 or not positive reset to 9. Every direction gives the same order.
	/// </summary>
	public static List<int> GetIndexList(int width, int height, Grid.Direction direction)
	{
		List<int> list = new List<int>();
		if (width > 9 || width <= 0)
		{
			width = 9;
		}
		if (height > 9 || height <= 0)
		{
			height = 9;
		}
		switch (direction)
		{
		case Grid.Direction.BOTTOM:
		case Grid.Direction.BOTTOM_LEFT:
			for (int row = 0; row < height; row++)
			{
				for (int column = 0; column < width; column++)
				{
					// Example: width 3 and height 2 give 0, 1, 2, 3, 4, 5.
					list.Add(row * width + column);
				}
			}
			break;
		default:
			for (int row = 0; row < height; row++)
			{
				for (int column = 0; column < width; column++)
				{
					list.Add(row * width + column);
				}
			}
			break;
		}
		return list;
	}

	/// <summary>
	/// From each start index, walks against direction and adds row * Contance.width + column for
	/// every non-NULL_GRID cell it visits. A matched OUTLET portal sends the walk to its partner's
	/// grid instead of the neighbouring cell. A chain ends when there is no next cell or the next
	/// cell has isBottom set. Each start index must be a valid position in gridList. A null or
	/// empty cell list or start list falls back to the plain row-major GetIndexList.
	/// </summary>
	public static List<int> GetIndexListFromStartedIndex(List<Grid> gridList, List<int> startedIndexList, Grid.Direction direction)
	{
		List<int> list = new List<int>();
		if (gridList != null && gridList.Count > 0 && startedIndexList != null && startedIndexList.Count > 0)
		{
			Grid.Direction opposedDir = Grid.GetOpposedDir(direction);
			for (int i = 0; i < startedIndexList.Count; i++)
			{
				Grid grid = gridList[startedIndexList[i]];
				// Because this is a do-while, the start cell is always visited even if its own
				// isBottom is set; only the cells after it can stop the walk.
				do
				{
					if (grid.gridData.gridType != GridData.GridType.NULL_GRID)
					{
						// The index is rebuilt from row and column with Contance.width rather than
						// taken from the cell's position in gridList.
						list.Add(grid.gridPosition.Row * Contance.width + grid.gridPosition.Column);
					}
					if (grid.gridData.gridStaticType == GridData.GridStaticType.PORTAL_GRID && grid.portal != null && grid.portal.portalType == Portal.PortalType.OUTLET && grid.portal.portalMatched != null && grid.portal.portalMatched.grid != null)
					{
						grid = grid.portal.portalMatched.grid;
					}
					else
					{
						grid = grid.GetGridInDir(opposedDir);
					}
				}
				while (grid != null && !grid.isBottom);
			}
		}
		else
		{
			list = GetIndexList(Contance.width, Contance.height, direction);
		}
		return list;
	}

	/// <summary>
	/// Returns positions in gridList of usable cells, meaning not NULL_GRID and not a portal INLET,
	/// whose neighbour in direction is missing, or is NULL_GRID with only NULL_GRID cells beyond it
	/// up to the board edge or a SPAWNER_GRID. Example: a chain of NULL, NULL, spawner counts as a
	/// start, while NULL followed by a normal cell does not. Returns null, not an empty list, when
	/// gridList is null or empty.
	/// </summary>
	public static List<int> GetStartedIndexList(List<Grid> gridList, Grid.Direction direction)
	{
		List<int> list = new List<int>();
		if (gridList == null || gridList.Count < 1)
		{
			return null;
		}
		bool isStart = false;
		for (int i = 0; i < gridList.Count; i++)
		{
			Grid grid = gridList[i];
			// Portal inlets never begin a chain.
			if (grid == null || grid.gridData.gridType == GridData.GridType.NULL_GRID || (grid.gridData.gridStaticType == GridData.GridStaticType.PORTAL_GRID && grid.portal != null && grid.portal.portalType == Portal.PortalType.INLET))
			{
				continue;
			}
			Grid gridInDir = grid.GetGridInDir(direction);
			if (gridInDir != null && gridInDir.gridData.gridType != GridData.GridType.NULL_GRID)
			{
				continue;
			}
			isStart = false;
			if (gridInDir == null)
			{
				isStart = true;
			}
			else
			{
				while (gridInDir != null)
				{
					gridInDir = gridInDir.GetGridInDir(direction);
					if (gridInDir == null)
					{
						isStart = true;
						break;
					}
					if (gridInDir.gridData.gridStaticType == GridData.GridStaticType.SPAWNER_GRID)
					{
						isStart = true;
						break;
					}
					if (gridInDir.gridData.gridType != GridData.GridType.NULL_GRID)
					{
						isStart = false;
						break;
					}
				}
			}
			if (isStart)
			{
				list.Add(i);
			}
		}
		return list;
	}

	/// <summary>
	/// Returns line-start indices for a fixed 8 by 9 board. BOTTOM gives each row's first index (0,
	/// 8 … 64), TOP each row's last index (7 … 71), LEFT row 0 (0–7) and RIGHT row 8 (64–71), while
	/// CENTER gives all 72. Each diagonal joins one row-end set with one edge-row set, so its
	/// corner index appears twice, e.g. 0 in BOTTOM_LEFT. Other directions fall back to BOTTOM's
	/// set.
	/// </summary>
	public static List<int> GetGroupStartIDList(Grid.Direction direction)
	{
		List<int> list = new List<int>();
		switch (direction)
		{
		case Grid.Direction.BOTTOM:
		{
			for (int row = 0; row < 9; row++)
			{
				list.Add(row * 8);
			}
			break;
		}
		case Grid.Direction.TOP:
		{
			for (int row = 0; row < 9; row++)
			{
				list.Add(row * 8 + 7);
			}
			break;
		}
		case Grid.Direction.LEFT:
		{
			for (int column = 0; column < 8; column++)
			{
				list.Add(column);
			}
			break;
		}
		case Grid.Direction.RIGHT:
		{
			for (int column = 0; column < 8; column++)
			{
				list.Add(64 + column);
			}
			break;
		}
		case Grid.Direction.CENTER:
		{
			for (int index = 0; index < 72; index++)
			{
				list.Add(index);
			}
			break;
		}
		case Grid.Direction.BOTTOM_LEFT:
		{
			for (int row = 0; row < 9; row++)
			{
				list.Add(row * 8);
			}
			for (int column = 0; column < 8; column++)
			{
				list.Add(column);
			}
			break;
		}
		case Grid.Direction.BOTTOM_RIGHT:
		{
			for (int row = 0; row < 9; row++)
			{
				list.Add(row * 8);
			}
			for (int column = 0; column < 8; column++)
			{
				list.Add(64 + column);
			}
			break;
		}
		case Grid.Direction.TOP_LEFT:
		{
			for (int row = 0; row < 9; row++)
			{
				list.Add(row * 8 + 7);
			}
			for (int column = 0; column < 8; column++)
			{
				list.Add(column);
			}
			break;
		}
		case Grid.Direction.TOP_RIGHT:
		{
			for (int row = 0; row < 9; row++)
			{
				list.Add(row * 8 + 7);
			}
			for (int column = 0; column < 8; column++)
			{
				list.Add(64 + column);
			}
			break;
		}
		default:
		{
			for (int row = 0; row < 9; row++)
			{
				list.Add(row * 8);
			}
			break;
		}
		}
		return list;
	}

	/// <summary>
	/// Gives the two directions perpendicular to a straight direction; diagonals, CENTER and any
	/// other value yield an empty list.
	/// </summary>
	public static List<Grid.Direction> GetPossibleMoveDirections(Grid.Direction dir)
	{
		List<Grid.Direction> list = new List<Grid.Direction>();
		switch (dir)
		{
		case Grid.Direction.TOP:
			list.Add(Grid.Direction.LEFT);
			list.Add(Grid.Direction.RIGHT);
			break;
		case Grid.Direction.BOTTOM:
			list.Add(Grid.Direction.LEFT);
			list.Add(Grid.Direction.RIGHT);
			break;
		case Grid.Direction.LEFT:
			list.Add(Grid.Direction.TOP);
			list.Add(Grid.Direction.BOTTOM);
			break;
		case Grid.Direction.RIGHT:
			list.Add(Grid.Direction.TOP);
			list.Add(Grid.Direction.BOTTOM);
			break;
		}
		return list;
	}

	/// <summary>
	/// Tweens the tile to its parent's local origin over time seconds with ease-out-sine, then
	/// deactivates its GameObject when the tween completes.
	/// </summary>
	public static void FakeDropTileInPortal(Tile tile, Vector3 position, float time)
	{
		LeanTween.moveLocal(tile.gameObject, Vector3.zero, time).setEase(LeanTweenType.easeOutSine).setOnComplete((System.Action)delegate
		{
			tile.gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// Returns the first tile of type match_object found in a non-NULL_GRID cell among up to 200
	/// random draws, or null if none turns up. A list with no such tile therefore always costs 200
	/// draws.
	/// </summary>
	public static Tile GetRandomTile(List<Grid> containsList)
	{
		Grid grid = null;
		Tile tile = null;
		if (containsList == null || containsList.Count == 0)
		{
			return null;
		}
		int tries = 0;
		while (true)
		{
			tries++;
			if (tries > 200)
			{
				break;
			}
			// Unity's integer Random.Range excludes its upper bound, so every index in the list
			// can be drawn.
			grid = containsList[Random.Range(0, containsList.Count)];
			if (grid != null && grid.gridData.gridType != GridData.GridType.NULL_GRID)
			{
				tile = grid.GetTile();
				if (tile != null && tile.tileData.tileType == TileData.TileType.match_object)
				{
					break;
				}
				tile = null;
			}
		}
		return tile;
	}

	/// <summary>
	/// Same bounded draw, but the tile must also be hittable and idle (not moving, clearing or
	/// transforming), lie outside exceptList, and have tileColor unless sameColor is false. Draws
	/// that land on excluded cells still use up tries, and null is returned if no draw succeeds.
	/// </summary>
	public static Tile GetRandomTileFromList(List<Grid> containsList, TileData.TileColor tileColor = TileData.TileColor.blue, List<Grid> exceptList = null, bool sameColor = true)
	{
		Grid grid = null;
		Tile tile = null;
		if (containsList == null || containsList.Count == 0)
		{
			return null;
		}
		int tries = 0;
		while (true)
		{
			tries++;
			if (tries > 200)
			{
				break;
			}
			grid = containsList[Random.Range(0, containsList.Count)];
			if (exceptList != null && exceptList.Count > 0 && exceptList.Contains(grid))
			{
				continue;
			}
			if (grid != null && grid.gridData.gridType != GridData.GridType.NULL_GRID)
			{
				tile = grid.GetTile();
				if (tile != null && tile.isHit && tile.tileData.tileType == TileData.TileType.match_object && (tile.tileData.tileColor == tileColor || !sameColor) && !tile.isMoving && !tile.isOnClearingProcess && !tile.isTransforming)
				{
					break;
				}
				tile = null;
			}
		}
		return tile;
	}

	/// <summary>
	/// Picks a random cell whose tile is either absent or a plain swappable colour tile: hittable,
	/// coloured, not an activable booster, and idle. An empty cell is accepted at once. After 200
	/// unsuccessful draws the last drawn value is returned, which may be null, an excluded cell or
	/// a NULL_GRID cell.
	/// </summary>
	public static Grid GetRandomGridFromList(List<Grid> containsList, List<Grid> exceptList = null)
	{
		Grid grid = null;
		Tile tile = null;
		if (containsList == null || containsList.Count == 0)
		{
			return null;
		}
		int tries = 0;
		while (true)
		{
			tries++;
			if (tries > 200)
			{
				break;
			}
			grid = containsList[Random.Range(0, containsList.Count)];
			if (exceptList != null && exceptList.Count > 0 && exceptList.Contains(grid))
			{
				continue;
			}
			if (grid != null && grid.gridData.gridType != GridData.GridType.NULL_GRID)
			{
				tile = grid.GetTile();
				if (tile == null)
				{
					break;
				}
				if (tile != null && tile.isHit && tile.isColored && tile.isSwappable && !tile.isSpecialActivable && !tile.isMoving && !tile.isOnClearingProcess && !tile.isTransforming)
				{
					break;
				}
				// A rejected cell with a tile is cleared so that it is not returned if this was
				// the last try.
				grid = null;
			}
		}
		return grid;
	}
}
