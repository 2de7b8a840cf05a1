using System.Collections.Generic;
using UnityEngine;

public class Tile : MonoBehaviour
{
	public enum MoveFinishType
	{
		NO_ACTION, BOUNCE, GROW, SWAP, NO_ACTION_DIAGONAL
	}

	public TileData tileData = new TileData();
	public Grid grid;
	public SpriteRenderer mainRender;
	public SpriteRenderer enhanceRender;
	public LTDescr moveAction;

	public bool isMoving = false;
	public bool isOnClearingProcess = false;
	public bool isTransforming = false;
	public bool isSwappable = false;
	public bool isHit = false;
	public bool isColored = false;
	public bool isDroppable = false;
	public bool isSpecialActivable = false;
	public bool isMatch = false;

	public Tile combinedTarget;
	public List<Tile> watermelon_I = new List<Tile>();
	public Tile watermelon_Org;
	public sugarColor sugar_scr;

	const int FOUNTAIN_MAX_LEVEL = 4;
	const float CLEAR_TIME = 0.2f;

	TileSpawner tileSpawner
	{
		get { return GamePlayController.gamePlayController.mapController.tileSpawner; }
	}

	public static bool CheckSameHit(Tile a, Tile b)
	{
		return a != null && b != null && a.isHit && b.isHit && a.tileData.tileColor == b.tileData.tileColor;
	}

	public static bool CheckSameHit(Tile a, Tile b, Tile c)
	{
		return CheckSameHit(a, b) && CheckSameHit(b, c);
	}

	public static bool CheckSameColor(Tile a, Tile b)
	{
		return a != null && b != null && a.isColored && b.isColored && a.tileData.tileColor == b.tileData.tileColor;
	}

	public void SetTileData(P_Object pObject)
	{
		TileData data = new TileData();

		if (!System.Enum.TryParse(pObject.type_Object, out data.tileType))
		{
			VGDebug.LogError("Unknown tile type: " + pObject.type_Object);
		}

		if (!string.IsNullOrEmpty(pObject.modifierType_Object) && !System.Enum.TryParse(pObject.modifierType_Object, out data.tileModifierType))
		{
			VGDebug.LogError("Unknown tile modifier: " + pObject.modifierType_Object);
		}

		// Blockers carry no colour: an empty or unknown name stays blue.
		System.Enum.TryParse(pObject.color_Object, out data.tileColor);
		data.data = pObject.data_Object;

		this.tileData = data;
		UpdateFlags();
	}

	public void SetTileData(TileData data)
	{
		TileData copy = new TileData();
		copy.tileType = data.tileType;
		copy.tileModifierType = data.tileModifierType;
		copy.tileColor = data.tileColor;
		copy.data = data.data;

		this.tileData = copy;
		UpdateFlags();
	}

	/// <summary>
	/// Not for a watermelon anchor once play has begun: the spawner's render would refund a hit
	/// that never happened.
	/// </summary>
	public void UpdateTileDisplay()
	{
		tileSpawner.SetTileMainRender(this);
		tileSpawner.SetTileEnhanceRender(this);
	}

	public void SetMainRender(Sprite sprite)
	{
		mainRender.sprite = sprite;
		mainRender.enabled = true;
	}

	public void SetEnhanceRender(Sprite sprite, bool enable = true)
	{
		enhanceRender.sprite = sprite;
		enhanceRender.enabled = enable;
	}

	/// <summary>
	/// One layer off. Returns true when the tile is cleared by it.
	/// </summary>
	public bool Damage()
	{
		if (isOnClearingProcess)
		{
			return false;
		}

		tileData.data--;

		// Watermelons and colour candies always go through the spawner's render, which decides
		// whether the hit counts (and gives it back when not). Other tiles are only redrawn while
		// layers are left: the fountain's render would raise a level of 0 back to 1.
		if (IsWatermelon() || IsColorCandy() || tileData.data > 0)
		{
			tileSpawner.SetTileMainRender(this);
		}

		if (isOnClearingProcess)
		{
			return true;
		}

		Tile anchor = GetWatermelonAnchor();
		if (anchor != null)
		{
			if (anchor.tileData.data <= 0)
			{
				anchor.OnClear();
				for (int i = 0; i < anchor.watermelon_I.Count; i++)
				{
					anchor.watermelon_I[i].OnClear();
				}
				return true;
			}
			return false;
		}

		if (tileData.data <= 0)
		{
			OnClear();
			return true;
		}

		return false;
	}

	/// <summary>
	/// The ice cage breaks; the tile stays.
	/// </summary>
	public void OnUpgrade()
	{
		tileData.tileModifierType = TileData.TileModifierType.NONE;
		UpdateFlags();
		enhanceRender.enabled = false;
	}

