/*
 * Sound player reached through the static sound field. Each method plays one clip as a one-shot on
 * the shared source, so the sounds can overlap.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
	public static SoundController sound;
	public AudioSource audioSource;
	public AudioClip swapClip;
	public AudioClip wrongSwapClip;
	public AudioClip dropClip;

	void Awake()
	{
		sound = this;
	}

	public void Swap_Move()
	{
		audioSource.PlayOneShot(swapClip);
	}

	public void WrongSwap()
	{
		audioSource.PlayOneShot(wrongSwapClip);
	}

	public void dropSoundPlay()
	{
		audioSource.PlayOneShot(dropClip);
	}
}
