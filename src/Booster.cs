/*
 * A booster item the player drags onto the board. Its remaining count is saved in PlayerPrefs
 * under a key that depends on its type. While the item is selected, Update makes its sprite follow
 * the pointer and raycasts for the grid underneath. IsUsable reloads the count from storage and
 * disables the parent button. Activate applies the combo through ComboController, spends one use,
 * saves it and updates the popup, then schedules cleanup after the combo's wait time.
 * ShowTutorialCombo loops a hand animation toward a target grid for as long as the static
 * instructing flag stays true.
 */
using UnityEngine;
using System.Collections;
public class Booster : UsableItem {
    public enum BoosterPrice{
       BREAKER=50,
       COLUMN_BREAKER=100,
       ROW_BREAKER=100,
    }
    public enum BoosterType{
		BREAKER,COLUMN_BREAKER,ROW_BREAKER
	}
	public PopupStartController popupStartController;
	/// <summary>
	/// Tutorial timing base: each cycle moves for 8/15 ≈ 0.53 s and then pauses for 8/5 = 1.6 s, so
	/// one hand loop takes about 2.13 s.
	/// </summary>
	static float timeMoveHand=8f;
	/// <summary>
	/// Tutorial depths: the target gem is lifted from -0.2 to -1 while it is shown, the moving copy
	/// sits at -3 and the hand at -4, the smallest z of the four.
	/// </summary>
	static float zGemBasePos=-0.2f;
	static float zGemPos=-1;
	static float zMoveItemPos=-3;
	static float zHandPos=-4;
	private Transform originTranform;
	public BoosterType type;
	public GameObject hand;
	/// <summary>
	/// Static, so a single flag controls the tutorial loop of every booster; Awake resets it, and
	/// HandleInstruct keeps looping while it stays true.
	/// </summary>
	public static bool instructing=false;
	private GameObject dest;
	void Awake()
	{
		originTranform=transform;
		instructing=false;
		UpdateDisplay();
		// Each type reads its own saved count: BREAKER uses numberitem3, COLUMN_BREAKER
		// numberitem2 and ROW_BREAKER numberitem1. A missing key yields 0.
		if(type==BoosterType.BREAKER)
		{
			this.counter=PlayerPrefs.GetInt("numberitem3");

		}
		if(type==BoosterType.COLUMN_BREAKER)
		{
            this.counter=PlayerPrefs.GetInt("numberitem2");

		}
		if(type==BoosterType.ROW_BREAKER)
		{
            this.counter=PlayerPrefs.GetInt("numberitem1");

		}
		UpdateDisplay();
        // The parent button starts disabled, and OnFailedToUse enables it again.
        this.gameObject.GetComponentInParent<UnityEngine.UI.Button>().enabled = false;
	}

	void Update () {
		if(isSelected) 
		{
			// touch follow move
			Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			mousePos.z = 0;
			// The grid lookup reruns only when the pointer has moved; z is zeroed first so a depth
			// difference never counts as movement.
			if(mousePos != this.lastPosition)
			{
				itemSprite.transform.position = mousePos;
				this.lastPosition = mousePos;
				this.selectedGrid = GetCurrentGrid();
			}
		} 
	}
	public override bool IsUsable()
	{
		if (type == BoosterType.BREAKER) {
			counter=PlayerPrefs.GetInt("numberitem3");
		}
		if (type == BoosterType.COLUMN_BREAKER) {
			counter=PlayerPrefs.GetInt("numberitem2");
		}
		if (type == BoosterType.ROW_BREAKER) {
            counter = PlayerPrefs.GetInt("numberitem1");

		}
		// Only a count of exactly zero blocks use. When use is allowed, the parent button is
		// disabled while the booster is in play.
		if (counter == 0)
			return false;
        this.gameObject.GetComponentInParent<UnityEngine.UI.Button>().enabled = false;
		return true;
	}
	public override void OnFailedToUse()
	{
        this.gameObject.GetComponentInParent<UnityEngine.UI.Button>().enabled = true;
	}
	public override bool Activate(Grid grid = null)
	{
		bool result=ComboController.ActiveCombo(this.type,grid,skeleton,out float timeWait);
		if(result==true)
		{
			GamePlayController.gamePlayController.gameInterceptorCount++;
			// The count drops only when it is positive, so it never goes below zero here. For
			// example, 2 becomes 1, is written under the type's key, shown in the popup and
			// flushed with PlayerPrefs.Save.
			if(counter>0)
			{
				Debug.Log(counter);
				counter=counter-1;
				if(type==BoosterType.BREAKER)
				{
					
					PlayerPrefs.SetInt("numberitem3",counter);
					popupStartController.numberItem3.text=counter.ToString();
				}
				if(type==BoosterType.COLUMN_BREAKER)
				{
					PlayerPrefs.SetInt("numberitem2",counter);
					popupStartController.numberItem2.text=counter.ToString();

				}
				if(type==BoosterType.ROW_BREAKER)
				{
					PlayerPrefs.SetInt("numberitem1",counter);
					popupStartController.numberItem1.text=counter.ToString();

				}
				PlayerPrefs.Save();

			}
			if(fillerType!=FillerType.VALUE)
			{
				filler = 0;
			}
			UpdateDisplay();
			GamePlayController.gamePlayController.mapController.HideHelp();
			GamePlayController.gamePlayController.helpDelay=10f;

		}
		// The delayed cleanup runs after timeWait whether or not the combo succeeded. It returns
		// the sprite, restarts processing and lowers the interceptor count raised above, guarded
		// so the count never goes below zero.
		LeanTween.delayedCall(timeWait,delegate()
			{
				MoveSpriteBackToRoot();

				GamePlayController.gamePlayController.mapController.StartProcessingPhase(false);
				// start cho phep drop item xuong
				GamePlayController.gamePlayController.dropFlag=true;
				// ket thuc
				if(GamePlayController.gamePlayController.gameInterceptorCount>0)
				GamePlayController.gamePlayController.gameInterceptorCount--;
			});
		return result;
	}
	
