/*
 * Writes small PNGs from embedded base64 text into a per-run temp directory, then checks how
 * AnimTexture cuts them into frames and places the pivot, and how a path's image is cached between
 * AnimTexture and TileMgr. GraphicEngineTests checks how PrimitiveDrawer pools spheres and lines
 * across update calls, how MeshObject places its quad corners from the pivot, offset, angle and
 * mirror, and how SpriteAnimObject steps its frames and then calls back once. The tests share
 * engine state through the "Engine" collection.
 */
using System;
using System.IO;
using System.Linq;
using MelbeFen.Graphic;
using MelbeFen.Map;
using MelbeFen.Object;
using MelbeFen.Primitive;
using UnityEngine;
using Xunit;

static class GraphicImages
{
	// 6x2 PNG, three 2x2 frames side by side: top row red, green, blue; bottom row black, white, yellow.
	public const string Frames = "iVBORw0KGgoAAAANSUhEUgAAAAYAAAACCAYAAAB7Xa1eAAAAG0lEQVR42mP4z8DwH4ThEMIFYpAgiAUHDGAMAF/uG+XY3TtFAAAAAElFTkSuQmCC";
	// 6x2 PNG, all blue.
	public const string Blue = "iVBORw0KGgoAAAANSUhEUgAAAAYAAAACCAYAAAB7Xa1eAAAAEUlEQVR42mNgYPj/HzvGIQEAPhAX6a7JaNAAAAAASUVORK5CYII=";

	/// <summary>
	/// A new GUID per process gives each run its own directory. The directory is created on the
	/// first write.
	/// </summary>
	static readonly string sDir = Path.Combine(Path.GetTempPath(), "graphic_tests_" + Guid.NewGuid().ToString("N"));

	public static string write(string name, string png)
	{
		Directory.CreateDirectory(sDir);
		string path = Path.Combine(sDir, name + ".png");
		// WriteAllBytes overwrites an existing file, which the cache test relies on when it
		// rewrites the same path.
		File.WriteAllBytes(path, Convert.FromBase64String(png));
		return path;
	}

	public static void near(Vector3 expected, Vector3 actual)
	{
		// The distance is taken over all three components, so passing a Vector2 as the expected
		// value also requires z to be near 0.
		Assert.True((expected - actual).magnitude < 1e-4f, "expected " + expected + " got " + actual);
	}
}

[Collection("Engine")]
public class GraphicTests
{
	[Fact]
	public void AnimTexture_CutsEqualBlocksSideBySide_PivotFromTopLeftCenter()
	{
		// Three frames across a 6-pixel width make each frame 2 pixels wide.
		var tex = new AnimTexture(GraphicImages.write("cut", GraphicImages.Frames), 3, new Vector2(1, 0.5f));

		// An index of 1.9 gives frame 1, the green and white frame.
		Texture2D frame = tex.getImage(1.9f);
		Assert.Equal(2, frame.width);
		Assert.Equal(2, frame.height);
		Assert.Equal(Color.green, frame.GetPixel(0, 1));
		Assert.Equal(Color.white, frame.GetPixel(1, 0));
		// Index 3 wraps around the three frames to frame 0 (3 mod 3 = 0) and returns the same
		// image object.
		Assert.Same(tex.getImage(0), tex.getImage(3));

		// Centre (1, 0.5) px from the top-left of a 2x2 frame: x 0.5, y 1 - 0.25 from the bottom.
		GraphicImages.near(new Vector2(0.5f, 0.75f), tex.getPivot());
		tex.Center = new Vector2(2, 2);
		// The pivot is x = cx / width and y = 1 - cy / height, so (2, 2) in a 2×2 frame gives (1,
		// 1 - 1) = (1, 0).
		GraphicImages.near(new Vector2(1, 0), tex.getPivot());
	}

	[Fact]
	public void ImagePngCache_LoadsPathOnce_UntilTileMgrReloadsTheSprite()
	{
		string path = GraphicImages.write("reload", GraphicImages.Frames);
		var mgr = new TileMgr();
		mgr.addSprite(new TileMgr.TileSpriteInfo(path, 3, Vector2.zero));
		var other = new AnimTexture(path, 3, Vector2.one);
		// The same path yields the same cached image object through a separate AnimTexture and
		// through TileMgr.
		Assert.Same(other.getImage(0), mgr.getTileSpriteInfo()[0].getTexture().getImage(0));

		File.WriteAllBytes(path, Convert.FromBase64String(GraphicImages.Blue));
		// The file now holds blue, but a new AnimTexture still shows red because its image comes
		// from the cache.
		Assert.Equal(Color.red, new AnimTexture(path, 3, Vector2.zero).getImage(0).GetPixel(0, 1));

		// Adding a listed path again clears its cached image, so the file is read anew.
		mgr.addSprite(new TileMgr.TileSpriteInfo(path, 3, Vector2.zero));
		// Adding the same path again keeps a single entry in the list.
		Assert.Single(mgr.getTileSpriteInfo());
		Assert.Equal(Color.blue, mgr.getTileSpriteInfo()[0].getTexture().getImage(0).GetPixel(0, 1));
	}
}

[Collection("Engine")]
public class GraphicEngineTests
{
	static GameObject[] live(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<GameObject>().Where(o => o.name == name && o.activeSelf).ToArray();
	}

