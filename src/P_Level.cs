/*
 * Serializable level description read by MapController.CreateMap. It gives board size, colours,
 * cell overrides, tiles, portals, conveyors and popsicles; every list starts empty rather than
 * null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class P_Level
{
	public int width;
	public int height;
	public int moves;
	public List<P_Color> colors = new List<P_Color>();
	public List<P_Grid> grids = new List<P_Grid>();
	public List<P_Object> objects = new List<P_Object>();
	public List<P_Portal> portals = new List<P_Portal>();
	public List<P_Conveyor> conveyors = new List<P_Conveyor>();
	public List<P_Popsicle> popsicles = new List<P_Popsicle>();
}
