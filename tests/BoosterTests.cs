/*
 * Drives the boosters through the scene's pointer input: a booster is held, dragged to a cell and
 * released, and the tests check what that spends, clears and shows. Stored counts live in
 * PlayerPrefs under keys such as numberitem1, which PlayerLoop.Reset keeps, so each test deletes
 * them first and sets only the ones it needs. The last two tests cover the booster's hand demo,
 * timed in loop steps, and the cow character's animation state.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BoosterTests
{
	const Booster.BoosterType ROW = Booster.BoosterType.ROW_BREAKER;

	static bool ButtonEnabled(Booster booster)
	{
		// The Button sits on the booster or one of its parents; its enabled flag is what the test
		// reads as availability.
		return booster.GetComponentInParent<Button>().enabled;
	}

	[Fact]
	public void BoosterAtZeroIsRefused()
	{
		PlayerPrefs.DeleteAll();
		Scene scene = Board.Level1();
		string board = scene.PrintBoard();
		// With no row breakers stored, the button starts disabled.
		Assert.False(ButtonEnabled(scene.Booster(ROW)));

		scene.DragBooster(ROW, 3, 3);
		scene.RunUntilIdle();

		// After the refused drag the button reads enabled, while the board text still matches the
		// earlier printout and the count shows 0.
		Assert.True(ButtonEnabled(scene.Booster(ROW)));
		Assert.Equal(board, scene.PrintBoard());
		Assert.Equal("0", scene.popupStartController.numberItem1.text);
	}

	[Fact]
	public void RowBreakerClearsTheRowAndSpendsOne()
	{
		PlayerPrefs.DeleteAll();
		// Two row breakers are stored, so one drag leaves 1 in storage, in the popup and on the
		// booster's counter.
		PlayerPrefs.SetInt("numberitem1", 2);
		Scene scene = Board.Level1();
		int moves = GameManager.MOVE;
		Tile[] row = new Tile[Contance.width];
		for (int column = 0; column < row.Length; column++) {
			row[column] = scene.TileAt(column, 3);
		}

		// The drag acts at once: all of row 3 is marked clearing before any further step.
		scene.DragBooster(ROW, 5, 3);
		foreach (Tile tile in row) {
			Assert.True(tile.isOnClearingProcess);
		}
		Assert.True(scene.RunUntilIdle());

		for (int column = 0; column < row.Length; column++) {
			Assert.NotNull(scene.TileAt(column, 3));
		}
		Assert.Equal(1, PlayerPrefs.GetInt("numberitem1"));
		Assert.Equal("1", scene.popupStartController.numberItem1.text);
		Assert.Equal("1", scene.Booster(ROW).counterText.text);
		// Using a booster does not cost a move.
		Assert.Equal(moves, GameManager.MOVE);
		// The dragged item sprite is back at its rest position under the booster.
		Assert.Equal(Vector3.zero, scene.Booster(ROW).itemSprite.localPosition);
	}

	[Fact]
	public void BreakerBreaksACage()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetInt("numberitem3", 1);
		// Built without Calm, so the caged gem at (2, 4) keeps its level state.
		Scene scene = SceneBuilder.Build(2, 7);
		scene.RunUntilIdle();
		Tile caged = scene.TileAt(2, 4);
		Assert.Equal(TileData.TileModifierType.ice_cage, caged.tileData.tileModifierType);

		scene.DragBooster(Booster.BoosterType.BREAKER, 2, 4);
		scene.RunUntilIdle();

		Assert.Equal(TileData.TileModifierType.NONE, caged.tileData.tileModifierType);
		Assert.False(caged.enhanceRender.enabled);
		Assert.Equal(0, PlayerPrefs.GetInt("numberitem3"));
		Assert.Equal("0", scene.popupStartController.numberItem3.text);
	}

	[Fact]
	public void ReleasedOffTheBoardOrOnANullCellSpendsNothing()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetInt("numberitem1", 1);
		Scene scene = SceneBuilder.Build(2, 7);
		scene.RunUntilIdle();
		string board = scene.PrintBoard();
		Booster booster = scene.Booster(ROW);

		scene.Hold(booster.transform.position.x, booster.transform.position.y);
		// While held, the item sprite follows the pointer to world (10, 12, 0); releasing there,
		// off the board, sends it back and spends nothing.
		scene.Hold(10, 12);
		Assert.Equal(new Vector3(10, 12, 0), booster.itemSprite.position);
		scene.Release();
		scene.RunUntilIdle();
		Assert.Equal(Vector3.zero, booster.itemSprite.localPosition);

		// (4, 4) is a null cell; the refill that follows must not end a turn (the fountain stays).
		scene.DragBooster(ROW, 4, 4);
		scene.RunUntilIdle();
		Assert.Equal(Vector3.zero, booster.itemSprite.localPosition);
		// The count is still 1 and the board text unchanged, so the null cell took no hit.
		Assert.Equal(1, PlayerPrefs.GetInt("numberitem1"));
		Assert.Equal(board, scene.PrintBoard());
	}

	[Fact]
	public void HandDemoCyclesUntilInstructingIsCleared()
	{
		PlayerPrefs.DeleteAll();
		Scene scene = Board.Level1();
		Booster booster = scene.Booster(ROW);
		Grid grid = scene.GridAt(3, 3);

		// Starts the demo; one step lets it add the copy as the booster's second child and show
		// the hand.
		booster.ShowTutorialCombo(grid);
		scene.Step();
		Assert.True(Booster.instructing);
		Assert.Equal(2, booster.transform.childCount);
		GameObject copy = booster.transform.GetChild(1).gameObject;
		Assert.Equal("row_hammer", copy.GetComponent<SpriteRenderer>().sprite.name);
		Assert.True(copy.activeSelf && scene.hand.activeSelf);
		// The tile is lifted to z -1 during the demo and put back at the gems' base z -0.2.
		Assert.Equal(-1f, grid.GetTile().transform.localPosition.z);

		// Shown for 8/15 s while the copy and the hand move from the booster onto the tile, then
		// hidden back at the booster for 8/5 s, then shown again.
		Vector3 source = booster.itemSprite.position, half = (source + grid.GetTile().transform.position) / 2;
		// Step counts add up: after 15 the copy and hand are halfway, after 40 they are hidden
		// back at the source, and after 140 they are shown again.
		scene.Step(15);
		Assert.Equal(half.x, copy.transform.position.x, 2);
		Assert.Equal(half.y, scene.hand.transform.position.y, 2);
		scene.Step(25);
		Assert.False(copy.activeSelf || scene.hand.activeSelf);
		Assert.Equal(source.y, copy.transform.position.y, 2);
		scene.Step(100);
		Assert.True(copy.activeSelf && scene.hand.activeSelf);

		// Clearing the flag ends the demo: 150 steps later the copy is gone, the hand is hidden,
		// and only the booster's first child remains.
		Booster.instructing = false;
		scene.Step(150);
		Assert.False(copy);
		Assert.False(scene.hand.activeSelf);
		Assert.Equal(1, booster.transform.childCount);
		Assert.Equal(-0.2f, grid.GetTile().transform.localPosition.z);
	}

	[Fact]
	public void CharacterStateSwitchesTheCowAnimation()
	{
		PlayerPrefs.DeleteAll();
		Scene scene = SceneBuilder.Build(2, 7);
		scene.RunUntilIdle();
		Tile cow = scene.TileAt(7, 2);
		Character character = cow.enhanceRender.transform.GetChild(0).GetChild(0).GetComponent<Character>();
		Assert.Equal("normal", character.skeletonAnimation.PlayingAnimation);

		// SetState changes the state and the playing animation immediately, with no step needed.
		character.SetState(Character.State.eating);

		Assert.Equal(Character.State.eating, character.state);
		Assert.Equal("eating", character.skeletonAnimation.PlayingAnimation);
	}
}
