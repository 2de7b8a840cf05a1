/*
 * Adds points to the score and shows it, then recounts stars from scratch.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarCounter : MonoBehaviour
{
	public int score = 0;
	public int stars = 0;
	// Scores that give one, two and three stars.
	public int[] starPoints = new int[] { 1000, 3000, 6000 };
	public Text scoreText;

	public void CountStar(int points)
	{
		score += points;
		if (scoreText != null)
		{
			scoreText.text = score.ToString();
		}

		stars = 0;
		// Each threshold reached adds one star; for example, a score of 3500 reaches the first two
		// of the defaults and gives 2.
		for (int i = 0; i < starPoints.Length; i++)
		{
			if (score >= starPoints[i])
			{
				stars++;
			}
		}
	}
}
