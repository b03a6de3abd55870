/*
 * Tests for the core helpers: BinaryData written, committed, saved and read back; ParamObj, which
 * answers only for the type it was built from; the angle and line-crossing helpers in
 * MelbeFen.Math; and Keyboard's edge detection, driven through Engine.SetInput. The Keyboard test
 * is in the Engine collection, so it never runs alongside other tests that use the static Engine,
 * and it resets the Engine before and after.
 */
using System.IO;
using MelbeFen;
using MelbeFen.Basis;
using MelbeFen.Device;
using UnityEngine;
using Xunit;

public class CoreTests
{
	[Fact]
	public void BinaryData_WrittenSavedAndReadBack_LittleEndianSignedAndEOF()
	{
		string path = Path.Combine(Path.GetTempPath(), "core_binarydata_test.bin");
		var data = new BinaryData();
		// 0xAF ^ 0x12 is 0xBD, the first value read back; the five writes take 1 + 2 + 2 + 4 + 4 =
		// 13 bytes.
		data.writeUnSigned1byte(0xAF ^ 0x12);
		data.writeUnSigned2byte(0xBEEF);
		data.writeSigned2byte(-2);
		data.writeSigned4byte(-123456789);
		data.writeSigned4byte(0x01020304);
		// Writes are held back until commit, so the size is still 0 here.
		Assert.Equal(0, data.getSize());
		data.commit();
		data.saveFile(path);

		var read = new BinaryData(path);
		Assert.Equal(13, read.getSize());
		Assert.Equal(new byte[] { 0xEF, 0xBE }, new[] { read.getData()[1], read.getData()[2] });
		Assert.Equal(0xBD, read.readUnSigned1byte());
		Assert.Equal(0xBEEF, read.readUnSigned2byte());
		Assert.Equal(-2, read.readSigned2byte());
		Assert.Equal(-123456789, read.readSigned4byte());
		Assert.False(read.isEOF());
		Assert.Equal(0x01020304u, read.readUnSigned4byte());
		Assert.True(read.isEOF());

		var bytes = new BinaryData(path);
		// A fresh reader skips the two bytes BD EF, then reads byte 2, 0xBE = 190, as signed: 190
		// - 256 = -66.
		bytes.readUnSigned2byte();
		Assert.Equal(-66, bytes.readSigned1byte());
		File.Delete(path);
	}

	[Fact]
	public void BinaryData_MissingFile_IsEmptyAndAtEOF()
	{
		var data = new BinaryData("no/such/dir/missing.floor");
		Assert.Equal(0, data.getSize());
		Assert.True(data.isEOF());
	}

	[Fact]
	public void ParamObj_KeepsTheValueOfItsOwnType()
	{
		Assert.Equal(7, new Util.ParamObj(7).IntValue);
		// A ParamObj built from an int answers FloatValue with 0, not 7: no value is converted
		// between types.
		Assert.Equal(0.0f, new Util.ParamObj(7).FloatValue);
		Assert.Equal(2.5f, new Util.ParamObj(2.5f).FloatValue);
		Assert.True(new Util.ParamObj(true).BoolValue);
		Assert.Equal("Bgm", new Util.ParamObj("Bgm").StringValue);
		Assert.Equal(new Vector3(1, 2, 0), new Util.ParamObj(new Vector2(1, 2)).Vector3Value);
		Assert.Equal(new Vector2(3, 4), new Util.ParamObj(new Vector3(3, 4, 5)).Vector2Value);
		var empty = new Util.ParamObj();
		Assert.False(empty.BoolValue);
		Assert.Null(empty.StringValue);
	}

	[Fact]
	public void Math_DirectionsAreDegreesCounterClockwiseWithYUp()
	{
		Assert.Equal(0.0f, MelbeFen.Math.lengthdir_x(10, 90), 4);
		Assert.Equal(10.0f, MelbeFen.Math.lengthdir_y(10, 90), 4);
		Assert.Equal(-10.0f, MelbeFen.Math.lengthdir_y(10, -90), 4);
		Assert.Equal(135.0f, MelbeFen.Math.point_direction(new Vector2(1, 1), new Vector2(0, 2)), 3);
		// Tile keeps a child at point_direction from its parent and puts it back with lengthdir.
		var from = new Vector2(5, -3);
		var to = new Vector2(-7, -9);
		// Here the offset is (-12, -6), about 13.42 long at about 206.57 degrees; lengthdir must
		// rebuild it to three decimals.
		float dir = MelbeFen.Math.point_direction(from, to);
		float dis = (to - from).magnitude;
		Assert.Equal(to.x, from.x + MelbeFen.Math.lengthdir_x(dis, dir), 3);
		Assert.Equal(to.y, from.y + MelbeFen.Math.lengthdir_y(dis, dir), 3);
	}

	[Fact]
	public void Math_GetCrossPoint_CrossesLinesAndKeepsTheValueWhenParallel()
	{
		// As CharaPoint slides along a wall: the horizontal line at the new height meets the wall line.
		Vector3 cross = new Vector3(9, 9);
		// The first line is horizontal at y = 5 and the second vertical at x = 20; they meet at
		// (20, 5), outside both given segments, so the lines count as unbounded.
		Assert.True(MelbeFen.Math.getCrossPoint(ref cross, new Vector3(10, 5), new Vector3(0, 5), new Vector3(20, 0), new Vector3(20, -10)));
		Assert.Equal(20.0f, cross.x, 4);
		Assert.Equal(5.0f, cross.y, 4);

		cross = new Vector3(9, 9);
		// Both lines have slope 1 and never cross: the call returns false and leaves the ref value
		// as it was.
		Assert.False(MelbeFen.Math.getCrossPoint(ref cross, new Vector3(0, 0), new Vector3(1, 1), new Vector3(0, 1), new Vector3(1, 2)));
		Assert.Equal(new Vector3(9, 9), cross);
	}
}

[Collection("Engine")]
public class CoreEngineTests
{
	static void hold(params KeyCode[] keys)
	{
		Engine.SetInput(keys, false, false, Vector2.zero, "");
	}

	[Fact]
	public void Keyboard_TrigOnlyOnTheUpdateAfterThePress()
	{
		Engine.Reset();
		var keyboard = new Keyboard();

		hold(KeyCode.RightArrow);
		keyboard.update();
		Assert.True(keyboard.isTrig(Keyboard.Key.RIGHT));
		Assert.True(keyboard.isOn(Keyboard.Key.RIGHT));
		Assert.True(keyboard.isTrigAny());

		// RIGHT held for a second update is still on but no longer a trigger, while the newly
		// pressed J is.
		hold(KeyCode.RightArrow, KeyCode.J);
		keyboard.update();
		Assert.False(keyboard.isTrig(Keyboard.Key.RIGHT));
		Assert.True(keyboard.isOn(Keyboard.Key.RIGHT));
		Assert.True(keyboard.isTrig(Keyboard.Key.J));

		hold(KeyCode.J);
		keyboard.update();
		Assert.False(keyboard.isOn(Keyboard.Key.RIGHT));
		Assert.False(keyboard.isTrigAny());

		hold(KeyCode.RightArrow, KeyCode.J);
		keyboard.update();
		Assert.True(keyboard.isTrig(Keyboard.Key.RIGHT));
		Assert.False(keyboard.isTrig(Keyboard.Key.LEFT));
		Engine.Reset();
	}
}
