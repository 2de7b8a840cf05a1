using UnityEngine;

/// <summary>
/// The colour candy's slots: one a colour, lit when a tile of that colour clears next to it.
/// </summary>
public class sugarColor : MonoBehaviour
{
	public string[] colors;
	public SpriteRenderer[] slots;

	/// <summary>
	/// Lights the colour's slot. False when the colour is not one of this candy's or is lit already.
	/// </summary>
	public bool SetandShow(string color)
	{
		if (color == null)
		{
			return false;
		}

		int index = System.Array.IndexOf(colors, color);
		if (index < 0 || slots[index].enabled)
		{
			return false;
		}

		slots[index].enabled = true;
		return true;
	}
}
