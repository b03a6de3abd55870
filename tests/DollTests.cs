/*
 * Tests doll motion: MotionData parsing of small hand-built .motbase and .motpart files, and
 * playback of the Kitsunemiko doll from the repository's 001_part folder. makeDoll_ points the
 * current directory there so relative data paths resolve, resets the Engine, adds a TestDoll that
 * loads Kitsunemiko in Start, and steps one frame before looking up its parts.
 */
using System;
using System.IO;
using MelbeFen.Doll;
using MelbeFen.Doll.Motion;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class DollTests
{
	class TestDoll : DollObject
	{
		public override void Start()
		{
			base.Start();
			loadDoll("Kitsunemiko");
		}
	}

	static DollObject makeDoll_(out Parts arm)
	{
		Environment.CurrentDirectory = Path.Combine(TestUtil.RepoRoot, "001_part");
		Engine.Reset();
		DollObject doll = new GameObject("Doll").AddComponent<TestDoll>();
		TestUtil.Step(1);
		// Parts are made in .doll order: Body, Head, Arm, Foot, Tail.
		arm = UnityEngine.Object.FindObjectsOfType<Parts>()[2];
		return doll;
	}

	[Fact]
	public void MotionData_ReadsRecordsInAnyKeyOrderAndStopsAtEnd()
	{
		string name = Path.Combine(Path.GetTempPath(), "doll_motion_test");
		// After two leading bytes, each record is a type byte, a key byte and a little-endian
		// value, two bytes for step and one for skip; 0xff ends the list, so the trailing bytes
		// that would set step 0 to 9 are never read.
		File.WriteAllBytes(name + ".motbase", new byte[] {
			0, 0,
			0, 1, 5, 0,     // step key 1 = 5
			0, 0, 2, 0,     // step key 0 = 2
			1, 1, 3,        // skip key 1 = 3
			0xff, 0, 0, 9, 0 });
		// Part records add a part byte before the key; 0xE2, 0xFF is 0xFFE2, which is -30 as
		// signed 16 bits, and the bytes after 0xff are ignored, so x stays 7.
		File.WriteAllBytes(name + ".motpart", new byte[] {
			0, 0,
			2, 1, 2, 0xE2, 0xFF,    // part 1 key 2 angle -30
			15, 0, 0, 7,            // blur: a value that is read and dropped
			0, 0, 0, 7, 0,          // part 0 key 0 x 7
			4, 0, 0, 150, 0,        // part 0 key 0 scale LT x 150%
			26, 0, 0, 0,            // part 0 key 0 without template
			0xff, 0, 0, 0, 9, 0 });

		var m = new MotionData();
		m.load(name);

		Assert.Equal("doll_motion_test", m.getName());
		Assert.Equal(2, m.getKeyLength());
		Assert.Equal(new[] { 2, 5 }, new[] { m.getStep(0), m.getStep(1) });
		Assert.Equal(new[] { 1, 3 }, new[] { m.getSkip(0), m.getSkip(1) });
		Assert.Equal(2, m.getPartsNum());
		Assert.Equal(-30f, m.getAngle(1, 2));
		Assert.Equal(new Vector2(7, 0), m.getOffset(0, 0));
		Assert.Equal(1.5f, m.getScaleLT(0, 0).x);
		Assert.False(m.IsApplyTemplate(0, 0));
		Assert.True(m.IsApplyTemplate(1, 2));
	}

	[Fact]
	public void LoadDoll_TemplateReplacesAllButAngleWhereApplied()
	{
		Parts arm;
		DollObject doll = makeDoll_(out arm);
		string dir = "data/Doll/Kitsunemiko/";
		var template = new MotionData();
		template.load(dir + "Kitsunemiko");
		var raw = new MotionData();
		raw.load(dir + "Motion/Attack");

		doll.changeMotion("Attack");
		MotionData m = doll.getMotion();

		// Key 3 of Attack takes the template's key 0 offset, scale, order and rag-doll flag, but
		// the arm (part 2) keeps its own keyed angle.
		Assert.Equal(template.getOffset(0, 0), m.getOffset(0, 3));
		Assert.Equal(template.getScaleRB(0, 0), m.getScaleRB(0, 3));
		Assert.Equal(template.getOrder(4, 0), m.getOrder(4, 3));
		Assert.True(m.IsRagDoll(4, 3));
		Assert.Equal(template.getOffset(2, 0), m.getOffset(2, 3));
		Assert.NotEqual(template.getAngle(2, 0), m.getAngle(2, 3));
		Assert.Equal(raw.getAngle(2, 3), m.getAngle(2, 3));
		// The foot (part 3) opts out and keeps its own keyed offset.
		Assert.False(raw.IsApplyTemplate(3, 3));
		Assert.Equal(raw.getOffset(3, 3), m.getOffset(3, 3));
		Assert.NotEqual(template.getOffset(3, 0), m.getOffset(3, 3));
	}

	[Fact]
	public void Motion_KeyLastsItsStepsAndBlendReachesTheKeyInBlendFrames()
	{
		Parts arm;
		DollObject doll = makeDoll_(out arm);

		doll.changeMotion("Attack");
		MotionData attack = doll.getMotion();
		TestUtil.Step(attack.getStep(0));
		Assert.Equal(0, doll.getKeyframe());
		Assert.Equal(attack.getAngle(2, 0), arm.Angle.ValueInner, 3);
		TestUtil.Step(1);
		Assert.Equal(1, doll.getKeyframe());
		// Between keys the angle moves linearly, ValueDiff being the per-frame change: going from
		// 10 to 40 over 6 steps is 5 a frame.
		Assert.Equal((attack.getAngle(2, 1) - attack.getAngle(2, 0)) / attack.getStep(1), arm.Angle.ValueDiff, 3);

		// Switch to Wait at key 1 with a 2-frame blend: after two frames the arm has reached key
		// 1's angle, and the third frame ends the blend and advances to key 2.
		doll.changeMotion("Wait", 1, 2);
		MotionData wait = doll.getMotion();
		TestUtil.Step(2);
		Assert.True(doll.isChangingMotion());
		Assert.Equal(1, doll.getKeyframe());
		Assert.Equal(wait.getAngle(2, 1), arm.Angle.ValueInner, 3);
		TestUtil.Step(1);
		Assert.False(doll.isChangingMotion());
		Assert.Equal(2, doll.getKeyframe());

		doll.forceUpdateFrame();
		Assert.Equal(wait.getAngle(2, 2), arm.Angle.ValueInner);
		Assert.Equal(0f, arm.Angle.ValueDiff);
	}

	[Fact]
	public void IsEndMotion_HoldsForOneShotAndLastsOneFrameForLoop()
	{
		Parts arm;
		DollObject doll = makeDoll_(out arm);
		doll.changeMotion("DownBack");
		int frames = 0;
		for (int key = 0; key < doll.getKeyLength(); ++key)
		{
			frames += doll.getMotion().getStep(key);
		}

		// A one-shot motion reports its end only on the frame after all its steps, then keeps
		// reporting it, parked on the last key.
		TestUtil.Step(frames);
		Assert.False(doll.isEndMotion());
		TestUtil.Step(1);
		Assert.True(doll.isEndMotion());
		TestUtil.Step(5);
		Assert.True(doll.isEndMotion());
		Assert.Equal(doll.getKeyLength() - 1, doll.getKeyframe());

		doll.changeMotion(doll.getMotion(), 0, 0, loopFlag: true);
		// A looping motion wraps to key 0 on that frame, and the end flag lasts only that frame.
		TestUtil.Step(frames + 1);
		Assert.True(doll.isEndMotion());
		Assert.Equal(0, doll.getKeyframe());
		TestUtil.Step(1);
		Assert.False(doll.isEndMotion());
	}

	[Fact]
	public void ChangeOtherMotion_ChangesOnlyToAnotherMotion()
	{
		Parts arm;
		DollObject doll = makeDoll_(out arm);
		doll.changeMotion("Wait");
		TestUtil.Step(doll.getMotion().getStep(0) + 1);

		// Asking for the motion already playing returns false and leaves the key where it was; a
		// different motion starts at the given key.
		Assert.False(doll.changeOtherMotion("Wait"));
		Assert.Equal(1, doll.getKeyframe());
		Assert.True(doll.changeOtherMotion("Run", 2));
		Assert.Equal("Run", doll.getMotionName());
		Assert.Equal(2, doll.getKeyframe());
	}

	[Fact]
	public void Create_MakesOnlyRegisteredDolls()
	{
		Engine.Reset();
		DollObject.Regist("TestDoll", typeof(TestDoll));

		Assert.NotNull(DollObject.Create("TestDoll").GetComponent<TestDoll>());
		Assert.Null(DollObject.Create("NoSuchDoll"));
	}
}
