/*
 * Static game-wide settings: level to load, board size, colour list.
 */
using System.Collections.Generic;

public class Contance
{
	public static int NUMBER_LEVEL = 1;
	public static int width = 8;
	public static int height = 9;
	public static List<P_Color> LIST_COLOR = new List<P_Color>();
}
