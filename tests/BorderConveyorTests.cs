/*
 * Tests that border and conveyor pieces place, layer, scale and rotate their renderer by type, and
 * that a conveyor finds its destination and source cells from its direction. Each test builds a
 * bare piece through Piece and then wires only the references it needs before calling
 * SetProperties or SetConveyorDirection.
 */
using UnityEngine;
using Xunit;

public class BorderConveyorTests
{
	/// <summary>
	/// Puts component T on a root object and a SpriteRenderer on a child, and returns that renderer
	/// through the out parameter; the caller assigns it to the piece.
	/// </summary>
	static T Piece<T>(out SpriteRenderer render) where T : Component
	{
		PlayerLoop.Reset();
		GameObject root = new GameObject("piece");
		T piece = root.AddComponent<T>();
		GameObject child = new GameObject("render");
		child.transform.SetParent(root.transform);
		render = child.AddComponent<SpriteRenderer>();
		return piece;
	}

	[Fact]
	public void BorderTypesDrawAtTheirLayerOffsetAndScale()
	{
		SpriteRenderer render;
		Border border = Piece<Border>(out render);
		border.render = render;
		Sprite sprite = new Sprite("corner");

		// Outer corners sit at sorting order 20 and are pushed 0.28 diagonally toward their
		// corner.
		border.SetProperties(BorderData.BorderType.BORDER_CORNER_TOP_LEFT, sprite);
		Assert.Equal(20, render.sortingOrder);
		Assert.Equal(new Vector3(-0.28f, 0.28f, 0), border.transform.localPosition);
		Assert.True(render.enabled);
		Assert.Same(sprite, render.sprite);

		// Inner corners keep order 20 but sit nearer the centre, at 0.26.
		border.SetProperties(BorderData.BorderType.INNER_CORNER_BOTTOM_RIGHT, sprite);
		Assert.Equal(20, render.sortingOrder);
		Assert.Equal(new Vector3(0.26f, -0.26f, 0), border.transform.localPosition);

		// Straight borders sit one order lower, at 19, 0.53 out on their side, and are stretched
		// 1.73 along that side: y for a left border, x for a top one.
		border.SetProperties(BorderData.BorderType.BORDER_LEFT, sprite);
		Assert.Equal(19, render.sortingOrder);
		Assert.Equal(new Vector3(-0.53f, 0, 0), border.transform.localPosition);
		Assert.Equal(new Vector3(1f, 1.73f, 1f), border.transform.localScale);

		border.SetProperties(BorderData.BorderType.BORDER_TOP, sprite);
		Assert.Equal(new Vector3(1.73f, 1f, 1f), border.transform.localScale);
	}

	[Fact]
	public void ConveyorRotatesByTypeAndDirection()
	{
		SpriteRenderer render;
		Conveyor conveyor = Piece<Conveyor>(out render);
		conveyor.render = render;

		conveyor.SetProperties(Conveyor.ConveyorType.LINE, Conveyor.ConveyorDirection.UP, null);
		Assert.Equal(new Vector3(0, 0, 90), render.transform.localEulerAngles);

		// The same corner type turns differently per direction: RIGHT adds a 180 flip about x,
		// while DOWN leaves no rotation at all.
		conveyor.SetProperties(Conveyor.ConveyorType.TOP_LEFT_CORNER, Conveyor.ConveyorDirection.RIGHT, null);
		Assert.Equal(new Vector3(180, 0, 90), render.transform.localEulerAngles);
		conveyor.SetProperties(Conveyor.ConveyorType.TOP_LEFT_CORNER, Conveyor.ConveyorDirection.DOWN, null);
		Assert.Equal(Vector3.zero, render.transform.localEulerAngles);

		// NONE leaves the rotation as it was.
		conveyor.SetProperties(Conveyor.ConveyorType.NONE, Conveyor.ConveyorDirection.LEFT, null);
		Assert.Equal(Vector3.zero, render.transform.localEulerAngles);
	}

	[Fact]
	public void ConveyorDestinationAndSourceFollowItsDirection()
	{
		SpriteRenderer render;
		Conveyor conveyor = Piece<Conveyor>(out render);
		// Only the grid is wired here, and the renderer stays unassigned.
		conveyor.grid = new GameObject("grid").AddComponent<Grid>();
		conveyor.grid.gridPosition = new GridPosition(5, 2);

		// GridPosition(5, 2) reads as row 5, column 2: RIGHT gives destination x 3 (column + 1) at
		// y 5, and the source steps back to x 1.
		conveyor.SetConveyorDirection(Conveyor.ConveyorDirection.RIGHT);
		Assert.Equal(new Vector3(3, 5, 0), conveyor.GetDestPosition());
		Assert.Equal(new Vector3(1, 5, 0), conveyor.GetSourcePosition());

		conveyor.SetConveyorDirection(Conveyor.ConveyorDirection.UP);
		Assert.Equal(new Vector3(2, 6, 0), conveyor.GetDestPosition());
		Assert.Equal(new Vector3(2, 4, 0), conveyor.GetSourcePosition());
	}
}
