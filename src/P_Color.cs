/*
 * Colour entry of a level file; each name joins the spawner's random colour list.
 */
using System;

[Serializable]
public class P_Color
{
	public string color;
}
