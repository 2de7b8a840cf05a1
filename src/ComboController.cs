using UnityEngine;
using Spine.Unity;

public class ComboController
{
	static float timeCombo = 0.3f;

	/// <summary>
	/// Fires a booster on a grid: BREAKER its tile, COLUMN_BREAKER its column, ROW_BREAKER its row.
	/// Returns false, with time 0, when there is nothing to fire on.
	/// </summary>
	public static bool ActiveCombo(Booster.BoosterType type, Grid grid, SkeletonAnimation skeleton, out float time)
	{
		time = 0;
		if (grid == null || grid.gridData.gridType == GridData.GridType.NULL_GRID) {
			return false;
		}
		MapController mapController = GamePlayController.gamePlayController.mapController;
		switch (type) {
			case Booster.BoosterType.BREAKER:
				if (grid.GetTile() == null) {
					return false;
				}
				mapController.ExecuteTile(grid.GetTile(), grid, true);
				break;
			case Booster.BoosterType.COLUMN_BREAKER:
			case Booster.BoosterType.ROW_BREAKER:
				bool isColumn = type == Booster.BoosterType.COLUMN_BREAKER;
				foreach (Grid g in mapController.gridList) {
					bool inLine = isColumn ? g.gridPosition.Column == grid.gridPosition.Column : g.gridPosition.Row == grid.gridPosition.Row;
					if (inLine && g.GetTile() != null) {
						mapController.ExecuteTile(g.GetTile(), g, true);
					}
				}
				break;
		}
		time = timeCombo;
		return true;
	}
}
