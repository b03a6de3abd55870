/*
 * Drives the map editor end to end through simulated engine frames. Open starts Root, presses F1
 * and sets the edit mode, then each test feeds presses, releases and keys through Frame, Click,
 * Drag or ClickWindow and checks the floor, tile, area and sprite lists that MapMgr holds. Map
 * positions go through RootSystem.Camera.WorldToScreenPoint, while window presses are built from
 * the window rect with y flipped against the camera's pixel height. BoxHost and Type run the input
 * boxes alone inside their own GUI callback. Every test is in the "Engine" collection, so xUnit
 * runs them one at a time over the shared engine state.
 */
using System.Collections.Generic;
using System.IO;
using MelbeFen;
using MelbeFen.Map;
using MelbeFen.Map.Tool;
using MelbeFen.ToolBase;
using UnityEngine;
using Xunit;

/// <summary>
/// The map editor as the game opens it: Root, F1, then the mouse and keys through the engine's
/// input. Positions are given in world units and turned into screen pixels by the camera.
/// </summary>
[Collection("Engine")]
public class EditorTests
{
	/// <summary>
	/// Root gets 30 frames, F1 is held for one frame, and two idle frames follow before
	/// MapEditor.instance is read, so the editor must exist by then.
	/// </summary>
	static MapEditor Open(MapEditor.EditMode mode)
	{
		TestUtil.StartRoot();
		TestUtil.Step(30);
		TestUtil.Step(1, KeyCode.F1);
		TestUtil.Step(2);
		MapEditor.instance.CurrentEditMode = mode;
		return MapEditor.instance;
	}

	/// <summary>
	/// One frame of input: the held keys, the left (m0) and right (m1) button states, the cursor at
	/// the camera's screen point for the world position and no typed text, followed by one engine
	/// step.
	/// </summary>
	static void Frame(Vector3 world, bool m0, bool m1, params KeyCode[] keys)
	{
		Engine.SetInput(keys, m0, m1, RootSystem.Camera.WorldToScreenPoint(world), "");
		Engine.Step();
	}

	/// <summary>
	/// A press frame and a release frame at the same point, with the same keys held in both, so a
	/// modifier such as LeftShift or P is down for the whole click.
	/// </summary>
	static void Click(Vector3 world, params KeyCode[] keys)
	{
		Frame(world, true, false, keys);
		Frame(world, false, false, keys);
	}

	/// <summary>
	/// Three frames: press at from, move to to with the button still held, then release at to. No
	/// keys are held.
	/// </summary>
	static void Drag(Vector3 from, Vector3 to)
	{
		Frame(from, true, false);
		Frame(to, true, false);
		Frame(to, false, false);
	}

	// A press at (x, y) inside the window (GUI coordinates), then the typed text the next frame.
	static void ClickWindow<T>(float x, float y, string typed = "") where T : ToolWindow
	{
		Rect rect = MapEditor.instance.GetComponent<T>().getWindowRect();
		// GUI rects measure y down from the top, while input positions count pixels up from the
		// bottom, so y is flipped. For example, with rect.y 10, y 74 and a camera 480 pixels high,
		// the press lands at 480 - 84 = 396.
		Vector2 pos = new Vector2(rect.x + x, RootSystem.Camera.pixelHeight - (rect.y + y));
		Engine.SetInput(null, true, false, pos, "");
		Engine.Step();
		// The typed text arrives on the release frame, after the press has put the field under the
		// cursor.
		Engine.SetInput(null, false, false, pos, typed);
		Engine.Step();
	}

	static List<Tile> Tiles { get { return MapMgr.instance.TileMgr.getTileList(); } }
	/// <summary>
	/// Throws ArgumentOutOfRangeException when the tile list is empty, because the index is then
	/// -1.
	/// </summary>
	static Tile LastTile { get { return Tiles[Tiles.Count - 1]; } }

	// A point of a tile away from its pivot and corner handles, where a press grabs the tile.
	static Vector3 Grab(Tile tile)
	{
		// A point 15% of the way from the top-left to the bottom-right corner. With TL (0, 0) and
		// BR (32, -64) it gives (4.8, -9.6).
		return tile.getTL() + (tile.getBR() - tile.getTL()) * 0.15f;
	}

	static Tile NewTile(Vector3 pos)
	{
		// Builds a one-frame Grass tile with centre (16, 32) and registers it through
		// TileMgr.entryTile. Callers step a frame after creating tiles and before clicking them.
		Tile tile = Tile.Create().AddComponent<Tile>();
		tile.loadImage("data/Map/TestMap/Grass.png", 1, new Vector2(16, 32));
		MapMgr.instance.TileMgr.entryTile(tile, pos);
		return tile;
	}

