using UnityEngine;

public class EffectController : MonoBehaviour
{
	public GameObject dynamicEffect;
	public float effectTime = 0.5f;

	/// <summary>
	/// A cell layer's effect (cracker, honey, ice, popsicle), gone once played.
	/// </summary>
	public void CreateEffectDynamic(Grid grid)
	{
		GameObject effect = Instantiate(dynamicEffect, grid.transform.position, Quaternion.identity);
		Destroy(effect, effectTime);
	}
}
