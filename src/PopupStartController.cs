using UnityEngine;
using UnityEngine.UI;

public class PopupStartController : MonoBehaviour
{
	public Text numberItem1;
	public Text numberItem2;
	public Text numberItem3;

	void Awake()
	{
		// Counts are only read here; they are bought elsewhere, never granted by the game.
		numberItem1.text = PlayerPrefs.GetInt("numberitem1").ToString();
		numberItem2.text = PlayerPrefs.GetInt("numberitem2").ToString();
		numberItem3.text = PlayerPrefs.GetInt("numberitem3").ToString();
	}
}