	static void AssertNear(Vector2 expected, Vector3 actual)
	{
		// Only x and y are compared, each within ±0.01. z is ignored.
		Assert.InRange(actual.x, expected.x - 0.01f, expected.x + 0.01f);
		Assert.InRange(actual.y, expected.y - 0.01f, expected.y + 0.01f);
	}

	[Fact]
	public void F1_OpensEditor_AndClickOnEmptyGroundMakesFloor()
	{
		MapEditor editor = Open(MapEditor.EditMode.cFloor);
		Assert.Same(editor, MapMgr.instance.Editor);
		List<Floor> floors = MapMgr.instance.FloorMgr.getFloorList();
		int count = floors.Count;
		Click(new Vector3(0, -40));
		Assert.Equal(count + 1, floors.Count);
		AssertNear(new Vector2(0, -40), floors[count].getPosition());
		// A new floor starts with its vector 64 to the right.
		AssertNear(new Vector2(64, 0), floors[count].getScaledVector());
		// Dragging the selected tip point moves only the tip.
		Click(new Vector3(64, -40));
		// The click at (64, -40) hits the tip at 0 + 64, and dragging it 20 up changes the vector
		// to (64, 20) while the start stays at (0, -40).
		Drag(new Vector3(64, -40), new Vector3(64, -20));
		AssertNear(new Vector2(64, 20), floors[count].getScaledVector());
	}

	[Fact]
	public void DetailWindow_JoinsShiftSelectedFloorPointsAtTheirMiddle()
	{
		Open(MapEditor.EditMode.cFloor);
		List<Floor> floors = MapMgr.instance.FloorMgr.getFloorList();
		Click(new Vector3(0, -40));
		Click(new Vector3(0, -70));
		Floor a = floors[floors.Count - 2], b = floors[floors.Count - 1];
		// Shift-clicking keeps both picks: the tip of a at (64, -40) and the start of b at (0,
		// -70).
		Click(new Vector3(64, -40), KeyCode.LeftShift);
		Click(new Vector3(0, -70), KeyCode.LeftShift);
		Assert.Equal(2, MapEditor.instance.getSelectedFloor().Count);
		// "点の結合" sits right of the drop-through box on the third row.
		ClickWindow<InformationWindow>(130, 74);
		// The middle of (64, -40) and (0, -70) is (32, -55). Because b's far end stays at (64,
		// -70), b's vector becomes (32, -15).
		AssertNear(new Vector2(32, -55), a.getPosition() + a.getScaledVector());
		AssertNear(new Vector2(32, -55), b.getPosition());
		AssertNear(new Vector2(64, -70), b.getPosition() + b.getScaledVector());
	}

	[Fact]
	public void TileMode_ClickMakesTileOfCurrentSprite_DragMovesIt()
	{
		Open(MapEditor.EditMode.cTile);
		int count = Tiles.Count;
		Click(new Vector3(0, -40));
		Assert.Equal(count + 1, Tiles.Count);
		Tile tile = LastTile;
		Assert.Equal(0, tile.getIndex());
		AssertNear(new Vector2(0, -40), tile.Position);
		Vector3 grab = Grab(tile);
		// This click selects the tile, as the next line asserts, before the drag.
		Click(grab);
		Assert.Equal(new List<Tile> { tile }, MapEditor.instance.getSelectedTile());
		Drag(grab, grab + new Vector3(30, 10));
		// Dragging by (30, 10) moves the position from (0, -40) to (30, -30).
		AssertNear(new Vector2(30, -30), tile.Position);
	}

	[Fact]
	public void Tile_CornerHandleScales_PivotHandleRotates()
	{
		Open(MapEditor.EditMode.cTile);
		Tile tile = NewTile(new Vector3(0, -40));
		TestUtil.Step(1);
		Click(Grab(tile));
		// The pivot handle starts 10 left of the pivot at (0, -40) and is dragged to 10 above it.
		// Turning from pointing left (180°) to pointing up (90°) is -90°.
		Drag(new Vector3(-10, -40), new Vector3(0, -30));
		Assert.InRange(tile.DrawAngle, -90.01f, -89.99f);
		tile.DrawAngle = 0;
		Vector3 br = tile.getBR();
		Drag(br, br + new Vector3(16, -16));
		Assert.InRange(tile.DrawScale.x, 1.49f, 1.51f);
		Assert.InRange(tile.DrawScale.y, 1.49f, 1.51f);
	}