	[Fact]
	public void PrimitiveDrawer_PoolsPrimitives_ReusesThem_HidesUnused()
	{
		PrimitiveDrawer.update();
		Engine.Reset();

		PrimitiveDrawer.AddSphere(new Vector3(1, 2), 3, Color.red);
		PrimitiveDrawer.AddSphere(new Vector3(4, 5), 1, Color.green);
		PrimitiveDrawer.AddRect(new Rect(0, 0, 10, 4), Color.white);
		PrimitiveDrawer.update();
		GameObject[] spheres = live("PrimitiveSphere");
		Assert.Equal(2, spheres.Length);
		// A radius of 3 gives a scale of 6, the diameter, on every axis.
		GraphicImages.near(new Vector3(6, 6, 6), spheres[0].transform.localScale);
		Assert.Equal(Color.green, spheres[1].GetComponent<Renderer>().material.color);
		GameObject[] lines = live("PrimitiveLine");
		// The rect becomes four lines. The first is the top edge centred at (5, 0) and 10 long;
		// the second is the right edge centred at (10, 2) and 4 long.
		Assert.Equal(4, lines.Length);
		GraphicImages.near(new Vector3(5, 0), lines[0].transform.position);
		Assert.Equal(10, lines[0].transform.localScale.x, 4);
		GraphicImages.near(new Vector3(10, 2), lines[1].transform.position);
		Assert.Equal(4, lines[1].transform.localScale.x, 4);

		PrimitiveDrawer.AddSphere(new Vector3(7, 8), 1, Color.red);
		PrimitiveDrawer.update();
		// With one sphere queued, the first pooled object is reused, the second is hidden, and no
		// line stays active because no rect was queued.
		Assert.Equal(new[] { spheres[0] }, live("PrimitiveSphere"));
		Assert.False(spheres[1].activeSelf);
		Assert.Empty(live("PrimitiveLine"));
		GraphicImages.near(new Vector3(7, 8), spheres[0].transform.position);

		for (int i = 0; i < 3; ++i) PrimitiveDrawer.AddSphere(Vector3.zero, 1, Color.red);
		PrimitiveDrawer.update();
		// Three spheres with two pooled objects add exactly one more to the pool.
		Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<GameObject>().Count(o => o.name == "PrimitiveSphere"));
		Assert.Equal(3, live("PrimitiveSphere").Length);
	}

	static Vector3 corner(MeshObject obj, int i)
	{
		Vector3 v = obj.GetComponent<MeshFilter>().sharedMesh.vertices[i];
		Vector3 s = obj.transform.localScale;
		// The world point of mesh vertex i from scale, rotation and position.
		return obj.transform.position + obj.transform.rotation * new Vector3(v.x * s.x, v.y * s.y, v.z * s.z);
	}

	[Fact]
	public void MeshObject_PlacesCornersAboutPivot_WithOffsetAngleAndMirror()
	{
		Engine.Reset();
		var obj = new GameObject("Mesh").AddComponent<MeshObject>();
		obj.loadImage(GraphicImages.write("mesh", GraphicImages.Frames), 3, new Vector2(1, 0.5f));
		obj.Position = new Vector3(10, 20, 0);
		obj.DrawIndex = 1;
		obj.DrawOrder = 5;
		obj.VtxOffsetRT = new Vector2(0.5f, 0);
		obj.LateUpdate();

		// Top-left sits Center px left of and above Position; RT moves by half a frame width.
		GraphicImages.near(new Vector3(9, 20.5f), corner(obj, 0));
		// The frame is 2 wide with the pivot 1 in from the left, so the top-right corner is at x
		// 11. VtxOffsetRT 0.5 of the frame width adds 1, giving 12.
		GraphicImages.near(new Vector3(12, 20.5f), corner(obj, 1));
		GraphicImages.near(new Vector3(9, 18.5f), corner(obj, 2));
		GraphicImages.near(new Vector3(11, 18.5f), corner(obj, 3));
		Assert.Equal(5, obj.GetComponent<MeshRenderer>().sortingOrder);
		Assert.Same(obj.getTexture().getImage(1), obj.GetComponent<MeshRenderer>().material.mainTexture);

		obj.DrawAngle = 90;
		obj.LateUpdate();
		// Turned 90° about Position, the top-right offset (2, 0.5) becomes (-0.5, 2), which puts
		// the corner at (9.5, 22).
		GraphicImages.near(new Vector3(9.5f, 22), corner(obj, 1));

		// Mirrored, the whole quad is the mirror image about Position of the unmirrored one.
		obj.DrawScale.x = -1;
		obj.LateUpdate();
		GraphicImages.near(new Vector3(10.5f, 22), corner(obj, 1));
	}

	[Fact]
	public void SpriteAnimObject_ShowsEachFrameOnce_ThenCallsBackOnce()
	{
		Engine.Reset();
		var anim = new GameObject("Anim").AddComponent<SpriteAnimObject>();
		anim.loadImage(GraphicImages.write("anim", GraphicImages.Frames), 3, Vector2.zero);
		int calls = 0;
		// The callback destroys its own object, so a second call would also show up in the count.
		anim.AnimEndCallBack += (SpriteAnimObject self) => { ++calls; UnityEngine.Object.Destroy(self.gameObject); };

		for (int i = 0; i < 3; ++i)
		{
			Engine.Step();
			// Each step shows the next frame, 0 through 2.
			Assert.Same(anim.getTexture().getImage(i), anim.GetComponent<MeshRenderer>().material.mainTexture);
			Assert.Equal(0, calls);
		}
		Engine.Step();
		Assert.Equal(1, calls);
		// A destroyed engine object compares equal to null.
		Assert.True(anim == null);
		Engine.Step();
		Assert.Equal(1, calls);
	}
}
