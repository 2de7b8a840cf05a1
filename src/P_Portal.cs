/*
 * Portal entry: an inlet cell and an outlet cell, linked both ways on load.
 */
using System;

[Serializable]
public class P_Portal
{
	public int inRow;
	public int inCol;
	public int outRow;
	public int outCol;
}
