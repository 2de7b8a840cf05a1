/*
 * Tracks the board's popsicles and counts the ones collected. HandlePopsicle collects each
 * uncollected popsicle once none of its grids is an ice grid: it frees the grids, plays an effect
 * and destroys the object.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopsicleController : MonoBehaviour
{
	public List<Popsicle> popsicles = new List<Popsicle>();
	public int collected = 0;

	/// <summary>
	/// Collects every popsicle with no ice left over any of its grids.
	/// </summary>
	public void HandlePopsicle()
	{
		for (int i = 0; i < popsicles.Count; i++)
		{
			Popsicle popsicle = popsicles[i];
			// Null entries and popsicles already collected are skipped, so each popsicle is
			// counted once.
			if (popsicle == null || popsicle.isCollected)
			{
				continue;
			}

			bool hasIce = false;
			for (int j = 0; j < popsicle.grids.Count; j++)
			{
				if (popsicle.grids[j].gridData.gridDynamicType == GridData.GridDynamicType.ICE_GRID)
				{
					hasIce = true;
					break;
				}
			}
			if (hasIce)
			{
				continue;
			}

			popsicle.isCollected = true;
			collected++;
			for (int j = 0; j < popsicle.grids.Count; j++)
			{
				popsicle.grids[j].hasPopsicle = false;
			}
			if (popsicle.grids.Count > 0)
			{
				// The effect plays on the first covered grid only.
				GamePlayController.gamePlayController.effectControll.CreateEffectDynamic(popsicle.grids[0]);
			}
			Destroy(popsicle.gameObject);
		}
	}
}
