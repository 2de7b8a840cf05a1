/*
 * Describes one conveyor piece on a grid cell. SetProperties records the piece's shape and flow
 * direction, assigns its sprite and turns the renderer to match, mirroring corner sprites for one
 * of their two turns. The direction also drives neighbour lookups. GetDestGrid asks the attached
 * grid for the adjacent cell. GetDestPosition and GetSourcePosition give the column and row of the
 * next and previous cells along the flow.
 */
using UnityEngine;
public class Conveyor : MonoBehaviour {
	public enum ConveyorType
	{
		NONE, TOP_LEFT_CORNER, TOP_RIGHT_CORNER, BOTTOM_RIGHT_CORNER, BOTTOM_LEFT_CORNER, LINE,
	}
	
	public enum ConveyorDirection
	{
		LEFT, RIGHT, UP, DOWN
	}
	
	public Grid grid;
	public ConveyorType conveyorType;
	public ConveyorDirection conveyorDirection;
	public SpriteRenderer render;
	
	/// <summary>
	/// Corner rotations without a flip. The set below, rotated 180° about x, mirrors the sprite for
	/// each corner's opposite turn.
	/// </summary>
	public static readonly Vector3 TOP_LEFT_CORNER_DOWN_ROTATION = new Vector3(0f, 0f, 0f);
	public static readonly Vector3 TOP_RIGHT_CORNER_LEFT_ROTATION = new Vector3(0f, 0f, 270f);
	public static readonly Vector3 BOTTOM_RIGHT_CORNER_UP_ROTATION = new Vector3(0f, 0f, 180f);
	public static readonly Vector3 BOTTOM_LEFT_CORNER_RIGHT_ROTATION = new Vector3(0f, 0f, 90f);

	public static readonly Vector3 TOP_LEFT_CORNER_RIGHT_ROTATION = new Vector3(180f, 0f, 90f);
	public static readonly Vector3 TOP_RIGHT_CORNER_DOWN_ROTATION = new Vector3(180f, 0f, 180f);
	public static readonly Vector3 BOTTOM_RIGHT_CORNER_LEFT_ROTATION = new Vector3(180f, 0f, 270f);
	public static readonly Vector3 BOTTOM_LEFT_CORNER_UP_ROTATION = new Vector3(180f, 0f, 0f);

	/// <summary>
	/// Straight-line rotations about z: RIGHT is the sprite's rest orientation, UP is 90, LEFT 180
	/// and DOWN 270.
	/// </summary>
	public static readonly Vector3 LEFT_ROTATION = new Vector3(0f, 0f, 180f);
	public static readonly Vector3 RIGHT_ROTATION = new Vector3(0f, 0f, 0f);
	public static readonly Vector3 UP_ROTATION = new Vector3(0f, 0f, 90f);
	public static readonly Vector3 DOWN_ROTATION = new Vector3(0f, 0f, 270f);
	
	public void SetProperties(ConveyorType type, ConveyorDirection direction, Sprite sprite)
	{		
		SetConveyorType(type);
		SetConveyorDirection(direction);
		SetRender(sprite);
		
		// Each corner tests one direction for its flipped rotation and sends every other direction
		// to the unflipped one. For example, TOP_LEFT_CORNER with RIGHT gets (180,0,90), and with
		// any other direction gets (0,0,0). NONE sets no rotation and keeps the previous one.
		switch(conveyorType)
		{
		case ConveyorType.TOP_LEFT_CORNER:
			if(conveyorDirection == ConveyorDirection.RIGHT)
				SetRotation(TOP_LEFT_CORNER_RIGHT_ROTATION);
			else
				SetRotation(TOP_LEFT_CORNER_DOWN_ROTATION);
			break;
			
		case ConveyorType.TOP_RIGHT_CORNER:
			if(conveyorDirection == ConveyorDirection.DOWN)
				SetRotation(TOP_RIGHT_CORNER_DOWN_ROTATION);
			else
				SetRotation(TOP_RIGHT_CORNER_LEFT_ROTATION);
			break;
			
		case ConveyorType.BOTTOM_RIGHT_CORNER:
			if(conveyorDirection == ConveyorDirection.LEFT)
				SetRotation(BOTTOM_RIGHT_CORNER_LEFT_ROTATION);
			else
				SetRotation(BOTTOM_RIGHT_CORNER_UP_ROTATION);
			break;
			
		case ConveyorType.BOTTOM_LEFT_CORNER:
			if(conveyorDirection == ConveyorDirection.UP)
				SetRotation(BOTTOM_LEFT_CORNER_UP_ROTATION);
			else
				SetRotation(BOTTOM_LEFT_CORNER_RIGHT_ROTATION);
			break;
			
		case ConveyorType.LINE:
			switch(conveyorDirection)
			{
			case ConveyorDirection.UP:
				SetRotation(UP_ROTATION);
				break;
				
			case ConveyorDirection.DOWN:
				SetRotation(DOWN_ROTATION);
				break;
				
			case ConveyorDirection.LEFT:
				SetRotation(LEFT_ROTATION);
				break;
				
			case ConveyorDirection.RIGHT:
				SetRotation(RIGHT_ROTATION);
				break;
			}
			break;
		}
	}
	
