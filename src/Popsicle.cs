/*
 * Popsicle on the board, with the grids it covers and whether it was collected.
 */
using System.Collections.Generic;
using UnityEngine;

public class Popsicle : MonoBehaviour
{
	public List<Grid> grids = new List<Grid>();
	public SpriteRenderer render;
	public int width = 1;
	public int height = 1;
	public bool isCollected = false;
}
