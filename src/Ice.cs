using UnityEngine;

public class Ice
{
	/// <summary>
	/// An ice layer off the grid; with none left the grid is plain.
	/// </summary>
	public static void UpdateGraphic(Grid grid)
	{
		GamePlayController.gamePlayController.effectControll.CreateEffectDynamic(grid);
		grid.gridData.gridDynamicData--;

		if (grid.gridData.gridDynamicData <= 0)
		{
			grid.gridData.gridDynamicType = GridData.GridDynamicType.NORMAL_GRID;
			grid.dynamicRender.sprite = null;
		}
		else
		{
			GamePlayController.gamePlayController.mapController.gridSpawner.SetGridProperties(grid, grid.gridData);
		}
	}
}