	public void OnClear()
	{
		if (isOnClearingProcess)
		{
			return;
		}
		isOnClearingProcess = true;

		if (grid != null && !GamePlayController.gamePlayController.mapController.emptyGrids.Contains(grid))
		{
			GamePlayController.gamePlayController.mapController.emptyGrids.Add(grid);
		}

		LTDescr clearAction;
		if (combinedTarget != null)
		{
			// Merges into the new special: the move is made in the parent's space.
			Vector3 to = transform.localPosition + (combinedTarget.transform.position - transform.position);
			clearAction = LeanTween.moveLocal(gameObject, to, CLEAR_TIME);
		}
		else
		{
			clearAction = LeanTween.scale(gameObject, Vector3.zero, CLEAR_TIME);
		}

		clearAction.setOnComplete(() => {
			if (grid != null)
			{
				if (grid.GetTile() == this)
				{
					grid.SetTile(null);
				}
				else
				{
					GamePlayController.gamePlayController.mapController.emptyGrids.Remove(grid);
				}
			}
			ReleaseLinks();
			PoolingManager.poolingManager.ReturnTile(this);
		});
	}

	/// <summary>
	/// Blockers take one layer off; gems, specials and the colour candy (which needs a colour)
	/// ignore it.
	/// </summary>
	public void OnNearbyTileCleared(Tile tile)
	{
		if (isOnClearingProcess || !IsBlocker())
		{
			return;
		}

		Damage();
	}

	public void OnNearbyTileCleared(Tile tile, string color)
	{
		if (isOnClearingProcess)
		{
			return;
		}

		if (IsColorCandy())
		{
			// The spawner lights the colour, refunds a colour already shown, and clears the candy
			// (setting off the magic bomb) when its last colour lights.
			tileData.data--;
			tileSpawner.SetTileMainRender(this, color);
			return;
		}

		OnNearbyTileCleared(tile);
	}

	public bool OnTurnEnded(ref float time, bool isFinishTurn)
	{
		if (isOnClearingProcess)
		{
			return false;
		}

		if (tileData.tileType == TileData.TileType.sugar && tileData.tileModifierType == TileData.TileModifierType.watermelon_O)
		{
			isMatch = false;
			return false;
		}

		if (tileData.tileType == TileData.TileType.fountain && isFinishTurn && tileData.data < FOUNTAIN_MAX_LEVEL)
		{
			tileData.data++;
			tileSpawner.SetTileMainRender(this);
			transform.localScale = Vector3.one * 1.2f;
			LeanTween.scale(gameObject, Vector3.one, 0.3f);
			time = Mathf.Max(time, 0.3f);
			return true;
		}

		return false;
	}

	void UpdateFlags()
	{
		switch (tileData.tileType)
		{
			case TileData.TileType.match_object:
			case TileData.TileType.row_breaker:
			case TileData.TileType.column_breaker:
			case TileData.TileType.bomb_breaker:
			case TileData.TileType.x_breaker:
				isHit = true;
				isColored = true;
				isSwappable = true;
				isDroppable = true;
				isSpecialActivable = tileData.tileType != TileData.TileType.match_object;
				break;

			case TileData.TileType.rainbow:
			case TileData.TileType.magnet:
			case TileData.TileType.x_rainbow:
			case TileData.TileType.bomb_rainbow:
				isHit = false;
				isColored = false;
				isSwappable = true;
				isDroppable = true;
				isSpecialActivable = true;
				break;

			default:
				isHit = false;
				isColored = false;
				isSwappable = false;
				isDroppable = false;
				isSpecialActivable = false;
				break;
		}

		if (tileData.tileModifierType == TileData.TileModifierType.ice_cage)
		{
			isSwappable = false;
			isDroppable = false;
		}
	}

	bool IsColorCandy()
	{
		return tileData.tileType == TileData.TileType.sugar && tileData.tileModifierType == TileData.TileModifierType.color;
	}

	bool IsWatermelon()
	{
		return tileData.tileType == TileData.TileType.sugar
			&& (tileData.tileModifierType == TileData.TileModifierType.watermelon_O || tileData.tileModifierType == TileData.TileModifierType.watermelon_I);
	}

	// Fixed tiles that a clear next to them wears down: neither gems nor specials, nor the colour
	// candy.
	bool IsBlocker()
	{
		return !isHit && !isSpecialActivable && !IsColorCandy();
	}

	Tile GetWatermelonAnchor()
	{
		if (tileData.tileType != TileData.TileType.sugar)
		{
			return null;
		}
		if (tileData.tileModifierType == TileData.TileModifierType.watermelon_O)
		{
			return this;
		}
		if (tileData.tileModifierType == TileData.TileModifierType.watermelon_I)
		{
			return watermelon_Org;
		}
		return null;
	}

	// A pooled tile comes back as a gem: it drops its candy, cow, watermelon links and overlay.
	void ReleaseLinks()
	{
		if (sugar_scr != null)
		{
			DestroyImmediate(sugar_scr.gameObject);
		}
		sugar_scr = null;

		for (int i = enhanceRender.transform.childCount - 1; i >= 0; i--)
		{
			DestroyImmediate(enhanceRender.transform.GetChild(i).gameObject);
		}
		enhanceRender.enabled = false;

		if (tileData.tileModifierType == TileData.TileModifierType.watermelon_O)
		{
			tileSpawner.waterMelon_O_tile.Remove(this);
		}
		watermelon_I.Clear();
		watermelon_Org = null;
	}
}
