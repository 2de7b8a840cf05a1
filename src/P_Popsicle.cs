/*
 * Popsicle placement: width columns and height rows counted from (row, col).
 */
using System;

[Serializable]
public class P_Popsicle
{
	public int row;
	public int col;
	public int width;
	public int height;
}
