/*
 * Contract for a touch handler: it receives pointer position, touched object and input state, and
 * can drop any input in progress.
 */
using UnityEngine;

public interface IGameInputControl
{
	void UpdateInput(Vector2 pos, GameObject obj, GameEnum.InputState inState);
	void DisposeInput();
}
