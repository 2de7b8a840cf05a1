using UnityEngine;

public class CombineBooster
{
	/// <summary>
	/// Two colourless specials swapped together: the given tiles (either may be null) and then
	/// every tile on the board are executed as a blast.
	/// </summary>
	public static void MagicXMagic(MapController mapController, Tile tile1, Tile tile2)
	{
		if (tile1 != null) {
			mapController.ExecuteTile(tile1, tile1.grid, true);
		}
		if (tile2 != null) {
			mapController.ExecuteTile(tile2, tile2.grid, true);
		}
		foreach (Grid grid in mapController.gridList) {
			if (grid.GetTile() != null) {
				mapController.ExecuteTile(grid.GetTile(), grid, true);
			}
		}
	}
}
