using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MelbeFen;
using MelbeFen.Basis;
using MelbeFen.Doll;
using MelbeFen.Image;
using MelbeFen.Map;
using MelbeFen.Sound;
using MelbeFen.ToolBase;
using UnityEngine;
using Xunit;

/// <summary>
/// The stage as Root starts it: TestMap/MainField's floors, tiles, wind, areas made in code,
/// sound, camera and the debug displays.
/// </summary>
[Collection("Engine")]
public class StageTests
{
	/// <summary>
	/// A doll type for DollCreateArea that counts how many were made.
	/// </summary>
	public class CountDoll : DollObject
	{
		public static int Made;
		public CountDoll() { Made++; }
	}

	static string captureLog(Action action)
	{
		StringWriter writer = new StringWriter();
		TextWriter saved = Console.Out;
		Console.SetOut(writer);
		try { action(); }
		finally { Console.SetOut(saved); }
		return writer.ToString();
	}

	static DollObject player { get { return RootSystem.getPlayerObject(); } }

	static byte[] save(Action<BinaryData> write, string path)
	{
		BinaryData data = new BinaryData();
		write(data);
		data.commit();
		data.saveFile(path);
		return data.getData();
	}

	static void near(Vector2 expected, Vector2 actual, float margin = 0.01f)
	{
		Assert.True((expected - actual).magnitude <= margin, "expected " + expected + " got " + actual);
	}

	[Fact]
	public void RootLoadsMainField_PlayerLandsOnTheFloorUnderItsStart()
	{
		string log = captureLog(() => TestUtil.StartRoot());
		Assert.Contains("[MapMgr] Stage Data Loaded.", log);
		Assert.Equal("MainField", MapMgr.instance.CurrentAreaName);
		Assert.Equal(6, MapMgr.instance.FloorMgr.getFloorList().Count);
		Assert.Equal(3, MapMgr.instance.TileMgr.getTileList().Count);

		TestUtil.Step(1);
		Assert.True(player);
		TestUtil.Step(40);
		Assert.False(player.isAir());
		Assert.Equal("Wait", player.getMotionName());
		near(new Vector2(-200, -100), player.transform.position, 1.01f);
	}

	[Fact]
	public void Floors_SaveLoad_Snap_RayCastModes_Collision_AndThePlayerWalksOnThem()
	{
		TestUtil.StartRoot();
		FloorMgr mgr = MapMgr.instance.FloorMgr;
		Func<string> describe = () => string.Join(";", mgr.getFloorList().Select(f => f.getPosition() + " " + f.getScaledVector() + " " + f.IsThrough));
		mgr.getFloorList()[3].IsThrough = true;
		string before = describe();
		string path = Path.GetTempFileName();
		byte[] bytes = save(d => mgr.saveData(ref d), path);
		Assert.Equal(6 * 33, bytes.Length);
		mgr.loadData(new BinaryData(path));
		File.Delete(path);
		Assert.Equal(before, describe());
		List<Floor> floors = mgr.getFloorList();

		// Ray from the right to the left crosses the right wall, then the left wall.
		FloorMgr.HitInfo info = new FloorMgr.HitInfo();
		Vector3 from = new Vector3(800, -50), vec = new Vector3(-1200, 0);
		Assert.Same(floors[4], mgr.rayCastFloor(ref info, from, vec, FloorMgr.RayCastMode.cFirstHit));
		near(new Vector2(-300, -50), info.HitPosition);
		Assert.Same(floors[5], mgr.rayCastFloor(ref info, from, vec, FloorMgr.RayCastMode.cNearest));
		near(new Vector2(700, -50), info.HitPosition);
		Assert.Equal(-1100f, info.ContactAmount, 2);
		Assert.Same(floors[4], mgr.rayCastFloor(ref info, from, vec, FloorMgr.RayCastMode.cFarthest));
		Assert.Null(mgr.rayCastFloor(ref info, new Vector3(0, 0), new Vector3(0, 50)));

		// Near the ground: within the margin across it and past its ends, strictly.
		Assert.True(mgr.collisionFloor(floors[0], new Vector3(0, -97), 3.5f));
		Assert.False(mgr.collisionFloor(floors[0], new Vector3(0, -97), 3.0f));
		Assert.True(mgr.collisionFloor(floors[0], new Vector3(-304, -100), 5.0f));
		Assert.False(mgr.collisionFloor(floors[0], new Vector3(-306, -100), 5.0f));

		// End points closer than 4 join an existing end point; at 4 they stay.
		mgr.entryFloor(new Vector3(-298, 502), new Vector3(100, 0));
		near(new Vector2(-300, 500), floors[6].getPosition(), 0);
		mgr.entryFloor(new Vector3(600, 480), new Vector3(99, 21));
		near(new Vector2(700, 500), floors[7].getPosition() + floors[7].getScaledVector(), 0.001f);
		mgr.entryFloor(new Vector3(-296, 500), new Vector3(0, 50));
		near(new Vector2(-296, 500), floors[8].getPosition(), 0);
		// Both ends joining the same end point make no floor.
		mgr.entryFloor(new Vector3(-299, 501), new Vector3(1, -1));
		Assert.Equal(9, floors.Count);

		// The player runs right, climbs the step and stops at the right wall.
		TestUtil.Step(90, KeyCode.RightArrow);
		Assert.InRange(player.transform.position.x, 650f, 700f);
		Assert.InRange(player.transform.position.y, -91f, -88f);
	}

