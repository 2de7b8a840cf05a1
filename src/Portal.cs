/*
 * Portal on a grid, with its type and a link to its matching portal.
 */
using UnityEngine;

public class Portal : MonoBehaviour
{
	public enum PortalType
	{
		INLET, OUTLET
	}

	public PortalType portalType;
	public Portal portalMatched;
	public Grid grid;
	public SpriteRenderer render;
}
