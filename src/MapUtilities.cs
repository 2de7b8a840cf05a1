using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fill-order helpers for an 8-by-9 board with index row * 8 + column, so indices run 0 to 71 and
/// row 8 starts at 64.
/// </summary>
public static class MapUtilities
{
	/// <summary>
	/// Returns every cell index, ordered by the direction tiles fall in. CENTER returns an empty
	/// list.
	/// </summary>
	public static List<int> GetIDList(Grid.Direction direction)
	{
		List<int> list = new List<int>();
		switch (direction)
		{
		case Grid.Direction.BOTTOM_LEFT:
		case Grid.Direction.BOTTOM:
			for (int k = 0; k < 8; k++)
			{
				for (int l = 0; l < 9; l++)
				{
					list.Add(l * 8 + k);
				}
			}
			break;
		case Grid.Direction.BOTTOM_RIGHT:
			for (int num5 = 0; num5 < 8; num5++)
			{
				for (int num6 = 8; num6 >= 0; num6--)
				{
					list.Add(num6 * 8 + num5);
				}
			}
			break;
		case Grid.Direction.TOP_LEFT:
		case Grid.Direction.TOP:
			for (int m = 7; m >= 0; m--)
			{
				for (int n = 0; n < 9; n++)
				{
					list.Add(n * 8 + m);
				}
			}
			break;
		case Grid.Direction.TOP_RIGHT:
			for (int num3 = 7; num3 >= 0; num3--)
			{
				for (int num4 = 8; num4 >= 0; num4--)
				{
					list.Add(num4 * 8 + num3);
				}
			}
			break;
		case Grid.Direction.LEFT:
			for (int num = 0; num < 9; num++)
			{
				for (int num2 = 0; num2 < 8; num2++)
				{
					list.Add(num * 8 + num2);
				}
			}
			break;
		case Grid.Direction.RIGHT:
			for (int i = 8; i >= 0; i--)
			{
				for (int j = 0; j < 8; j++)
				{
					list.Add(i * 8 + j);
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
			for (int k = 0; k < height; k++)
			{
				for (int l = 0; l < width; l++)
				{
					list.Add(k * width + l);
				}
			}
			break;
		default:
			for (int m = 0; m < height; m++)
			{
				for (int n = 0; n < width; n++)
				{
					list.Add(m * width + n);
				}
			}
			break;
		}
		return list;
	}

	/// <summary>
	/// From each start cell walks against the fall direction, collecting non-null cells. An outlet
	/// portal jumps to its matched cell instead of the next neighbour, so columns fed through
	/// portals keep one ordering. Each walk stops at a missing cell or at a bottom cell, which is
	/// not added.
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
				do
				{
					if (grid.gridData.gridType != GridData.GridType.NULL_GRID)
					{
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
			// With no grids or starts, falls back to plain row-major order over the board size.
			list = GetIndexList(Contance.width, Contance.height, direction);
		}
		return list;
	}

	/// <summary>
	/// Returns the indices of cells where a fill chain begins: real cells that are not inlet
	/// portals whose neighbour in the given direction is missing, or is reached only across null
	/// cells ending at the edge or a spawner. Returns null for an empty grid list.
	/// </summary>
	public static List<int> GetStartedIndexList(List<Grid> gridList, Grid.Direction direction)
	{
		List<int> list = new List<int>();
		if (gridList == null || gridList.Count < 1)
		{
			return null;
		}
		bool flag = false;
		for (int i = 0; i < gridList.Count; i++)
		{
			Grid grid = gridList[i];
			if (grid == null || grid.gridData.gridType == GridData.GridType.NULL_GRID || (grid.gridData.gridStaticType == GridData.GridStaticType.PORTAL_GRID && grid.portal != null && grid.portal.portalType == Portal.PortalType.INLET))
			{
				continue;
			}
			Grid gridInDir = grid.GetGridInDir(direction);
			if (gridInDir != null && gridInDir.gridData.gridType != GridData.GridType.NULL_GRID)
			{
				continue;
			}
			flag = false;
			if (gridInDir == null)
			{
				flag = true;
			}
			else
			{
				while (gridInDir != null)
				{
					gridInDir = gridInDir.GetGridInDir(direction);
					if (gridInDir == null)
					{
						flag = true;
						break;
					}
					if (gridInDir.gridData.gridStaticType == GridData.GridStaticType.SPAWNER_GRID)
					{
						flag = true;
						break;
					}
					if (gridInDir.gridData.gridType != GridData.GridType.NULL_GRID)
					{
						flag = false;
						break;
					}
				}
			}
			if (flag)
			{
				list.Add(i);
			}
		}
		return list;
	}

	/// <summary>
	/// Index of the first cell of each row or column on the edge given by the direction; diagonals
	/// join two edges and may repeat index 0, and CENTER gives all 72.
	/// </summary>
	public static List<int> GetGroupStartIDList(Grid.Direction direction)
	{
		List<int> list = new List<int>();
		switch (direction)
		{
		case Grid.Direction.BOTTOM:
		{
			for (int l = 0; l < 9; l++)
			{
				list.Add(l * 8);
			}
			break;
		}
		case Grid.Direction.TOP:
		{
			for (int num5 = 0; num5 < 9; num5++)
			{
				list.Add(num5 * 8 + 7);
			}
			break;
		}
		case Grid.Direction.LEFT:
		{
			for (int num6 = 0; num6 < 8; num6++)
			{
				list.Add(num6);
			}
			break;
		}
		case Grid.Direction.RIGHT:
		{
			for (int k = 0; k < 8; k++)
			{
				list.Add(64 + k);
			}
			break;
		}
		case Grid.Direction.CENTER:
		{
			for (int num2 = 0; num2 < 72; num2++)
			{
				list.Add(num2);
			}
			break;
		}
		case Grid.Direction.BOTTOM_LEFT:
		{
			for (int num7 = 0; num7 < 9; num7++)
			{
				list.Add(num7 * 8);
			}
			for (int n = 0; n < 8; n++)
			{
				list.Add(n);
			}
			break;
		}
		case Grid.Direction.BOTTOM_RIGHT:
		{
			for (int num8 = 0; num8 < 9; num8++)
			{
				list.Add(num8 * 8);
			}
			for (int m = 0; m < 8; m++)
			{
				list.Add(64 + m);
			}
			break;
		}
		case Grid.Direction.TOP_LEFT:
		{
			for (int num9 = 0; num9 < 9; num9++)
			{
				list.Add(num9 * 8 + 7);
			}
			for (int num = 0; num < 8; num++)
			{
				list.Add(num);
			}
			break;
		}
		case Grid.Direction.TOP_RIGHT:
		{
			for (int num10 = 0; num10 < 9; num10++)
			{
				list.Add(num10 * 8 + 7);
			}
			for (int num3 = 0; num3 < 8; num3++)
			{
				list.Add(64 + num3);
			}
			break;
		}
		default:
		{
			for (int i = 0; i < 9; i++)
			{
				list.Add(i * 8);
			}
			break;
		}
		}
		return list;
	}

	/// <summary>
	/// Sideways directions a falling tile may slide in; diagonals and CENTER give an empty list.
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
	/// The position argument is not used; the tile tweens to its parent's local origin and is
	/// hidden at the end.
	/// </summary>
	public static void FakeDropTileInPortal(Tile tile, Vector3 position, float time)
	{
		LeanTween.moveLocal(tile.gameObject, Vector3.zero, time).setEase(LeanTweenType.easeOutSine).setOnComplete((System.Action)delegate
		{
			tile.gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// Random sampling gives up after 200 tries and then returns null, so a list without any plain
	/// match object cannot spin forever.
	/// </summary>
	public static Tile GetRandomTile(List<Grid> containsList)
	{
		Grid grid = null;
		Tile tile = null;
		if (containsList == null || containsList.Count == 0)
		{
			return null;
		}
		int num = 0;
		while (true)
		{
			num++;
			if (num > 200)
			{
				break;
			}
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
	/// Picks a random idle, hittable match object of the given colour, or of any colour when
	/// sameColor is false. Excluded grids still use up tries, and after 200 failed tries null is
	/// returned.
	/// </summary>
	public static Tile GetRandomTileFromList(List<Grid> containsList, TileData.TileColor tileColor = TileData.TileColor.blue, List<Grid> exceptList = null, bool sameColor = true)
	{
		Grid grid = null;
		Tile tile = null;
		if (containsList == null || containsList.Count == 0)
		{
			return null;
		}
		int num = 0;
		while (true)
		{
			num++;
			if (num > 200)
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
	/// An empty real cell is taken at once. Otherwise the tile must be a plain idle colored gem. If
	/// all 200 tries fail, the last sampled grid may be returned, even an excluded one.
	/// </summary>
	public static Grid GetRandomGridFromList(List<Grid> containsList, List<Grid> exceptList = null)
	{
		Grid grid = null;
		Tile tile = null;
		if (containsList == null || containsList.Count == 0)
		{
			return null;
		}
		int num = 0;
		while (true)
		{
			num++;
			if (num > 200)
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
				grid = null;
			}
		}
		return grid;
	}
}