	[Fact]
	public void DetailWindow_TypedPositionMovesSelectedTile()
	{
		Open(MapEditor.EditMode.cTile);
		Tile tile = NewTile(new Vector3(0, -40));
		TestUtil.Step(1);
		Click(Grab(tile));
		// z is kept so the next assertions show that the typed field changed x alone.
		float z = tile.Position.z;
		// The tile column's position row: label at x 220, then the x and y fields 48 wide.
		ClickWindow<InformationWindow>(280, 40, "\b\b\b\b\b\b\b\b50");
		AssertNear(new Vector2(50, -40), tile.Position);
		Assert.Equal(z, tile.Position.z);
	}

	[Fact]
	public void AreaMode_KindChosenInDetailWindow_ClickMakesThatArea_FieldsEditIt()
	{
		Open(MapEditor.EditMode.cArea);
		// The kind list is laid out from (8, 20) in rows of 20: row 2 is the BGM change.
		ClickWindow<InformationWindow>(50, 70);
		Assert.Equal(MapEditor.AreaKind.cChangeBgm, MapEditor.instance.CurrentAreaMode);
		Click(new Vector3(0, -40));
		List<MapAreaObjBase> areas = MapMgr.instance.AreaObjMgr.AreaList;
		BgmChangeArea area = Assert.IsType<BgmChangeArea>(areas[areas.Count - 1]);
		AssertNear(new Vector2(0, -40), area.Position);
		Click(new Vector3(0, -15));
		// The file name row of the area column (x 160, third row at y 68).
		ClickWindow<InformationWindow>(230, 78, "Stage1");
		Assert.Equal("Stage1", area.FileName);
	}

	[Fact]
	public void ShiftDragSelectsTilesInsideBox_ClickOnWindowLeavesMapAlone()
	{
		Open(MapEditor.EditMode.cTile);
		Tile a = NewTile(new Vector3(0, -40)), b = NewTile(new Vector3(40, -40)), c = NewTile(new Vector3(120, -40));
		TestUtil.Step(1);
		// The box from (-20, 0) to (70, -50) holds the tiles at x 0 and 40 but not the one at 120,
		// and only after the release is the selection checked.
		Frame(new Vector3(-20, 0), true, false, KeyCode.LeftShift);
		Frame(new Vector3(70, -50), true, false, KeyCode.LeftShift);
		Frame(new Vector3(70, -50), false, false, KeyCode.LeftShift);
		Assert.Equal(new List<Tile> { a, b }, MapEditor.instance.getSelectedTile());
		// A press on the command window's label row neither selects nor creates on the map.
		int count = Tiles.Count;
		ClickWindow<MapEditorCommandWindow>(100, 50);
		Assert.Equal(count, Tiles.Count);
		Assert.Equal(2, MapEditor.instance.getSelectedTile().Count);
	}

	[Fact]
	public void P_ClickSetsParentOfSelection_DeleteAndRightButtonDelete()
	{
		Open(MapEditor.EditMode.cTile);
		Tile a = NewTile(new Vector3(0, -40)), b = NewTile(new Vector3(40, -40));
		TestUtil.Step(1);
		Click(Grab(b));
		// With b selected, a P-click on a makes a b's parent. The P-click on empty ground then
		// clears the link.
		Click(Grab(a), KeyCode.P);
		Assert.Same(a, b.Parent);
		Click(new Vector3(-60, -60), KeyCode.P);
		Assert.Null(b.Parent);
		Click(Grab(b));
		// Delete is pressed with no button down and the cursor away from the tiles, so it acts on
		// the selected b alone.
		Frame(new Vector3(-60, -60), false, false, KeyCode.Delete);
		// A right-button press and release over a removes a as well.
		Frame(Grab(a), false, true);
		Frame(Grab(a), false, false);
		Assert.DoesNotContain(a, Tiles);
		Assert.DoesNotContain(b, Tiles);
	}

