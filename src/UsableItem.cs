/*
 * Base for a draggable booster item. A press selects the item only when the subclass's IsUsable
 * allows it, and otherwise calls OnFailedToUse. Releasing a selected item calls Activate on
 * selectedGrid when that field is non-null, and MoveSpriteBackToRoot when it is null. The release
 * then clears selectedGrid. UpdateDisplay writes counter into counterText when a Text is attached.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public abstract class UsableItem : MonoBehaviour
{
	public enum FillerType
	{
		VALUE, PERCENT
	}

	public int counter = 0;
	public float filler = 0;
	public FillerType fillerType = FillerType.VALUE;
	public bool isSelected = false;
	public Vector3 lastPosition;
	public Transform itemSprite;
	public Grid selectedGrid;
	public RaycastHit2D hit;
	public LayerMask touchInputMask;
	public SkeletonAnimation skeleton;
	public Text counterText;

	public void UpdateDisplay()
	{
		if (counterText != null) {
			counterText.text = counter.ToString();
		}
	}

	public void OnMouseDown()
	{
		if (IsUsable()) {
			isSelected = true;
			// Unlike any pointer position, so the next Update moves the sprite to the pointer.
			lastPosition = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		}
		else {
			OnFailedToUse();
		}
	}

	public void OnMouseUp()
	{
		if (!isSelected) {
			return;
		}
		isSelected = false;
		// Activate's return value is not used here; selectedGrid is cleared on either path.
		if (selectedGrid != null) {
			Activate(selectedGrid);
		}
		else {
			MoveSpriteBackToRoot();
		}
		selectedGrid = null;
	}

	public abstract bool IsUsable();
	public abstract void OnFailedToUse();
	public abstract bool Activate(Grid grid = null);
	public abstract void MoveSpriteBackToRoot();
	public abstract void ShowTutorialCombo(Grid grid);
}
