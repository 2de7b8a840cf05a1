using System.Collections.Generic;

public class GameConstants
{
	public static readonly float SQRT2 = 1.41421356f;

	public static readonly List<Grid.Direction> DIRECTIONS_SWAPPABLE = new List<Grid.Direction> {
		Grid.Direction.TOP, Grid.Direction.BOTTOM, Grid.Direction.LEFT, Grid.Direction.RIGHT
	};

	// One direction per axis: every user also walks the opposite one.
	public static readonly List<Grid.Direction> DIRECTIONS_CHECK_MATCHABLE3 = new List<Grid.Direction> {
		Grid.Direction.RIGHT, Grid.Direction.TOP
	};

	// The square above-right of a cell.
	public static readonly List<Grid.Direction> DIRECTIONS_CHECK_MATCHABLE_2X2 = new List<Grid.Direction> {
		Grid.Direction.RIGHT, Grid.Direction.TOP, Grid.Direction.TOP_RIGHT
	};

	// The four squares that hold a cell, each as its three other cells.
	public static readonly List<Grid.Direction>[] CORNER_ARRAY = new List<Grid.Direction>[] {
		new List<Grid.Direction> { Grid.Direction.RIGHT, Grid.Direction.TOP, Grid.Direction.TOP_RIGHT },
		new List<Grid.Direction> { Grid.Direction.LEFT, Grid.Direction.TOP, Grid.Direction.TOP_LEFT },
		new List<Grid.Direction> { Grid.Direction.LEFT, Grid.Direction.BOTTOM, Grid.Direction.BOTTOM_LEFT },
		new List<Grid.Direction> { Grid.Direction.RIGHT, Grid.Direction.BOTTOM, Grid.Direction.BOTTOM_RIGHT },
	};

	public static readonly List<Grid.Direction> DIRECTIONS_TILE_CLEAR_AFFECTING = new List<Grid.Direction> {
		Grid.Direction.TOP, Grid.Direction.BOTTOM, Grid.Direction.LEFT, Grid.Direction.RIGHT
	};
}
