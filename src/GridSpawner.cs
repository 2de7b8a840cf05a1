/*
 * Makes board cells and their fittings from prefabs. CreateGrid places a copy at world (column,
 * row) under a parent and gives it its position and an empty neighbour list; SetGridProperties
 * then applies GridData and picks the cell, spawner and overlay sprites. The Create methods for
 * borders, conveyors, portals and popsicles each instantiate their prefab, set it up and attach it
 * through one of the grid's setters. Every prefab and sprite field has to be filled before these
 * run, and borderSprite is indexed by the border type's integer value.
 */
using UnityEngine;

public class GridSpawner : MonoBehaviour
{
	public MapController mapController;
	public Grid gridPrefab;
	public Border borderPrefab;
	public Conveyor conveyorPrefab;
	public Portal portalPrefab;
	public Popsicle popsiclePrefab;

	public Sprite gridSprite;
	public Sprite spawnerSprite;
	public Sprite portalInSprite;
	public Sprite portalOutSprite;
	public Sprite[] crackerSprite;
	public Sprite honeySprite;
	public Sprite[] iceSprite;
	// Indexed by BorderData.BorderType.
	public Sprite[] borderSprite;
	public Sprite conveyorLineSprite;
	public Sprite conveyorCornerSprite;
	public Sprite popsicleSprite;

	public Grid CreateGrid(int row, int column, Transform parent)
	{
		// World x is the column and world y the row, one unit apart; SetParent keeps that world
		// position.
		Grid grid = Instantiate(gridPrefab, new Vector3(column, row, 0), Quaternion.identity);
		grid.name = "Grid_" + row + "_" + column;
		grid.transform.SetParent(parent);
		grid.SetGridPosition(new GridPosition(row, column));
		// Holds Grid.DIR_NUM nulls, one slot per direction, so it can be indexed by direction
		// before any neighbour is linked.
		grid.connectedList = new System.Collections.Generic.List<Grid>(new Grid[Grid.DIR_NUM]);
		return grid;
	}

	/// <summary>
	/// Applies the cell data and draws its layers: the cell, a spawner mark, and the dynamic overlay
	/// by the layers it has left.
	/// </summary>
	public void SetGridProperties(Grid grid, GridData data)
	{
		grid.SetGridData(data);
		if (data.gridType == GridData.GridType.NULL_GRID)
		{
			// A NULL_GRID hides all three renders and gets no sprites.
			grid.SetMainRender((Sprite)null, false);
			grid.SetStaticRender((Sprite)null, false);
			grid.SetDynamicRender((Sprite)null, false);
			return;
		}
		grid.SetMainRender(gridSprite);

		if (data.gridStaticType == GridData.GridStaticType.SPAWNER_GRID)
		{
			grid.SetStaticRender(spawnerSprite);
		}
		else
		{
			grid.SetStaticRender((Sprite)null, false);
		}

		// gridDynamicData counts layers left: 0 and 1 both pick sprite 0, 3 picks sprite 2, and
		// any count past the array clamps to the last sprite, so 7 on five sprites picks index 4.
		int layer = Mathf.Max(data.gridDynamicData, 1) - 1;
		switch (data.gridDynamicType)
		{
		case GridData.GridDynamicType.CRACKER_GRID:
			grid.SetDynamicRender(crackerSprite[Mathf.Min(layer, crackerSprite.Length - 1)]);
			break;
		case GridData.GridDynamicType.HONEY_GRID:
			grid.SetDynamicRender(honeySprite);
			break;
		case GridData.GridDynamicType.ICE_GRID:
			grid.SetDynamicRender(iceSprite[Mathf.Min(layer, iceSprite.Length - 1)]);
			break;
		default:
			grid.SetDynamicRender((Sprite)null, false);
			break;
		}
	}

	public Border CreateBorder(Grid grid, BorderData.BorderType type)
	{
		Border border = Instantiate(borderPrefab);
		grid.SetBorder(border);
		// borderSprite must have an entry for every BorderType value, or this index throws.
		border.SetProperties(type, borderSprite[(int)type]);
		return border;
	}

	public Conveyor CreateConveyor(Grid grid, Conveyor.ConveyorDirection direction)
	{
		Conveyor conveyor = Instantiate(conveyorPrefab);
		conveyor.SetConveyorDirection(direction);
		grid.hasConveyor = true;
		grid.SetConveyor(conveyor);
		return conveyor;
	}

	public Portal CreatePortal(Grid grid, Portal.PortalType type)
	{
		Portal portal = Instantiate(portalPrefab);
		portal.portalType = type;
		portal.grid = grid;
		portal.render.sprite = type == Portal.PortalType.INLET ? portalInSprite : portalOutSprite;
		// Making a portal also marks the cell's static type as PORTAL_GRID.
		grid.gridData.gridStaticType = GridData.GridStaticType.PORTAL_GRID;
		grid.SetPortal(portal);
		return portal;
	}

	public Popsicle CreatePopsicle(Grid grid, int width, int height)
	{
		Popsicle popsicle = Instantiate(popsiclePrefab);
		popsicle.width = width;
		popsicle.height = height;
		popsicle.render.sprite = popsicleSprite;
		grid.SetPopsicle(popsicle);
		// Offset by half of one less than its size from the grid's point: a 2x3 popsicle gets
		// (0.5, 1).
		popsicle.transform.localPosition = new Vector3((width - 1) * 0.5f, (height - 1) * 0.5f, 0);
		return popsicle;
	}
}
