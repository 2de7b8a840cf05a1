/*
 * Forwards error messages unchanged to Unity's Debug.LogError.
 */
using UnityEngine;

public class VGDebug
{
	public static void LogError(string message)
	{
		Debug.LogError(message);
	}
}