	[Fact]
	public void Tiles_LoadSaveRoundTrip_ParentsJoined_ChildFollows_ScrollAmount_RotateDetailsWithoutOffset()
	{
		TestUtil.StartRoot();
		TileMgr mgr = MapMgr.instance.TileMgr;
		List<Tile> tiles = mgr.getTileList();
		Assert.Equal(new[] { "Grass", "Flower", "Cloud" }.Select(n => "data/Map/TestMap/" + n + ".png"), mgr.getTileSpriteInfo().Select(s => s.getPath()));
		Assert.Equal(new Vector2(16, 32), mgr.getTileSpriteInfo()[0].getTexture().Center);
		Assert.Same(tiles[1], tiles[0].Parent);
		Assert.Equal(1, tiles[0].getIndex());
		Assert.True(tiles[1].IsApplyLocalWind);
		Assert.Equal(-1, tiles[2].getLayer());
		Assert.Equal(new Vector2(0.5f, 0.5f), tiles[2].ScrollAmount);

		// The sprite list saved beside the map is the shipped list, and loads back.
		string list = "data/Map/TestMap/StageTest.sprlist";
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			mgr.saveSpriteList(list);
			Assert.Equal(File.ReadAllText("data/Map/TestMap/MainField.sprlist"), File.ReadAllText(list));
			mgr.loadSpriteList(list);
			Assert.Equal(3, mgr.getTileSpriteInfo().Count);

			// A culture with a comma decimal writes and reads the same list.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			mgr.getTileSpriteInfo()[0].getTexture().Center = new Vector2(16.5f, 32);
			mgr.saveSpriteList(list);
			mgr.loadSpriteList(list);
			Assert.Equal(new Vector2(16.5f, 32), mgr.getTileSpriteInfo()[0].getTexture().Center);
			Assert.Equal("data/Map/TestMap/Grass.png", mgr.getTileSpriteInfo()[0].getPath());
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
			File.Delete(list);
		}

		// With OffsetRate 0 the rotate details still go through the file.
		foreach (Tile.WindPower w in tiles[1].WindInfo)
		{
			w.OffsetRate = 0;
			w.RotateRestore = 0.25f;
			w.RotateFriction = 0.75f;
		}
		string path = Path.GetTempFileName();
		byte[] saved = save(d => mgr.saveData(ref d), path);
		mgr.loadData(new BinaryData(path));
		tiles = mgr.getTileList();
		Assert.Equal(saved, save(d => mgr.saveData(ref d), path));
		File.Delete(path);
		Assert.Same(tiles[1], tiles[0].Parent);
		Assert.Equal(0.25f, tiles[1].WindInfo[3].RotateRestore);
		Assert.Equal(0.75f, tiles[1].WindInfo[3].RotateFriction);

		// The child keeps its distance and direction (32 above) when the parent moves.
		tiles[1].Position.x = -40;
		TestUtil.Step(1);
		near(new Vector2(-40, -68), tiles[0].Position);