	[Fact]
	public void CommandWindow_ModeAndSprites_AddChooseDelete()
	{
		Open(MapEditor.EditMode.cFloor);
		MapEditor editor = MapEditor.instance;
		ClickWindow<MapEditorCommandWindow>(100, 30);
		Assert.Equal(MapEditor.EditMode.cTile, editor.CurrentEditMode);
		var sprites = MapMgr.instance.TileMgr.getTileSpriteInfo();
		int count = sprites.Count;
		string added = Path.GetFullPath("data/Map/TestMap/Cloud.spr");
		// The stubbed dialog returns an absolute path, and the assertion below expects the stored
		// path to be relative.
		RootSystem.OpenLoadFileDialog = filter => new List<string> { added };
		// Sprite rows start at y 64, one 20-pixel row per sprite, and the row of sprite buttons
		// follows them, so buttons + 10 hits the middle of that row.
		float buttons = 64 + 20 * count;
		ClickWindow<MapEditorCommandWindow>(50, buttons + 10);
		Assert.Equal(count + 1, sprites.Count);
		Assert.Equal("data/Map/TestMap/Cloud.spr", sprites[count].getPath());
		// After the add, that row has moved 20 down, so the same y now hits the new Cloud entry
		// and chooses it.
		ClickWindow<MapEditorCommandWindow>(50, buttons + 10);
		Assert.Equal("data/Map/TestMap/Cloud.spr", editor.CurrentTilePath);
		Click(new Vector3(0, -40));
		Assert.Equal(count, LastTile.getIndex());
		// The button row now sits at buttons + 20, and x 150 hits its delete button. Deleting the
		// current sprite falls back to the first sprite.
		ClickWindow<MapEditorCommandWindow>(150, buttons + 30);
		Assert.Equal(count, sprites.Count);
		Assert.Equal(sprites[0].getPath(), editor.CurrentTilePath);
		TestUtil.Step(1);
		// Tiles that used the removed sprite must still hold a non-negative index after a frame.
		Assert.All(Tiles, t => Assert.True(t.getIndex() >= 0));
	}

	[Fact]
	public void CommandWindow_SaveThenLoad_GivesBackFloorsTilesParentsAndScrollLimits()
	{
		Open(MapEditor.EditMode.cFloor);
		string path = Path.GetFullPath("data/Map/TestMap/EditorTestSave.mapdata");
		try
		{
			Click(new Vector3(0, -40));
			int floors = MapMgr.instance.FloorMgr.getFloorList().Count;
			Vector2 max = CameraSetting.ScrollMax;
			// Find returns null when no tile has a parent, so the opened map must contain a child
			// tile for this test to run.
			Tile child = Tiles.Find(t => t.Parent != null);
			int parent = MapMgr.instance.TileMgr.getTileIndex(child.Parent);
			RootSystem.OpenSaveFileDialog = filter => new List<string> { path };
			// The map buttons are the row below the sprite list and its buttons.
			System.Func<float> map = () => 64 + 20 * MapMgr.instance.TileMgr.getTileSpriteInfo().Count + 24 + 10;
			ClickWindow<MapEditorCommandWindow>(150, map());
			Assert.Equal(17, new FileInfo(path).Length);
			Assert.True(File.Exists(Path.ChangeExtension(path, "sprlist")));

			// Loading another map and zeroing ScrollMax makes sure the values checked afterwards
			// can only come from the saved file.
			MapMgr.instance.loadData("data/Map/TestMap/SubField.mapdata");
			CameraSetting.ScrollMax = Vector2.zero;
			RootSystem.OpenLoadFileDialog = filter => new List<string> { path };
			ClickWindow<MapEditorCommandWindow>(50, map());
			Assert.Equal(floors, MapMgr.instance.FloorMgr.getFloorList().Count);
			Assert.Equal(max, CameraSetting.ScrollMax);
			child = Tiles.Find(t => t.Parent != null);
			Assert.Equal(parent, MapMgr.instance.TileMgr.getTileIndex(child.Parent));
			Assert.Equal("Grass.png", Path.GetFileName(MapMgr.instance.TileMgr.getTileSpriteInfo()[0].getPath()));
		}
		finally
		{
			// File.Delete does nothing for a missing file, so all four extensions can be removed
			// whether or not each one was written.
			foreach (string ext in new[] { "mapdata", "floor", "tile", "sprlist" })
				File.Delete(Path.ChangeExtension(path, ext));
		}
	}

	[Fact]
	public void RepeatedClicksOnStackedTiles_CycleThroughThem()
	{
		Open(MapEditor.EditMode.cTile);
		// Both tiles sit at the same spot, so every click lands on both.
		Tile a = NewTile(new Vector3(0, -40)), b = NewTile(new Vector3(0, -40));
		TestUtil.Step(1);
		List<Tile> picked = new List<Tile>();
		for (int i = 0; i < 3; ++i)
		{
			Click(Grab(a));
			picked.Add(Assert.Single(MapEditor.instance.getSelectedTile()));
		}
		Assert.NotSame(picked[0], picked[1]);
		// Clicks alternate between the two stacked tiles: the first and third pick the same tile,
		// and the second picks the other one.
		Assert.Same(picked[0], picked[2]);
	}

