using UnityEngine;

/// <summary>
/// Puts gems of chosen colours on a built scene, through the tiles' own data and display.
/// </summary>
public static class Board
{
	const string COLORS = "brgypo";

	public static Scene Level1()
	{
		Scene scene = SceneBuilder.Build(1, 3);
		scene.RunUntilIdle();
		Calm(scene);
		return scene;
	}

	// Level 2 idle with its gems recoloured so that nothing matches.
	public static Scene Level2()
	{
		Scene scene = SceneBuilder.Build(2, 7);
		scene.RunUntilIdle();
		Calm(scene);
		return scene;
	}

	// Colours (column + 2 * row) mod 5 make no line of three and no 2x2 anywhere.
	public static void Calm(Scene scene)
	{
		foreach (Grid grid in scene.mapController.gridList)
		{
			if (grid.GetTile() != null && grid.GetTile().tileData.tileType == TileData.TileType.match_object)
			{
				Set(grid.GetTile(), (TileData.TileColor)((grid.gridPosition.Column + 2 * grid.gridPosition.Row) % 5));
			}
		}
	}

	/// <summary>
	/// rows[0] is the top row given; each letter (b r g y p o) a gem at that column, '.' leaves it.
	/// </summary>
	public static void Paint(Scene scene, int topRow, params string[] rows)
	{
		for (int i = 0; i < rows.Length; i++)
		{
			for (int column = 0; column < rows[i].Length; column++)
			{
				int color = COLORS.IndexOf(rows[i][column]);
				if (color >= 0)
				{
					Tile tile = scene.TileAt(column, topRow - i);
					tile.tileData.tileType = TileData.TileType.match_object;
					Set(tile, (TileData.TileColor)color);
				}
			}
		}
	}

	public static void Set(Tile tile, TileData.TileColor color, TileData.TileType type = TileData.TileType.match_object)
	{
		tile.tileData.tileType = type;
		tile.tileData.tileColor = color;
		tile.SetTileData(tile.tileData);
		tile.UpdateTileDisplay();
	}
}
