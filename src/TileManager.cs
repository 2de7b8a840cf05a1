using UnityEngine;

public class TileManager : MonoBehaviour
{
	public MapController mapController;

	/// <summary>
	/// A new gem of a random colour of the level, for the spawner at spawnerGrid.
	/// </summary>
	public TileData GetTileData(Grid spawnerGrid)
	{
		TileData data = new TileData();
		data.tileType = TileData.TileType.match_object;
		data.tileModifierType = TileData.TileModifierType.NONE;

		string color = Contance.LIST_COLOR[Random.Range(0, Contance.LIST_COLOR.Count)].color;
		if (!System.Enum.TryParse(color, out data.tileColor))
		{
			VGDebug.LogError("Unknown tile colour: " + color);
		}
		return data;
	}
}
