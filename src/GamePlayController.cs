/*
 * Loads the level named by Contance.NUMBER_LEVEL from Resources as JSON, sets the static move
 * count and its display, and hands the level to the map; when the file is missing it logs and
 * builds nothing. Awake publishes this instance through a static field that other code reads.
 * Update counts helpDelay down only while help is on and the map is neither processing, swapping
 * nor showing help, then asks the map for a hint.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePlayController : MonoBehaviour
{
	public static GamePlayController gamePlayController;

	public MapController mapController;
	public EffectController effectControll;
	public PopsicleController popsicleControll;
	public GameObject introduce;
	public Text moveText;

	public int gameInterceptorCount = 0;
	public float helpDelay = 5f;
	// False while a booster holds the drops.
	public bool dropFlag = true;
	public bool executeFlag = false;
	public bool isTurnHelp = true;
	public bool noAnyMove = false;

	// Grids of the tutorial's first match on level 0.
	static readonly int[] TUTORIAL_GRIDS = new int[] { 2, 3, 4, 9, 10, 11 };

	void Awake()
	{
		gamePlayController = this;
	}

	void Start()
	{
		TextAsset levelFile = Resources.Load<TextAsset>("Levels/level_" + Contance.NUMBER_LEVEL);
		if (levelFile == null)
		{
			VGDebug.LogError("Level " + Contance.NUMBER_LEVEL + " not found");
			return;
		}
		P_Level level = JsonUtility.FromJson<P_Level>(levelFile.text);
		GameManager.limitType = LIMIT.MOVES;
		GameManager.MOVE = level.moves;
		GameManager.SPAW_TIME = 0;
		UpdateMoveDisplay();
		mapController.CreateMap(level);

		if (Contance.NUMBER_LEVEL == 0)
		{
			introduce.SetActive(true);
			foreach (int index in TUTORIAL_GRIDS)
			{
				// Moving these six cells to the Tutorial layer and switching the touch mask to it
				// leaves only them touchable.
				mapController.gridList[index].gameObject.layer = LayerMask.NameToLayer("Tutorial");
			}
			mapController.touchInputHandler.touchInputMask = LayerMask.GetMask("Tutorial");
			isTurnHelp = false;
		}
	}

	void Update()
	{
		if (!isTurnHelp || mapController.isProcessing || mapController.isSwapping || mapController.isShowingHelp)
		{
			return;
		}
		helpDelay -= Time.deltaTime;
		if (helpDelay <= 0)
		{
			mapController.ShowHelp();
		}
	}

	public void UpdateMoveDisplay()
	{
		if (moveText != null)
		{
			moveText.text = GameManager.MOVE.ToString();
		}
	}

	public void OnTileFinishedMoving()
	{
		mapController.OnTileFinishedMoving();
	}
}
