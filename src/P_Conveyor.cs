/*
 * Conveyor cell of a level file; an empty or unknown direction loads as RIGHT.
 */
using System;

[Serializable]
public class P_Conveyor
{
	public int row;
	public int col;
	public string direction;
}
