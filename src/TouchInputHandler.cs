using UnityEngine;

public class TouchInputHandler : MonoBehaviour
{
	public LayerMask touchInputMask;
	public IGameInputControl gameInputControl;

	// The grid object last sent to the input control during the current press.
	GameObject lastObject;

	void Update()
	{
		if (gameInputControl == null) {
			return;
		}
		Vector2 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		RaycastHit2D hit = Physics2D.Raycast(p, Vector2.zero, float.PositiveInfinity, touchInputMask);
		GameObject obj = hit.collider != null ? hit.transform.gameObject : null;

		if (Input.GetMouseButtonDown(0)) {
			lastObject = obj;
			if (obj != null) {
				gameInputControl.UpdateInput(p, obj, GameEnum.InputState.BEGIN);
			}
		}
		else if (Input.GetMouseButtonUp(0)) {
			if (obj == null) {
				obj = lastObject;
			}
			if (obj != null) {
				gameInputControl.UpdateInput(p, obj, GameEnum.InputState.END);
			}
			lastObject = null;
		}
		else if (Input.GetMouseButton(0)) {
			// Only a drag that began on a grid moves on to the next one.
			if (obj != null && lastObject != null && obj != lastObject) {
				lastObject = obj;
				gameInputControl.UpdateInput(p, obj, GameEnum.InputState.MOVE);
			}
		}
	}
}
