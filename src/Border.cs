/*
 * Places one board-edge sprite relative to its cell. SetProperties stores the type, then picks a
 * sorting order, a local offset and a scale from the constants in BorderData. Corner types use the
 * corner layer and unit scale; edge lines use the line layer and are stretched along their length.
 * Position and scale are written both to the transform and to public fields that mirror them.
 */
using UnityEngine;

public class Border : MonoBehaviour {
	public BorderData.BorderType borderType;
	public SpriteRenderer render;
	public Vector3 localPosition=new Vector3();
	public Vector3 localScale=new Vector3();

	public void SetProperties(BorderData.BorderType type, Sprite sprite)
	{	
		SetBorderType(type);
		// Every BorderType has a case. Corners draw on order 20 and edge lines on order 19, so
		// corners cover line ends where they overlap.
		switch(borderType)
		{
		case BorderData.BorderType.BORDER_CORNER_TOP_LEFT:
			SetRender(sprite, true, BorderData.CORNER_LAYER);
			SetLocalPosition(BorderData.BORDER_CORNER_TOP_LEFT_POSITION);
			SetLocalScale(BorderData.BORDER_CORNER_SCALE);
			break;
		case BorderData.BorderType.BORDER_CORNER_TOP_RIGHT:
			SetRender(sprite, true, BorderData.CORNER_LAYER);
			SetLocalPosition(BorderData.BORDER_CORNER_TOP_RIGHT_POSITION);
			SetLocalScale(BorderData.BORDER_CORNER_SCALE);
			break;
		case BorderData.BorderType.BORDER_CORNER_BOTTOM_RIGHT:
			SetRender(sprite, true, BorderData.CORNER_LAYER);
			SetLocalPosition(BorderData.BORDER_CORNER_BOTTOM_RIGHT_POSITION);
			SetLocalScale(BorderData.BORDER_CORNER_SCALE);
			break;
		case BorderData.BorderType.BORDER_CORNER_BOTTOM_LEFT:
			SetRender(sprite, true, BorderData.CORNER_LAYER);
			SetLocalPosition(BorderData.BORDER_CORNER_BOTTOM_LEFT_POSITION);
			SetLocalScale(BorderData.BORDER_CORNER_SCALE);
			break;
		// Inner corners sit slightly closer to the cell centre than outer ones, at ±0.26 instead
		// of ±0.28, with the same unit scale.
		case BorderData.BorderType.INNER_CORNER_TOP_LEFT:
			SetRender(sprite, true, BorderData.CORNER_LAYER);
			SetLocalPosition(BorderData.INNER_CORNER_TOP_LEFT_POSITION);
			SetLocalScale(BorderData.INNER_CORNER_SCALE);
			break;
		case BorderData.BorderType.INNER_CORNER_TOP_RIGHT:
			SetRender(sprite, true, BorderData.CORNER_LAYER);
			SetLocalPosition(BorderData.INNER_CORNER_TOP_RIGHT_POSITION);
			SetLocalScale(BorderData.INNER_CORNER_SCALE);
			break;
		case BorderData.BorderType.INNER_CORNER_BOTTOM_RIGHT:
			SetRender(sprite, true, BorderData.CORNER_LAYER);
			SetLocalPosition(BorderData.INNER_CORNER_BOTTOM_RIGHT_POSITION);
			SetLocalScale(BorderData.INNER_CORNER_SCALE);
			break;
		case BorderData.BorderType.INNER_CORNER_BOTTOM_LEFT:
			SetRender(sprite, true, BorderData.CORNER_LAYER);
			SetLocalPosition(BorderData.INNER_CORNER_BOTTOM_LEFT_POSITION);
			SetLocalScale(BorderData.INNER_CORNER_SCALE);
			break;
		// Edge lines sit 0.53 from the centre and are stretched 1.73 along their length: top and
		// bottom along x, left and right along y.
		case BorderData.BorderType.BORDER_TOP:
			SetRender(sprite, true, BorderData.BORDER_LINE_LAYER);
			SetLocalPosition(BorderData.BORDER_TOP_POSITION);
			SetLocalScale(BorderData.BORDER_LINE_X_SCALE);
			break;
		case BorderData.BorderType.BORDER_RIGHT:
			SetRender(sprite, true, BorderData.BORDER_LINE_LAYER);
			SetLocalPosition(BorderData.BORDER_RIGHT_POSITION);
			SetLocalScale(BorderData.BORDER_LINE_Y_SCALE);
			break;
		case BorderData.BorderType.BORDER_BOTTOM:
			SetRender(sprite, true, BorderData.BORDER_LINE_LAYER);
			SetLocalPosition(BorderData.BORDER_BOTTOM_POSITION);
			SetLocalScale(BorderData.BORDER_LINE_X_SCALE);
			break;
		case BorderData.BorderType.BORDER_LEFT:
			SetRender(sprite, true, BorderData.BORDER_LINE_LAYER);
			SetLocalPosition(BorderData.BORDER_LEFT_POSITION);
			SetLocalScale(BorderData.BORDER_LINE_Y_SCALE);
			break;
		}
	}

