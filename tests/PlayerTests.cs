/*
 * Starts Root, lets 30 frames pass and then holds keys frame by frame through TestUtil.Step,
 * checking the player's motion name, its facing Frip, its position and the slash objects it
 * spawns. stepUntil_ waits a bounded number of frames for a motion change. The knockback test also
 * sets CameraSetting.ChaseRate to 0 and checks the camera position directly.
 */
using System.Collections.Generic;
using System.Linq;
using MelbeFen;
using MelbeFen.Object;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PlayerTests
{
	static Player start_()
	{
		TestUtil.StartRoot();
		TestUtil.Step(30);
		// The cast throws InvalidCastException if the player object is not a Player.
		return (Player)RootSystem.getPlayerObject();
	}

	// Steps (keys held) until the player shows the motion; false if it does not within max frames.
	static bool stepUntil_(Player p, string motion, int max, params KeyCode[] held)
	{
		// Stops on the first frame that shows the motion, or after max steps. It takes no steps if
		// the motion is already showing.
		for (int i = 0; i < max && p.getMotionName() != motion; ++i)
		{
			TestUtil.Step(1, held);
		}
		return p.getMotionName() == motion;
	}

	[Fact]
	public void Run_ArrowsMoveAlongTheFloorAndReleaseWaits()
	{
		Player p = start_();
		Vector3 ground = p.transform.position;

		TestUtil.Step(6, KeyCode.RightArrow);
		Assert.Equal("Run", p.getMotionName());
		Assert.Equal(-1, p.Frip);
		// The test expects five steps of 14 units over the six held frames, with the height
		// unchanged along the floor.
		Assert.Equal(ground.x + 5 * 14, p.transform.position.x, 2);
		Assert.Equal(ground.y, p.transform.position.y, 2);
		TestUtil.Step(1);
		Assert.Equal("Wait", p.getMotionName());

		float x = p.transform.position.x;
		TestUtil.Step(3, KeyCode.LeftArrow);
		Assert.Equal("Run", p.getMotionName());
		Assert.Equal(1, p.Frip);
		Assert.True(p.transform.position.x < x);
	}

	[Fact]
	public void Dash_SecondPressWithinTheWindowDashesFaster()
	{
		Player p = start_();
		// A tap, a release, then the second press: the dash comes from this double press.
		TestUtil.Step(1, KeyCode.RightArrow);
		TestUtil.Step(1);
		TestUtil.Step(3, KeyCode.RightArrow);
		float x = p.transform.position.x;
		TestUtil.Step(1, KeyCode.RightArrow);

		Assert.Equal("Dash", p.getMotionName());
		Assert.True(p.IsDash);
		// One more held frame of the dash moves 20 units.
		Assert.Equal(x + 20, p.transform.position.x, 2);
	}

	[Fact]
	public void Jump_RisesFallsAndLandsWithWait()
	{
		Player p = start_();
		float ground = p.transform.position.y;

		TestUtil.Step(3, KeyCode.I);
		Assert.Equal("JumpUp", p.getMotionName());
		Assert.True(p.transform.position.y > ground + 50);
		Assert.True(stepUntil_(p, "JumpDown", 60));
		Assert.True(stepUntil_(p, "Wait", 60));
		// Two extra frames after Wait let the height reach the ground.
		TestUtil.Step(2);
		Assert.Equal(ground, p.transform.position.y, 2);
	}

	[Fact]
	public void Attack_ComboOfFourEachWithOneSlashThatEnds()
	{
		Player p = start_();
		TestUtil.Step(1, KeyCode.RightArrow);
		TestUtil.Step(2);
		float x = p.transform.position.x;
		var motions = new List<string>();
		var slashes = new HashSet<SpriteAnimObject>();

		for (int i = 0; i < 80 && p.getMotionName() != "Attack4"; ++i)
		{
			// J is pressed on every fourth frame (i = 0, 4, 8, and so on) until Attack4 shows or
			// 80 frames pass. Motions are recorded in the order they first appear.
			TestUtil.Step(1, i % 4 == 0 ? new[] { KeyCode.J } : new KeyCode[0]);
			if (!motions.Contains(p.getMotionName())) motions.Add(p.getMotionName());
			// A set keeps each slash object once, however many frames it stays alive.
			slashes.UnionWith(Object.FindObjectsOfType<SpriteAnimObject>());
		}
		TestUtil.Step(1);
		slashes.UnionWith(Object.FindObjectsOfType<SpriteAnimObject>());

		Assert.Equal(new[] { "Attack", "Attack2", "Attack3", "Attack4" }, motions);
		Assert.Equal(4, slashes.Count);
		// Facing right (Frip -1): the slashes are in front and the keyed steps move the player forward.
		Assert.True(slashes.All(s => s.Position.x > x));
		Assert.True(p.transform.position.x > x + 20);
		TestUtil.Step(10);
		// Ten more frames leave no slash object.
		Assert.Empty(Object.FindObjectsOfType<SpriteAnimObject>());
	}

	[Fact]
	public void Attack_FromDashJumpsOutAndInTheAir()
	{
		Player p = start_();
		TestUtil.Step(1, KeyCode.RightArrow);
		TestUtil.Step(1);
		TestUtil.Step(3, KeyCode.RightArrow);
		// J while still holding the dash turns it into DashAttack.
		TestUtil.Step(1, KeyCode.RightArrow, KeyCode.J);
		Assert.Equal("DashAttack", p.getMotionName());

		TestUtil.Step(1, KeyCode.I);
		Assert.Equal("JumpUp2", p.getMotionName());
		Assert.True(stepUntil_(p, "JumpUp", 30));
		TestUtil.Step(1, KeyCode.J);
		Assert.Equal("JumpAttack", p.getMotionName());
	}

	[Fact]
	public void Knockback_FliesHitsTheWallRecoilsDownsAndWakesUp()
	{
		Player p = start_();
		TestUtil.Step(8, KeyCode.I);
		// With ChaseRate 0 the camera does not chase the player, so the camera change asserted at
		// the wall hit cannot come from following.
		CameraSetting.ChaseRate = 0;
		TestUtil.Step(1, KeyCode.O);
		Assert.Equal("DamageFlyBack", p.getMotionName());
		Assert.True(p.MainCharaPoint.IsFreeMove);

		Vector3 cam = CameraSetting.GetPosition();
		Assert.True(stepUntil_(p, "DamageFlyWall", 60));
		Assert.NotEqual(cam, CameraSetting.GetPosition());
		TestUtil.Step(2);
		// Two frames after the wall hit, the camera is back within 0.01 of where it was.
		Assert.True((cam - CameraSetting.GetPosition()).magnitude < 0.01f);

		Assert.True(stepUntil_(p, "DamageFlyFront", 30));
		float x = p.transform.position.x;
		TestUtil.Step(2);
		// During DamageFlyFront the player moves left, so x falls.
		Assert.True(p.transform.position.x < x);

		// Facing left (Frip 1) and moving left: down on the front.
		Assert.True(stepUntil_(p, "DownFront", 60));
		Assert.False(p.MainCharaPoint.IsFreeMove);
		TestUtil.Step(20);
		Assert.Equal("DownFront", p.getMotionName());
		TestUtil.Step(1, KeyCode.J);
		Assert.Equal("WakeUpFront", p.getMotionName());
		Assert.True(stepUntil_(p, "Wait", 30));
	}
}
