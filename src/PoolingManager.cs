using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cleared tiles are parked (inactive) under this object and handed out again to the spawner.
/// A tile waits where it is parked until the spawner moves it, so this object sits off the board.
/// </summary>
public class PoolingManager : MonoBehaviour
{
	public static PoolingManager poolingManager;
	public TileSpawner tileSpawner;
	public List<Tile> pooledTiles = new List<Tile>();

	void Awake()
	{
		poolingManager = this;
	}

	public Tile GetTile()
	{
		Tile tile;
		if (pooledTiles.Count > 0)
		{
			tile = pooledTiles[pooledTiles.Count - 1];
			pooledTiles.RemoveAt(pooledTiles.Count - 1);
			tile.gameObject.SetActive(true);
		}
		else
		{
			tile = tileSpawner.CreateNewTile();
			tile.transform.position = transform.position;
		}

		tile.transform.SetParent(null);
		tile.transform.localScale = Vector3.one;

		tile.moveAction = null;
		tile.isMoving = false;
		tile.isOnClearingProcess = false;
		tile.isTransforming = false;
		tile.isMatch = false;
		tile.combinedTarget = null;

		return tile;
	}

	public void ReturnTile(Tile tile)
	{
		// Moves, bounces and delayed calls of its last life must not reach it in the next one.
		LeanTween.cancel(tile.gameObject);

		tile.grid = null;
		tile.transform.SetParent(transform);
		tile.transform.localPosition = Vector3.zero;
		tile.gameObject.SetActive(false);

		if (!pooledTiles.Contains(tile))
		{
			pooledTiles.Add(tile);
		}
	}
}
