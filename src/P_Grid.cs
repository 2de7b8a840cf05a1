using System;

/// <summary>
/// A cell of a level file that is not a plain one; types are the GridData enum names.
/// </summary>
[Serializable]
public class P_Grid
{
	public int row;
	public int col;
	public string type;
	public string staticType;
	public string dynamicType;
	public int dynamicData;
}