	[Fact]
	public void CopyPaste_CopiesWholeGroup_PastedChildLinksToPastedParent()
	{
		Open(MapEditor.EditMode.cTile);
		Tile a = NewTile(new Vector3(0, -40)), b = NewTile(new Vector3(40, -40));
		b.Parent = a;
		TestUtil.Step(1);
		Click(Grab(b));
		Frame(Grab(b), false, false, KeyCode.LeftControl, KeyCode.C);
		int count = Tiles.Count;
		Frame(new Vector3(80, -40), false, false, KeyCode.LeftControl, KeyCode.V);
		// Copying the child b copies its parent a too. The pair is appended with the parent first
		// and the child after it.
		Assert.Equal(count + 2, Tiles.Count);
		Tile a2 = Tiles[count], b2 = Tiles[count + 1];
		Assert.Null(a2.Parent);
		Assert.Same(a2, b2.Parent);
		AssertNear(new Vector2(40, -40), a2.Position);
		Assert.Same(a, b.Parent);
	}

	[Fact]
	public void RightButtonOnParent_DeletesIt_AndUnlinksChild()
	{
		Open(MapEditor.EditMode.cTile);
		Tile a = NewTile(new Vector3(0, -40)), b = NewTile(new Vector3(40, -40));
		b.Parent = a;
		TestUtil.Step(1);
		// A right-button press and release on the parent alone, without selecting it first.
		Frame(Grab(a), false, true);
		Frame(Grab(a), false, false);
		Assert.DoesNotContain(a, Tiles);
		Assert.Contains(b, Tiles);
		Assert.Null(b.Parent);
	}

	/// <summary>
	/// Calls the Box delegate in each OnGUI pass and keeps its latest return value, so a test can
	/// read what an input box's update returned during the GUI pass.
	/// </summary>
	class BoxHost : MonoBehaviour
	{
		public System.Func<bool> Box;
		public bool Result;
		void OnGUI() { Result = Box(); }
	}

	static bool Type(BoxHost host, string text)
	{
		// One frame with no button down and only typed text. It returns what the box reported in
		// that frame.
		Engine.SetInput(null, false, false, Vector2.zero, text);
		Engine.Step();
		return host.Result;
	}

	[Fact]
	public void InputBoxes_AcceptOnlyTextThatReadsAsTheirType()
	{
		Engine.Reset();
		FloatInputBox f = new FloatInputBox();
		IntInputBox n = new IntInputBox();
		Vector2InputBox v = new Vector2InputBox();
		BoxHost host = new GameObject().AddComponent<BoxHost>();
		Rect rect = new Rect(0, 0, 48, 20);
		host.Box = () => f.update(rect, 8);
		// A press inside the 48×20 rect focuses the float box.
		Engine.SetInput(null, true, false, new Vector2(10, 470), "");
		Engine.Step();
		// Backspace then "-" leaves "-", which is not a float.
		Assert.False(Type(host, "\b-"));
		f.setValue(0);
		// The field still holds "-" from the earlier frame, and setValue(0) does not change that
		// text, so typing "2.5" makes "-2.5".
		Assert.True(Type(host, "2.5"));
		Assert.Equal(-2.5f, f.getValue());
		// "-2.5x" does not parse, so the update reports false and the value stays -2.5.
		Assert.False(Type(host, "x"));
		Assert.Equal(-2.5f, f.getValue());

		host.Box = () => n.update(rect, 8);
		// "1.5" is not an int, so the value stays 0.
		Assert.False(Type(host, "\b\b\b\b\b\b1.5"));
		Assert.Equal(0, n.getValue());
		Assert.True(Type(host, "\b\b\b12"));
		Assert.Equal(12, n.getValue());

		// The y field is the same size right of the x field.
		host.Box = () => v.update(rect, 8);
		// x 60 is past the 48-wide x field, inside the y field. Only y takes the 7, and x stays 0.
		Engine.SetInput(null, true, false, new Vector2(60, 470), "");
		Engine.Step();
		Assert.True(Type(host, "\b7"));
		Assert.Equal(new Vector2(0, 7), v.getValue());
	}
}