	public void SetConveyorType(ConveyorType type)
	{
		conveyorType = type;
	}
	
	public void SetConveyorDirection(ConveyorDirection direction)
	{
		conveyorDirection = direction;
	}
	
	public void SetRender(Sprite sprite=null, bool enable=true)
	{
		render.GetComponent<Renderer>().enabled = enable;
		render.sprite = sprite;
	}
	
	public void SetRotation(Vector3 rotation)
	{
		// Rotation is applied to the renderer's transform, not to this component's own.
		render.transform.localEulerAngles = rotation;
	}
	
	public void Convey()
	{		
		switch(conveyorDirection)
		{
		case ConveyorDirection.LEFT:
			break;
			
		case ConveyorDirection.RIGHT:
			break;
			
		case ConveyorDirection.UP:
			break;
			
		case ConveyorDirection.DOWN:
			break;
		}
	}
	
	public void ConveyTo(Conveyor conveyor)
	{
		
	}
	
	/// <summary>
	/// Returns the attached grid's neighbour in the flow direction, mapping UP to TOP and DOWN to
	/// BOTTOM. The grid field must be set before calling it.
	/// </summary>
	public Grid GetDestGrid()
	{
		Grid dest = null;
		
		switch(conveyorDirection)
		{
		case ConveyorDirection.LEFT:
			dest = grid.GetGridInDir(Grid.Direction.LEFT);
			break;
		case ConveyorDirection.RIGHT:
			dest = grid.GetGridInDir(Grid.Direction.RIGHT);
			break;
		case ConveyorDirection.UP:
			dest = grid.GetGridInDir(Grid.Direction.TOP);
			break;
		case ConveyorDirection.DOWN:
			dest = grid.GetGridInDir(Grid.Direction.BOTTOM);
			break;
		}
		
		return dest;
	}
	
	public Vector3 GetDestPosition()
	{
		Vector3 dest = Vector3.zero;
		
		switch(conveyorDirection)
		{
		case ConveyorDirection.LEFT:
			// x is the column and y the row. From column 3, row 5, moving LEFT gives (2,5,0),
			// while UP adds one to the row.
			dest = new Vector3(grid.gridPosition.Column-1, grid.gridPosition.Row, 0);
			break;
		case ConveyorDirection.RIGHT:
			dest = new Vector3(grid.gridPosition.Column+1, grid.gridPosition.Row, 0);
			break;
		case ConveyorDirection.UP:
			dest = new Vector3(grid.gridPosition.Column, grid.gridPosition.Row+1, 0);
			break;
		case ConveyorDirection.DOWN:
			dest = new Vector3(grid.gridPosition.Column, grid.gridPosition.Row-1, 0);
			break;
		}
		
		return dest;
	}
	
	/// <summary>
	/// Gives the cell items arrive from, opposite to the flow direction. For example, LEFT at
	/// column 3, row 5 gives (4,5,0).
	/// </summary>
	public Vector3 GetSourcePosition()
	{
		Vector3 dest = Vector3.zero;
		
		switch(conveyorDirection)
		{
		case ConveyorDirection.LEFT:
			dest = new Vector3(grid.gridPosition.Column+1, grid.gridPosition.Row, 0);
			break;
		case ConveyorDirection.RIGHT:
			dest = new Vector3(grid.gridPosition.Column-1, grid.gridPosition.Row, 0);
			break;
		case ConveyorDirection.UP:
			dest = new Vector3(grid.gridPosition.Column, grid.gridPosition.Row-1, 0);
			break;
		case ConveyorDirection.DOWN:
			dest = new Vector3(grid.gridPosition.Column, grid.gridPosition.Row+1, 0);
			break;
		}
		
		return dest;
	}
}
