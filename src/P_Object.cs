using System;

/// <summary>
/// One tile of a level file. color_Object is a colour name, "any" (or empty) for a fresh random
/// colour, or "random…" for one colour bound per level.
/// </summary>
[Serializable]
public class P_Object
{
	public int row_Object;
	public int col_Object;
	public string type_Object;
	public string modifierType_Object;
	public string color_Object;
	public int data_Object;
}