	private Grid GetCurrentGrid()
	{
		Vector2 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		hit = Physics2D.Raycast(p, Vector2.zero, float.PositiveInfinity, touchInputMask);
		// A zero-direction ray hits whatever collider lies under the pointer. The result is null
		// if nothing is hit or if the hit object has no Grid.
		if(hit || hit.collider != null)
		{
			// check move to 
			GameObject tile = hit.transform.gameObject;
			
			return tile.GetComponent<Grid>();
		}
		return null;
	}
	public override void MoveSpriteBackToRoot()
	{
		LeanTween.cancel(itemSprite.gameObject);
		itemSprite.localPosition=Vector3.zero;
	}
	public override void ShowTutorialCombo(Grid grid)
	{
        // A copy of the item sprite is animated, not the sprite itself, so the real item stays
        // where it is.
        GameObject objMove=Instantiate(itemSprite.gameObject,itemSprite.position,Quaternion.identity);
		Vector3 point=new Vector3(itemSprite.position.x,itemSprite.position.y,zMoveItemPos);
		objMove.transform.SetParent(itemSprite.parent);
		objMove.transform.position=point;
		objMove.transform.localScale=itemSprite.localScale;
		hand.transform.position=new Vector3(point.x,point.y,zHandPos);
		hand.SetActive(true);
		instructing=true;
		StartCoroutine(HandleInstruct(objMove,point,grid));
	}
	IEnumerator HandleInstruct(GameObject obj,Vector3 source,Grid grid)
	{
		// The flag is checked only at the top of each cycle, so clearing it ends the loop after
		// the current cycle. With a null grid, the copy moves toward the world origin.
		while(instructing==true)
		{
			obj.SetActive(true);
			hand.SetActive(true);
			Vector3 dest=new Vector3(0,0,zMoveItemPos);
			if(grid!=null)
			{
				dest=grid.GetTile().gameObject.transform.position;
				dest=new Vector3(dest.x,dest.y,zMoveItemPos);
				grid.GetTile().gameObject.transform.localPosition=new Vector3(grid.GetTile().gameObject.transform.localPosition.x,grid.GetTile().gameObject.transform.localPosition.y,zGemPos);
			}
			LeanTween.move(obj,dest,timeMoveHand/15);
			LeanTween.move(hand,new Vector3(dest.x,dest.y,zHandPos),timeMoveHand/15);
		
			yield return new WaitForSeconds(timeMoveHand/15);
			obj.SetActive(false);
			hand.SetActive(false);
			obj.transform.position=source;
			hand.transform.position=new Vector3(source.x,source.y,zHandPos);
			yield return new WaitForSeconds(timeMoveHand/5);
		}
		// After the loop, the copy is destroyed and the target gem goes back to its rest depth.
		Destroy(obj);
		hand.SetActive(false);
		if(grid!=null)
		{
			grid.GetTile().gameObject.transform.localPosition=new Vector3(grid.GetTile().gameObject.transform.localPosition.x,grid.GetTile().gameObject.transform.localPosition.y,zGemBasePos);
		}
		yield return null;
	}
}
