/*
 * Exercises the level-2 blockers through a built scene. Each test recolours gems with Board.Paint
 * or Board.Set, then swaps two cells or executes one cell directly, and runs the loop until idle
 * before checking sprites, tile data and refills. Most helpers paint a fixed line and swap it into
 * place, so every match lands on known cells rather than random ones. A layered blocker's
 * remaining layers show in its sprite name's trailing digit (sugar3, sugar2, sugar1), and the
 * tests read progress from that.
 */
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class BlockerTests
{
	/// <summary>
	/// If TileAt returns no tile for the cell, the chained access throws a NullReferenceException.
	/// </summary>
	static string Sprite(Scene scene, int column, int row)
	{
		return scene.TileAt(column, row).mainRender.sprite.name;
	}

	static int Lit(Tile candy)
	{
		// Counts enabled slots, so a candy with nothing lit returns 0 and each newly lit colour
		// adds one.
		return candy.sugar_scr.slots.Count(slot => slot.enabled);
	}

	static void Blast(Scene scene, int column, int row)
	{
		// The tile is executed directly, without a swap, and processing is then started so the hit
		// resolves; no match takes part, which is how tests hit a blocker in a turn with no match.
		scene.mapController.ExecuteTile(scene.TileAt(column, row), scene.GridAt(column, row), true);
		scene.mapController.StartProcessingPhase(false);
		scene.RunUntilIdle();
	}

	// A line of three down column 8 (rows 2-4), whose middle gem clears next to the candy at (7, 3).
	static void MatchNextToCandy(Scene scene, char color)
	{
		// The gem above the line must differ from the line's colour or it would make a line of
		// four; 'r' would collide with the default 'r', so it takes 'g'.
		char other = color == 'r' ? 'g' : 'r';
		Board.Paint(scene, 5, "........" + other, "......." + color + other, "........" + color, "........" + color);
		// Before the swap column 8 holds other, other, color, color from row 5 down, with color at
		// (7, 4); for 'b' the swap leaves blue at (8, 2), (8, 3), (8, 4) and red at (7, 4) and (8,
		// 5).
		scene.Swap(7, 4, 8, 4);
		scene.RunUntilIdle();
	}

	// A line of three down column 0 (rows 2-4): two of its gems clear next to the watermelon.
	static void MatchNextToMelon(Scene scene)
	{
		// Before the swap (0, 4) is red, with blue at (1, 4), (0, 3) and (0, 2); the swap moves
		// blue to (0, 4).
		Board.Paint(scene, 4, "rb", "b", "b");
		scene.Swap(1, 4, 0, 4);
		scene.RunUntilIdle();
	}

	[Fact]
	public void IceCageBreaksOnAMatchAndTheNextClearTakesTheGem()
	{
		Scene scene = Board.Level2();
		Tile caged = scene.TileAt(2, 4);
		// A caged gem starts unswappable; the match must free it without replacing the tile
		// object.
		Assert.False(caged.isSwappable);

		// Blue along row 4 through the caged gem.
		Board.Paint(scene, 5, ".b", "bp");
		// Blue moves to (1, 4), so (0, 4), (1, 4) and the blue caged gem at (2, 4) form a line of
		// three.
		scene.Swap(1, 5, 1, 4);
		scene.RunUntilIdle();
		Assert.Same(caged, scene.TileAt(2, 4));
		Assert.Equal(TileData.TileModifierType.NONE, caged.tileData.tileModifierType);
		Assert.True(caged.isSwappable);
		Assert.False(caged.enhanceRender.enabled);
		Assert.Equal("blue", Sprite(scene, 2, 4));

		// With the cage gone, a second hit clears the gem itself, and a different tile object, a
		// plain gem, fills the cell.
		Blast(scene, 2, 4);
		Assert.NotSame(caged, scene.TileAt(2, 4));
		Assert.Equal(TileData.TileType.match_object, scene.TileAt(2, 4).tileData.tileType);
	}

	[Fact]
	public void CagedGemAtTheStartOfACascadeLineLosesItsCageAndNeverBecomesSpecial()
	{
		Scene scene = Board.Level2();
		// Blue above the blue caged gem at (2, 4): a line of four found from the caged cell.
		Board.Paint(scene, 7, "..b", "..b", "..b");
		// No swap: processing starts straight away, so the match in column 2, rows 4-7, is found
		// from the painted board alone.
		scene.mapController.StartProcessingPhase(false);
		scene.RunUntilIdle();
		Assert.Equal(TileData.TileModifierType.NONE, scene.TileAt(2, 4).tileData.tileModifierType);
		Assert.Equal(TileData.TileType.match_object, scene.TileAt(2, 4).tileData.tileType);
	}

	[Fact]
	public void BlockersShowTheLayerLeftAndAtNoneTheirCellRefills()
	{
		Scene scene = Board.Level2();
		// Green down column 6 (rows 1-3), next to the sugar, the cow and the yogurt cup.
		Board.Paint(scene, 3, "......g", "......g", "......rg");
		// Green moves to (6, 1), completing column 6 rows 1-3; the sugar beside it loses one
		// layer, sugar3 to sugar2.
		scene.Swap(7, 1, 6, 1);
		scene.RunUntilIdle();
		Assert.Equal("sugar2", Sprite(scene, 5, 3));
		Assert.True(scene.TileAt(7, 2).isDroppable);
		Assert.True(scene.TileAt(6, 0).isDroppable);

		// Blasts count as further hits: the muffin goes from muffin2 to muffin1 and the sugar from
		// sugar2 to sugar1.
		Blast(scene, 0, 1);
		Assert.Equal("muffin1", Sprite(scene, 0, 1));
		Blast(scene, 5, 3);
		Assert.Equal("sugar1", Sprite(scene, 5, 3));
		Tile above = scene.TileAt(5, 4);
		// A third hit removes the sugar, so the tile above falls into (5, 3) and the cell it left
		// is refilled.
		Blast(scene, 5, 3);
		Assert.Same(above, scene.TileAt(5, 3));
		Assert.NotNull(scene.TileAt(5, 4));
	}

	[Fact]
	public void CandyLightsEachNewColourAndItsLastSetsOffTheMagicBomb()
	{
		Scene scene = Board.Level2();
		Tile candy = scene.TileAt(7, 3);
		Assert.Equal(0, Lit(candy));
		int lit = 0;
		// Each colour lights one more slot and lowers data by one: after b, r, y and g the candy
		// shows 1 to 4 lit with data 4, 3, 2, 1.
		foreach (char color in "bryg")
		{
			MatchNextToCandy(scene, color);
			Assert.Equal(++lit, Lit(candy));
			Assert.Equal(5 - lit, candy.tileData.data);
		}

		Tile caged = scene.TileAt(2, 4);
		// The same shape in purple with red around it: the fifth colour, which lights the last
		// slot.
		Board.Paint(scene, 5, "........r", ".......pr", "........p", "........p");
		scene.Swap(7, 4, 8, 4);
		// Steps one frame at a time instead of running to idle, so the board is read while the
		// bomb's clears are still under way.
		while (!candy.isOnClearingProcess)
		{
			scene.Step();
		}
		// The bomb executes every tile on the board at once: gems clear, layered ones lose one.
		Assert.True(scene.tileSpawner.isProcessMagicBoom);
		// Every hit tile except the caged gem must be clearing; the caged gem loses its cage
		// instead, as the next two asserts check.
		Assert.All(scene.mapController.gridList.Where(grid => grid.GetTile() != null && grid.GetTile().isHit && grid.GetTile() != caged),
			grid => Assert.True(grid.GetTile().isOnClearingProcess));
		Assert.False(caged.isOnClearingProcess);
		Assert.Equal(TileData.TileModifierType.NONE, caged.tileData.tileModifierType);
		// The sugar started with 3 layers and loses at least one to the bomb.
		Assert.True(scene.TileAt(5, 3).tileData.data < 3);
		scene.RunUntilIdle();
		Assert.Equal(TileData.TileType.match_object, scene.TileAt(7, 3).tileData.tileType);
	}

	[Fact]
	public void WatermelonLosesOneLayerAMatchAndGoesWhole()
	{
		Scene scene = Board.Level2();
		Tile anchor = scene.TileAt(1, 2);
		// All watermelon_I parts share one layer count: after the first match each holds 2, as the
		// anchor's melon2 sprite shows.
		MatchNextToMelon(scene);
		Assert.Equal("melon2", anchor.mainRender.sprite.name);
		Assert.All(anchor.watermelon_I, part => Assert.Equal(2, part.tileData.data));

		MatchNextToMelon(scene);
		Assert.Equal("melon1", anchor.mainRender.sprite.name);

		// The third match takes the last layer, and all four cells of the 2x2 melon become plain
		// gems.
		MatchNextToMelon(scene);
		foreach (Grid grid in new[] { scene.GridAt(1, 2), scene.GridAt(2, 2), scene.GridAt(1, 3), scene.GridAt(2, 3) })
		{
			Assert.Equal(TileData.TileType.match_object, grid.GetTile().tileData.tileType);
		}
	}

	[Fact]
	public void CellLayersWearDownWithTheirEffectsAndThePopsicleIsCollected()
	{
		Scene scene = Board.Level2();
		// Must run before any match, since only effects made after the probe is on the prefab are
		// recorded.
		List<EffectProbe> effects = EffectProbe.Watch(scene);
		Assert.Equal("crack2", scene.GridAt(5, 1).dynamicRender.sprite.name);
		Assert.Equal("honey", scene.GridAt(6, 1).dynamicRender.sprite.name);
		Assert.Equal("ice2", scene.GridAt(3, 0).dynamicRender.sprite.name);

		// Green along row 1 over the cracker and the honey.
		Board.Paint(scene, 1, "....ggrg");
		// Green moves to (6, 1), making row 1 columns 4-6; the cracker keeps one layer and the
		// honey is removed, one effect each.
		scene.Swap(7, 1, 6, 1);
		scene.RunUntilIdle();
		Assert.Equal("crack1", scene.GridAt(5, 1).dynamicRender.sprite.name);
		Assert.Equal(GridData.GridDynamicType.NORMAL_GRID, scene.GridAt(6, 1).gridData.gridDynamicType);
		Assert.Null(scene.GridAt(6, 1).dynamicRender.sprite);
		Assert.Equal(2, effects.Count);
		// By the time the turn is idle, each recorded effect compares equal to null.
		Assert.All(effects, effect => Assert.True(effect == null));

		// Blue up column 3 (rows 0-2) over both ice cells of the popsicle; then a blast on each.
		Board.Paint(scene, 3, "...b", "...r", "...b", "...b");
		// Blue moves to (3, 2), making column 3 rows 0-2 and hitting both ice cells once: two more
		// effects, four in all.
		scene.Swap(3, 3, 3, 2);
		scene.RunUntilIdle();
		Assert.Equal("ice1", scene.GridAt(3, 0).dynamicRender.sprite.name);
		Assert.Equal("ice1", scene.GridAt(3, 1).dynamicRender.sprite.name);
		Assert.Equal(4, effects.Count);

		// Recolours the board so the refill leaves no line, and only the two blasts below add
		// effects to the count.
		Board.Calm(scene);
		Blast(scene, 3, 0);
		Assert.Null(scene.GridAt(3, 0).dynamicRender.sprite);
		// One cleared ice cell is not enough: the popsicle is collected only once both of its
		// cells are clear.
		Assert.False(scene.popsicleController.popsicles[0].isCollected);
		Blast(scene, 3, 1);
		Assert.Null(scene.GridAt(3, 1).dynamicRender.sprite);
		Assert.True(scene.popsicleController.popsicles[0].isCollected);
		Assert.Equal(1, scene.popsicleController.collected);
		// Two ice layers and the popsicle.
		Assert.Equal(7, effects.Count);
	}

	[Fact]
	public void FinishedTurnsRaiseTheFountainToFourAndABoosterTurnDoesNot()
	{
		// PlayerPrefs outlives PlayerLoop.Reset, so the one breaker set here is still stored when
		// the second scene below is built.
		PlayerPrefs.SetInt("numberitem3", 1);
		Scene scene = Board.Level2();
		Tile fountain = scene.TileAt(4, 2);
		// Each finished turn raises the fountain by one step from fount_red1; it stops at
		// fount_red4, so the fourth turn leaves it there.
		foreach (string sprite in new[] { "fount_red2", "fount_red3", "fount_red4", "fount_red4" })
		{
			// Blue along row 7, far from the fountain.
			Board.Paint(scene, 7, "bbr", "..b");
			// Blue moves to (2, 7), making row 7 columns 0-2.
			scene.Swap(2, 6, 2, 7);
			scene.RunUntilIdle();
			Assert.Equal(sprite, fountain.mainRender.sprite.name);
		}
		Assert.Equal(4, fountain.tileData.data);

		scene = Board.Level2();
		fountain = scene.TileAt(4, 2);
		// The breaker dropped at (0, 7) spends the one stored item, but its turn does not raise
		// the fountain, which stays at fount_red1.
		scene.DragBooster(Booster.BoosterType.BREAKER, 0, 7);
		scene.RunUntilIdle();
		Assert.Equal(0, PlayerPrefs.GetInt("numberitem3"));
		Assert.Equal("fount_red1", fountain.mainRender.sprite.name);
	}

	[Fact]
	public void EveryTileTypeShowsItsOwnSprite()
	{
		// Built without Board.Calm, so every tile keeps the level's own type and colour.
		Scene scene = SceneBuilder.Build(2, 7);
		scene.RunUntilIdle();
		// Each entry holds a column, a row and the expected sprite name.
		string[] expected = {
			"1 0 bee", "2 0 coco1", "5 0 coco2", "6 0 cup", "7 0 yogurt", "0 1 muffin2", "8 1 icecube",
			"1 2 melon3", "4 2 fount_red1", "7 2 cow", "5 3 sugar3", "0 5 row_red", "3 5 col_blue",
			"6 5 bomb_green", "8 5 x_yellow", "1 6 rainbow", "4 6 magnet", "3 7 x_rainbow", "6 4 bomb_rainbow",
		};
		foreach (string cell in expected)
		{
			string[] words = cell.Split(' ');
			Assert.Equal(words[2], Sprite(scene, int.Parse(words[0]), int.Parse(words[1])));
		}
		Tile gem = scene.TileAt(0, 2);
		Assert.Equal(gem.tileData.tileColor.ToString(), gem.mainRender.sprite.name);

		// The caged gem shows its colour on the main renderer and the cage on the enhance
		// renderer.
		Tile caged = scene.TileAt(2, 4);
		Assert.Equal(caged.tileData.tileColor.ToString(), caged.mainRender.sprite.name);
		Assert.True(caged.enhanceRender.enabled);
		Assert.Equal("cage", caged.enhanceRender.sprite.name);

		Assert.Equal(5, scene.TileAt(7, 3).sugar_scr.slots.Length);
		SkeletonAnimation cow = scene.TileAt(7, 2).enhanceRender.gameObject.GetComponentInChildren<SkeletonAnimation>();
		Assert.Equal("normal", cow.PlayingAnimation);
	}

	[Fact]
	public void HitsThatDoNotCountAreGivenBack()
	{
		Scene scene = Board.Level2();
		Tile anchor = scene.TileAt(1, 2);
		Tile candy = scene.TileAt(7, 3);

		// A colour shown already, and one the candy has not, light nothing.
		MatchNextToCandy(scene, 'b');
		MatchNextToCandy(scene, 'b');
		MatchNextToCandy(scene, 'o');
		Assert.Equal(1, Lit(candy));
		Assert.Equal(4, candy.tileData.data);

		// Blasts in a turn with no match: the watermelon and the candy keep their layers.
		Blast(scene, 2, 3);
		Blast(scene, 7, 3);
		Assert.Equal(3, anchor.tileData.data);
		Assert.Equal("melon3", anchor.mainRender.sprite.name);
		Assert.Equal(4, candy.tileData.data);
		Assert.Equal(1, Lit(candy));
	}

	[Fact]
	public void ASecondCandyClearsWithoutASecondMagicBomb()
	{
		Scene scene = Board.Level2();
		// Five colours light every slot, and the last one sets off the bomb.
		foreach (char color in "brygp")
		{
			MatchNextToCandy(scene, color);
		}
		Assert.True(scene.tileSpawner.isProcessMagicBoom);

		// A new candy at (5, 5), lit through clears at (5, 4).
		Tile candy = scene.TileAt(5, 5);
		// The candy is made by hand: colour modifier, data 5 as the first candy had, and type
		// sugar.
		candy.tileData.tileModifierType = TileData.TileModifierType.color;
		candy.tileData.data = 5;
		Board.Set(candy, TileData.TileColor.blue, TileData.TileType.sugar);
		// Each pass waits for idle, sets (5, 4) to TileColor 0 to 4 (the values Paint writes for
		// b, r, g, y, p) and executes it beside the candy.
		for (int color = 0; color < 5; color++)
		{
			scene.RunUntilIdle();
			Tile next = scene.TileAt(5, 4);
			Board.Set(next, (TileData.TileColor)color);
			scene.mapController.ExecuteTile(next, next.grid, false);
			// The last pass is not run to idle, so the asserts below see the clears it started.
			scene.mapController.StartProcessingPhase(false);
		}
		// Its last colour clears it at once; a bomb would have taken every gem with it.
		Assert.True(candy.isOnClearingProcess);
		// Exactly one tile besides the candy may be clearing: the gem executed at (5, 4).
		Assert.Single(scene.mapController.gridList, grid => grid.GetTile() != null && grid.GetTile().isOnClearingProcess && grid.GetTile() != candy);
	}

	/// <summary>
	/// Put on the cell effect's prefab: records each effect made from it.
	/// </summary>
	public class EffectProbe : MonoBehaviour
	{
		/// <summary>
		/// Static and shared by every probe; each Watch call replaces it, dropping whatever an
		/// earlier scene recorded.
		/// </summary>
		static List<EffectProbe> made;

		public static List<EffectProbe> Watch(Scene scene)
		{
			made = new List<EffectProbe>();
			// Puts the probe on the prefab itself; the list returned below is the same object that
			// later Awake calls fill.
			scene.effectController.dynamicEffect.AddComponent<EffectProbe>();
			return made;
		}

		void Awake()
		{
			// PlayerLoop finds this private parameterless Awake by reflection and calls it once
			// per probe, when the probe's object is live.
			made.Add(this);
		}
	}
}