	public void SetBorderType(BorderData.BorderType type)
	{
		borderType = type;
	}

	public void SetRender(Sprite sprite=null, bool enable=true, int layer=BorderData.BORDER_LINE_LAYER)
	{
		// The renderer can be switched off while still receiving the sprite and layer. The
		// defaults give an enabled sprite on the line layer, and a null sprite draws nothing.
		render.GetComponent<Renderer>().enabled = enable;
		render.sprite = sprite;
		render.sortingOrder = layer;
	}
	
	public void SetLocalPosition(Vector3 position)
	{
		// The value is copied into the public field as well as the transform, so the field holds
		// the last position set through this method and does not follow later transform changes.
		localPosition = position;
		transform.localPosition = position;
	}
	
	public void SetLocalScale(Vector3 scale)
	{
		localScale = scale;
		transform.localScale = scale;
	}
}

public class BorderData
{ 
	public enum BorderType
	{
		BORDER_CORNER_TOP_LEFT,
		BORDER_CORNER_TOP_RIGHT,
		BORDER_CORNER_BOTTOM_RIGHT,
		BORDER_CORNER_BOTTOM_LEFT,
		INNER_CORNER_TOP_LEFT,
		INNER_CORNER_TOP_RIGHT,
		INNER_CORNER_BOTTOM_RIGHT,
		INNER_CORNER_BOTTOM_LEFT,
		BORDER_TOP,
		BORDER_RIGHT,
		BORDER_BOTTOM,
		BORDER_LEFT,
    }
	
    /// <summary>
    /// Sorting orders: the corner layer is one above the line layer.
    /// </summary>
    public const int BORDER_LINE_LAYER = 19;
    public const int CORNER_LAYER = 20;
    /// <summary>
    /// Offsets are in the cell's local space. Each corner sits on a diagonal with equal x and y
    /// magnitudes, and the signs pick the quadrant.
    /// </summary>
    public static readonly Vector3 BORDER_CORNER_TOP_LEFT_POSITION = new Vector3(-0.28f, 0.28f, 0.0f);
	public static readonly Vector3 BORDER_CORNER_TOP_RIGHT_POSITION = new Vector3(0.28f, 0.28f, 0.0f);
	public static readonly Vector3 BORDER_CORNER_BOTTOM_RIGHT_POSITION = new Vector3(0.28f, -0.28f, 0.0f);
	public static readonly Vector3 BORDER_CORNER_BOTTOM_LEFT_POSITION = new Vector3(-0.28f, -0.28f, 0.0f);
	public static readonly Vector3 INNER_CORNER_TOP_LEFT_POSITION = new Vector3(-0.26f, 0.26f, 0.0f);
	public static readonly Vector3 INNER_CORNER_TOP_RIGHT_POSITION = new Vector3(0.26f, 0.26f, 0.0f);
	public static readonly Vector3 INNER_CORNER_BOTTOM_RIGHT_POSITION = new Vector3(0.26f, -0.26f, 0.0f);
	public static readonly Vector3 INNER_CORNER_BOTTOM_LEFT_POSITION = new Vector3(-0.26f, -0.26f, 0.0f);
	public static readonly Vector3 BORDER_TOP_POSITION = new Vector3(0.0f, 0.53f, 0.0f);
	public static readonly Vector3 BORDER_RIGHT_POSITION = new Vector3(0.53f, 0.0f, 0.0f);
	public static readonly Vector3 BORDER_BOTTOM_POSITION = new Vector3(0f, -0.53f, 0.0f);
	public static readonly Vector3 BORDER_LEFT_POSITION = new Vector3(-0.53f, 0f, 0.0f);
	/// <summary>
	/// Line scales stretch one axis by 1.73 and leave the others at 1; both corner scales are
	/// identity.
	/// </summary>
	public static readonly Vector3 BORDER_LINE_X_SCALE = new Vector3(1.73f, 1f, 1.0f);
	public static readonly Vector3 BORDER_LINE_Y_SCALE = new Vector3(1f, 1.73f, 1.0f);
	public static readonly Vector3 BORDER_CORNER_SCALE = new Vector3(1.0f, 1.0f, 1.0f);
	public static readonly Vector3 INNER_CORNER_SCALE = new Vector3(1.0f, 1.0f, 1.0f);
}