		// With the camera moved, the half-scrolling cloud is drawn shifted by half of it.
		TestUtil.Step(30, KeyCode.RightArrow);
		Vector3 cam = CameraSetting.GetPosition();
		Assert.True(cam.x > 50);
		near(new Vector2(100 + cam.x * 0.5f, 150 + cam.y * 0.5f), tiles[2].transform.position);
		near(tiles[1].Position, tiles[1].transform.position);

		// A loop of parents above a tile is broken where the walk up comes back.
		tiles[1].Parent = tiles[2];
		tiles[2].Parent = tiles[1];
		Assert.Same(tiles[1], tiles[0].Root);
		Assert.Null(tiles[1].Parent);
		TestUtil.Step(1);
	}

	[Fact]
	public void Wind_PlayerRunningPastTheGrass_SwaysItsCorners_ThenTheySettle()
	{
		TestUtil.StartRoot();
		Tile grass = MapMgr.instance.TileMgr.getTileList()[1];
		Func<float> sway = () => grass.WindInfo.Sum(w => w.Offset.magnitude + Mathf.Abs(w.Rotate));
		TestUtil.Step(30);
		Assert.Equal(0f, sway());

		float max = 0;
		for (int i = 0; i < 15; ++i)
		{
			TestUtil.Step(1, KeyCode.RightArrow);
			max = Mathf.Max(max, sway());
		}
		Assert.True(max > 0.01f, "sway " + max);
		Assert.Equal(grass.WindInfo[0].Offset, grass.VtxOffsetLT);

		// Switched off while swaying, the grass still settles back.
		grass.IsApplyLocalWind = false;
		TestUtil.Step(200);
		Assert.True(sway() < max * 0.01f, "settled " + sway() + " of " + max);
		Assert.Equal(grass.WindInfo[0].Offset, grass.VtxOffsetLT);

		// A swaying child keeps the angle its parent gives it; its own sway is added only when drawn.
		Tile flower = MapMgr.instance.TileMgr.getTileList()[0];
		flower.IsApplyLocalWind = true;
		foreach (Tile.WindPower w in flower.WindInfo)
		{
			w.RotateRate = 0.5f;
		}
		for (int i = 0; i < 15; ++i)
		{
			TestUtil.Step(1, KeyCode.LeftArrow);
			Assert.InRange(flower.DrawAngle, -0.001f, 0.001f);
		}
		Assert.True(flower.WindInfo.Max(w => Mathf.Abs(w.Rotate)) > 0.1f);

		// A circle wind points away from its centre and fades outward; a directional one points its
		// way. Both are decoded from the wind texture.
		WindMgr wind = MapMgr.instance.WindMgr;
		Vector3 at = new Vector3(100, 50), left = new Vector3(-100, 50);
		wind.addWind(new WindMgr.WindInfo { Type = WindMgr.WindInfo.TypeId.cCircle, Pos = at, Size = Vector2.one * 128 });
		wind.addWind(new WindMgr.WindInfo { Type = WindMgr.WindInfo.TypeId.cDirectionalCircle, Pos = left, Size = Vector2.one * 128, Direction = new Vector2(-1, 0) });
		wind.update();
		near(new Vector2(0.395f, 0.395f), wind.getWindVector(at + new Vector3(20, 20)), 0.05f);
		Assert.True(wind.getWindVector(at + new Vector3(2, 2)).magnitude < 0.3f);
		near(new Vector2(-1, 0), wind.getWindVector(left), 0.05f);
	}

	[Fact]
	public void MapAreas_DollCreate_OnceAndWaitAway_Bgm_MapChange_StartPos()
	{
		TestUtil.StartRoot();
		TestUtil.Step(30);
		MapMgr map = MapMgr.instance;
		Vector3 at = player.transform.position;

		// Dolls by name: at prepare, on entry (once while the player stays), an unknown name is logged.
		DollObject.Regist("Count", typeof(CountDoll));
		CountDoll.Made = 0;
		DollCreateArea onEntry = new DollCreateArea(at, 10) { DollName = "Count", Offset = new Vector3(5, 20) };
		map.AreaObjMgr.regist(new DollCreateArea(new Vector3(-250, 0), 10) { DollName = "Count", IsPrepareCreate = true });
		map.AreaObjMgr.regist(onEntry);
		map.AreaObjMgr.regist(new DollCreateArea(at, 10) { DollName = "Nobody" });
		map.AreaObjMgr.prepare();
		Assert.Equal(1, CountDoll.Made);
		string log = captureLog(() => TestUtil.Step(1));
		Assert.Equal(2, CountDoll.Made);
		Assert.Contains("[DollCreateArea] Nobodyが生成できませんでした", log);
		near(at + new Vector3(5, 20), UnityEngine.Object.FindObjectsOfType<CountDoll>().Single(d => d.transform.position.x != -250).transform.position, 0);
		TestUtil.Step(3);
		Assert.Equal(2, CountDoll.Made);
		onEntry.Position = new Vector3(1000, 0);
		TestUtil.Step(1);
		onEntry.Position = at;
		TestUtil.Step(1);
		Assert.Equal(3, CountDoll.Made);

		// IsWaitAway off: every frame inside. IsOnce: once, even after leaving and coming back.
		onEntry.IsWaitAway = false;
		TestUtil.Step(2);
		Assert.Equal(5, CountDoll.Made);
		map.AreaObjMgr.clear();
		DollCreateArea once = new DollCreateArea(at, 10) { DollName = "Count", IsOnce = true, IsWaitAway = false };
		map.AreaObjMgr.regist(once);
		TestUtil.Step(3);
		once.Position = new Vector3(1000, 0);
		TestUtil.Step(1);
		once.Position = at;
		TestUtil.Step(2);
		Assert.Equal(6, CountDoll.Made);
		map.AreaObjMgr.clear();

		// Bgm: loaded at prepare, played on track 0 at the area's volume on entry.
		map.AreaObjMgr.regist(new BgmChangeArea(at, 10) { FileName = "Silent", Volume = 0.3f });
		map.AreaObjMgr.prepare();
		TestUtil.Step(1);
		AudioSource track = BgmMgr.instance.getAudioSource(0);
		Assert.True(track.isPlaying);
		Assert.Equal("Silent", track.clip.name);
		Assert.Equal(0.3f, track.volume);
		map.AreaObjMgr.clear();

		// Map change on entry; without a locator the player starts at the origin.
		map.AreaObjMgr.regist(new MapChangeArea(at, 10) { TargetMap = "TestMap", TargetArea = "SubField" });
		TestUtil.Step(1);
		Assert.Equal("SubField", map.CurrentAreaName);
		Assert.Equal(3, map.FloorMgr.getFloorList().Count);
		Assert.Single(map.TileMgr.getTileList());
		near(Vector2.zero, player.transform.position, 0);
		map.AreaObjMgr.clear();

		// A locator's position is where changeStage puts the player.
		map.AreaObjMgr.regist(new StartPosLocatorArea(new Vector3(-100, 50)) { StartPosId = 1 });
		map.changeStage("TestMap", "MainField", 1);
		near(new Vector2(-100, 50), player.transform.position, 0);
		near(new Vector2(-100, 50), player.MainCharaPoint.transform.position, 0);
	}

	[Fact]
	public void Sound_SoundMgrLoadsEachPathOnceAndTakesItsSixteenSourcesInTurn_BgmMgrPlaysStopsAndSetsVolume()
	{
		TestUtil.StartRoot();
		SoundMgr sound = SoundMgr.instance;
		sound.loadSound("a", "data/Silent.ogg");
		sound.loadSound("b", "data/Silent.ogg");
		List<AudioSource> sources = Enumerable.Range(0, 16).Select(i => sound.getAudioSource()).ToList();
		Assert.Equal(16, sources.Distinct().Count());
		Assert.Same(sources[0], sound.getAudioSource());
		for (int i = 0; i < 16; ++i)
		{
			sound.playSound(i % 2 == 0 ? "a" : "b");
		}
		// The 17th call above moved the turn on by one: the first play went to sources[1].
		Assert.All(sources, s => Assert.True(s.isPlaying));
		Assert.Single(sources.Select(s => s.clip).Distinct());
		Assert.NotNull(sources[0].clip);

		BgmMgr bgm = BgmMgr.instance;
		bgm.loadSound("bgm", "data/Silent.ogg");
		bgm.playSound("bgm");
		Assert.True(bgm.getAudioSource(0).isPlaying);
		Assert.False(bgm.getAudioSource(1).isPlaying);
		bgm.setVolume(0.2f);
		Assert.All(new[] { 0, 1, 2 }, t => Assert.Equal(0.2f, bgm.getAudioSource(t).volume));
		bgm.stopSound("bgm");
		Assert.False(bgm.getAudioSource(0).isPlaying);
	}

	[Fact]
	public void Camera_FollowsByChaseRate_KeepsWithinScrollLimits_QuakesForItsFrames()
	{
		TestUtil.StartRoot();
		TestUtil.Step(30);
		// The player at x -200 is left of the stage's limit 0..400; y -100 is below 0..200.
		near(new Vector2(0, 0), CameraSetting.GetPosition(), 0);

		TestUtil.Step(25, KeyCode.RightArrow);
		Vector3 before = CameraSetting.GetPosition();
		TestUtil.Step(1, KeyCode.RightArrow);
		float target = player.transform.position.x;
		Assert.InRange(before.x, 1f, 399f);
		Assert.Equal(before.x + (target - before.x) * 0.25f, CameraSetting.GetPosition().x, 3);

		TestUtil.Step(60, KeyCode.RightArrow);
		near(new Vector2(400, 0), CameraSetting.GetPosition(), 0);

		CameraSetting.setQuake(10, 2);
		TestUtil.Step(1);
		Assert.NotEqual(new Vector3(400, 0, -10), CameraSetting.GetPosition());
		TestUtil.Step(1);
		Assert.NotEqual(new Vector3(400, 0, -10), CameraSetting.GetPosition());
		TestUtil.Step(1);
		near(new Vector2(400, 0), CameraSetting.GetPosition(), 0);
	}

	[Fact]
	public void DebugDisplays_LogLines_StopwatchTimes_WindTextures_AreaCirclesAndLabels()
	{
		TestUtil.StartRoot();
		for (int i = 0; i < 12; ++i)
		{
			LogWindow.AddLog("Test", "line " + i);
		}
		TestUtil.Step(1);
		// The window shows the latest lines, oldest first.
		List<string> lines = Engine.GuiTexts.Where(t => t.StartsWith("[Test] ")).ToList();
		Assert.InRange(lines.Count, 1, 11);
		Assert.Equal(Enumerable.Range(12 - lines.Count, lines.Count).Select(i => "[Test] line " + i), lines);
		Assert.Contains(Engine.GuiTexts, t => t.StartsWith("MapLoad : ") && t.EndsWith(" ms"));
		Assert.Contains(MapMgr.instance.WindMgr.RenderTexture, Engine.GuiTextures);
		ProcCalculator.IsDraw = false;
		TestUtil.Step(1);
		Assert.DoesNotContain(Engine.GuiTexts, t => t.StartsWith("MapLoad : "));

		// An area's circle and a DollCreateArea's name are pooled primitives, hidden once it is gone.
		DollCreateArea area = new DollCreateArea(new Vector3(100, 50), 12) { DollName = "Label" };
		MapMgr.instance.AreaObjMgr.regist(area);
		TestUtil.Step(1);
		Func<string, GameObject[]> shown = name => UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name == name && g.activeSelf).ToArray();
		Assert.Contains(shown("PrimitiveSphere"), g => ((Vector2)g.transform.position - new Vector2(100, 50)).magnitude < 0.01f);
		GameObject label = shown("PrimitiveText").Single(g => g.GetComponent<TextMesh>().text == "Label");
		near(new Vector2(100, 50), label.transform.position);
		Assert.NotNull(label.GetComponent<TextMesh>().font);
		int pooled = UnityEngine.Object.FindObjectsOfType<GameObject>(true).Count(g => g.name == "PrimitiveText");
		MapMgr.instance.AreaObjMgr.remove(area);
		TestUtil.Step(1);
		Assert.DoesNotContain(shown("PrimitiveText"), g => g.GetComponent<TextMesh>().text == "Label");
		Assert.Equal(pooled, UnityEngine.Object.FindObjectsOfType<GameObject>(true).Count(g => g.name == "PrimitiveText"));
	}
}
