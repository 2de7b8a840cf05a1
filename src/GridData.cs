/*
 * Cell state: whether it exists, its static kind (plain, spawner, portal), its dynamic overlay and
 * that overlay's remaining layer count.
 */
using System;

[Serializable]
public class GridData
{
	public enum GridType
	{
		NULL_GRID,
		NORMAL_GRID,
		/// <summary>
		/// NORMAL and MATCH_GRID share NORMAL_GRID's value, so all three compare equal.
		/// </summary>
		NORMAL = NORMAL_GRID,
		MATCH_GRID = NORMAL_GRID,
	}

	public enum GridStaticType
	{
		NORMAL_GRID,
		SPAWNER_GRID,
		PORTAL_GRID,
	}

	public enum GridDynamicType
	{
		NORMAL_GRID,
		CRACKER_GRID,
		HONEY_GRID,
		ICE_GRID,
	}

	public GridType gridType = GridType.NORMAL_GRID;
	public GridStaticType gridStaticType = GridStaticType.NORMAL_GRID;
	public GridDynamicType gridDynamicType = GridDynamicType.NORMAL_GRID;
	// Layers left on the dynamic overlay (cracker, ice).
	public int gridDynamicData = 0;

	public void SetGridData(GridType type, GridStaticType staticType, GridDynamicType dynamicType)
	{
		gridType = type;
		gridStaticType = staticType;
		gridDynamicType = dynamicType;
	}
}
