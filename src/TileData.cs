/*
 * Plain serializable record of one board tile; TileManager matches colour strings to TileColor
 * names exactly with Enum.TryParse, so renaming a colour value breaks that lookup.
 */
using System;

[Serializable]
public class TileData
{
	public enum TileType
	{
		match_object, row_breaker, column_breaker, bomb_breaker, x_breaker, rainbow, magnet, x_rainbow,
		bomb_rainbow, sugar, bee, ice_cube, muffin, cow, fountain, coconut_1, coconut_2, yogurt_cup, yogurt,
	}

	public enum TileModifierType
	{
		NONE, ice_cage, watermelon_O, watermelon_I, color,
	}

	public enum TileColor
	{
		blue, red, green, yellow, purple, orange,
	}

	public TileType tileType;
	public TileModifierType tileModifierType;
	public TileColor tileColor;
	// Layers, level or count, by tile type.
	public int data;
}
