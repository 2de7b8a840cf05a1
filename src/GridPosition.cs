/*
 * A cell's row and column; the two-argument constructor takes row first.
 */
using System;

[Serializable]
public class GridPosition
{
	public int Row;
	public int Column;

	public GridPosition() {}

	public GridPosition(int row, int column)
	{
		Row = row;
		Column = column;
	}
}
