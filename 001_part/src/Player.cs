/*
 * Drives the player character each frame: it reads the keyboard, reports a wind source at its
 * position, and picks motions and horizontal movement from the state of its main physics point.
 * Update takes one of three branches: knocked-back free movement, airborne in the Jump state, or
 * grounded, and each branch runs its own motion state machine. Attack presses are buffered in a
 * flag and used when the current motion allows a follow-up. Dash comes from a counter that decays
 * after each direction press, and mIsPreAir keeps the previous frame's air state so takeoff and
 * landing force an animation refresh.
 */
using MelbeFen;
using MelbeFen.Collision;
using MelbeFen.Device;
using MelbeFen.Doll;
using MelbeFen.Map;
using UnityEngine;
using MelbeFen.Object;

public partial class Player : ActorBase {

	/// <summary>
	/// Updated once at the top of Update, before any isTrig or isOn query in the same frame.
	/// </summary>
	protected Keyboard mInput = new Keyboard();
	/// <summary>
	/// Written at the end of Update and compared at the start of the next frame.
	/// </summary>
	private bool mIsPreAir = false;
	/// <summary>
	/// Set by a J press only during the motions listed below, and cleared when a follow-up attack
	/// actually starts.
	/// </summary>
	private bool mReserveNextAttack = false;
	/// <summary>
	/// -10～10 の間
	/// 0 = 未入力
	/// ＋ の数値は右方向
	/// － の数値は左方向
	/// 10、-10はダッシュ入力で１フレーム前にしている
	/// </summary>
	private int mDashCount = 0;
	/// <summary>
	/// Velocity at the moment a fly-back hits a wall; DamageFlyWall later uses it for the rebound
	/// direction and impulse.
	/// </summary>
	private Vector2 mWallHitVel = Vector2.zero;
	/// <summary>
	/// Set by a second press in the same direction within the dash window; cleared when neither
	/// direction is held or when a ground attack starts.
	/// </summary>
	public bool IsDash { get; private set; }

	/// <summary>
	/// 初回更新
	/// </summary>
	public override void Start() {
		base.Start();

		RootSystem.registPlayerObject(this);
		CameraSetting.Target = this.gameObject;
		CameraSetting.ChaseRate = 0.25f;
		IsDash = false;

		this.loadDoll("Kitsunemiko");
		this.changeMotion("Wait", 0, 0f);
	}

	/// <summary>
	/// 毎フレーム更新(重力・衝突判定後)
	/// </summary>
	public override void Update() {
		base.Update();

		mInput.update();

		MainCharaPoint.Gravity = 0.98f;

		// Wind is placed 64 units above the character, and its power is the distance moved since
		// the last frame: moving 3 right and 4 up gives power 5, and standing still gives 0.
		WindMgr.WindInfo windInfo = new WindMgr.WindInfo() {
			Pos = this.MainCharaPoint.getPosition() + new Vector3(0, 64),
			Power = (this.MainCharaPoint.getPosition() - this.MainCharaPoint.getPrePosition()).magnitude,
			Size = Vector2.one * 96,
		};
		MapMgr.instance.WindMgr.addWind(windInfo);

		//地上→空中、空中→地上に状態遷移したら、アニメーションを強制更新する
		if (mIsPreAir != this.isAir()) {
			this.forceUpdateFrame();
		}

		//ダッシュ入力
		if (mInput.isTrig(Keyboard.Key.LEFT)) {
			// LEFT sets -10, and the decay below makes it -9 in the same frame, reaching 0 ten
			// frames later; a second LEFT within the next 9 frames finds it negative and starts a
			// dash. A RIGHT press in between sets +10, so changing direction cancels the double
			// tap.
			if (mDashCount < 0) {
				IsDash = true;
			}
			mDashCount = -10;
		} else if (mInput.isTrig(Keyboard.Key.RIGHT)) {
			if (mDashCount > 0) {
				IsDash = true;
			}
			mDashCount = 10;
		}
		//ダッシュ入力
		if (mInput.isOn(Keyboard.Key.LEFT) == false && mInput.isOn(Keyboard.Key.RIGHT) == false) {
			IsDash = false;
		}

		// Moves the counter one step toward zero each frame.
		if (mDashCount > 0) { mDashCount--; }
		if (mDashCount < 0) { mDashCount++; }

		// Attack4, DashAttack and JumpAttack are not listed, so J pressed during them is not
		// buffered, and the ground chain stops at Attack4.
		switch (this.getMotionName()) {
			case "Wait":
			case "Run":
			case "Dash":
			case "JumpUp":
			case "JumpUp2":
			case "JumpDown":
			case "Attack":
			case "Attack2":
			case "Attack3":
				if (mInput.isTrig(Keyboard.Key.J)) {
					this.mReserveNextAttack = true;
				}
				break;
		}

		switch (this.getMotionName()) {
			case "Wait":
			case "Run":
			case "Dash":
			case "JumpUp":
			case "JumpDown":
			case "Attack":
			case "Attack2":
			case "Attack3":
			case "Attack4":
			case "DashAttack":
				// Jumping out of an attack switches to JumpUp2 so the attack motion is abandoned;
				// JumpUp2 itself is not listed, so it cannot jump again.
				if (mInput.isTrig(Keyboard.Key.I)) {
					this.MainCharaPoint.JumpRequest = 30;
					switch (this.getMotionName()) {
						case "Attack":
						case "Attack2":
						case "Attack3":
						case "Attack4":
						case "DashAttack":
							this.changeMotion("JumpUp2");
							break;
					}
				}
				break;
		}

		effectCalc_();

		//吹っ飛び
		if (this.MainCharaPoint.IsFreeMove) {
			switch (this.getMotionName()) {
				case "DamageFlyBack":
				case "DamageFlyFront":
					{
						// Only the horizontal part is probed, so a floor hit here means the
						// character flew into a wall.
						Vector2 vel = this.MainCharaPoint.VelocityVector;
						vel.y = 0;
						if (this.MainCharaPoint.checkFloorCollision(vel).collider != null) {
							mWallHitVel = this.MainCharaPoint.VelocityVector;
							this.changeMotion("DamageFlyWall");
							// Quake strength is half the horizontal speed; a vel.x of 50 gives 25.
							CameraSetting.setQuake(Mathf.Abs(vel.x * 0.5f), 2);
							break;
						}
						// Landing ends free movement, restores normal gravity, and picks a down
						// motion. Frip 1 faces left, so moving right while facing left gives
						// DownBack.
						if (this.isAir() == false || this.MainCharaPoint.IsPrepareLanding) {
							this.forceUpdateFrame();
							this.MainCharaPoint.IsFreeMove = false;
							this.MainCharaPoint.GravityFactor = 1;
							if (this.Frip == 1) {
								if (vel.x > 0) {
									this.changeOtherMotion("DownBack");
								} else {
									this.changeOtherMotion("DownFront");
								}
							} else {
								if (vel.x > 0) {
									this.changeOtherMotion("DownFront");
								} else {
									this.changeOtherMotion("DownBack");
								}
							}
							break;
						}
						// Once the motion ends, it replays from two keys before the end so the
						// last pose holds.
						if (this.isEndMotion() && !this.isChangingMotion()) {
							this.changeMotion(this.getMotion(), this.getKeyLength() - 2);
							break;
						}
						// Re-picks Back or Front each frame with the same facing rule, so the
						// motion follows changes in direction.
						if (this.Frip == 1) {
							if (vel.x > 0) {
								this.changeOtherMotion("DamageFlyBack");
							} else {
								this.changeOtherMotion("DamageFlyFront");
							}
						} else {
							if (vel.x > 0) {
								this.changeOtherMotion("DamageFlyFront");
							} else {
								this.changeOtherMotion("DamageFlyBack");
							}
						}
					}
					break;
				case "DamageFlyWall":
					// Held in place for as long as the wall-hit motion plays.
					this.MainCharaPoint.IsForceStop = true;
					if (this.isEndMotion()) {
						this.changeMotion((mWallHitVel.x > 0) ? "DamageFlyFront" : "DamageFlyBack");
						// Moves the gravity factor halfway back to 1: 0.5 becomes 0.75.
						this.MainCharaPoint.GravityFactor = 1 - (1 - this.MainCharaPoint.GravityFactor) * 0.5f;
						this.MainCharaPoint.IsForceStop = false;
						// Bounces off at 20% of the horizontal speed, reversed, and keeps the
						// vertical speed: (50, 2) gives (-10, 2).
						this.MainCharaPoint.ImpulseRequest = new Vector2(-mWallHitVel.x * 0.2f, mWallHitVel.y);
					}
					break;
			}

			//空中
		} else if (this.MainCharaPoint.State == (CharaPoint.StateKind.Jump)) {

			switch (this.getMotionName()) {
				case "DownBack":
				case "DownFront":
					break;
				case "JumpAttack":
				case "JumpUp2":
					// changeOtherMotion returns true only when the motion changes, so the frame is
					// forced only once, on the switch to Wait.
					if (this.MainCharaPoint.IsPrepareLanding) {
						if (this.changeOtherMotion("Wait")) {
							this.forceUpdateFrame();
						}
					}

					// A positive Speed.y counts as rising.
					if (this.isEndMotion()) {
						if (this.MainCharaPoint.Speed.y > 0) {
							this.changeOtherMotion("JumpUp", 3, 2);
						} else {
							this.changeOtherMotion("JumpDown", 3, 2);
						}
					}
					break;
				default:
					if (this.MainCharaPoint.Speed.y > 0) {
						this.changeOtherMotion("JumpUp");
					} else {
						if (this.MainCharaPoint.IsPrepareLanding) {
							if (this.changeOtherMotion("Wait")) {
								this.forceUpdateFrame();
							}
						} else {
							this.changeOtherMotion("JumpDown", 0, 3);
						}
					}
					break;
			}

			// Air steering uses the same speeds as the ground: 14, or 20 while dashing.
			if (mInput.isOn(Keyboard.Key.LEFT)) {
				Frip = 1;
				this.MainCharaPoint.MoveHorizon = IsDash ? -20 : -14;
			} else if (mInput.isOn(Keyboard.Key.RIGHT)) {
				Frip = -1;
				this.MainCharaPoint.MoveHorizon = IsDash ? 20 : 14;
			} else {
				this.MainCharaPoint.MoveHorizon = 0;
			}

			if (mReserveNextAttack) {
				this.changeOtherMotion("JumpAttack");
				mReserveNextAttack = false;
			}

			//地上
 		} else {
			switch (this.getMotionName()) {
				case "Attack":
					this.setAnimDriven(3);
					if (this.isEndMotion()) {
						this.changeOtherMotion("Wait");
					}
					if (IsDash) {
						this.changeOtherMotion("Dash");
					}
					// Each attack chains into the next once its keyframe reaches 4, 3 or 4 and a J
					// press is buffered; the checks run in order: end, dash cancel, chain.
					if (this.getKeyframe() >= 4 && mReserveNextAttack) {
						this.changeOtherMotion("Attack2");
						mReserveNextAttack = false;
					}
					break;

				case "Attack2":
					this.setAnimDriven(3);
					if (this.isEndMotion()) {
						this.changeOtherMotion("Wait");
					}
					if (IsDash) {
						this.changeOtherMotion("Dash");
					}
					if (this.getKeyframe() >= 3 && mReserveNextAttack) {
						this.changeOtherMotion("Attack3");
						mReserveNextAttack = false;
					}
					break;

				case "Attack3":
					this.setAnimDriven(3);
					if (this.isEndMotion()) {
						this.changeOtherMotion("Wait");
					}
					if (IsDash) {
						this.changeOtherMotion("Dash");
					}
					if (this.getKeyframe() >= 4 && mReserveNextAttack) {
						this.changeOtherMotion("Attack4");
						mReserveNextAttack = false;
					}
					break;

				case "Attack4":
					this.setAnimDriven(3);
					if (this.isEndMotion()) {
						this.changeOtherMotion("Wait");
					}
					if (IsDash) {
						this.changeOtherMotion("Dash");
					}
					break;

				case "DashAttack":
					this.setAnimDriven(3);
					if (this.isEndMotion()) {
						this.changeOtherMotion("Wait");
					}
					if (IsDash) {
						this.changeOtherMotion("Dash");
					}
					break;

				case "DownFront":
					this.MainCharaPoint.MoveHorizon = 0;
					// Any key press wakes the character; otherwise the last two keys loop.
					if (mInput.isTrigAny()) {
						this.changeMotion("WakeUpFront");
					}
					if (this.isEndMotion()) {
						this.changeMotion("DownFront", this.getKeyLength() - 2, 2);
					}
					break;

				case "DownBack":
					this.MainCharaPoint.MoveHorizon = 0;
					if (mInput.isTrigAny()) {
						this.changeMotion("WakeUpBack");
					}
					if (this.isEndMotion()) {
						this.changeMotion("DownBack", this.getKeyLength() - 2, 2);
					}
					break;

				case "JumpUp2":
				case "WakeUpFront":
				case "WakeUpBack":
					this.MainCharaPoint.MoveHorizon = 0;
					if (this.isEndMotion()) {
						this.changeOtherMotion("Wait");
					}
					break;

				default:
					if (mInput.isOn(Keyboard.Key.LEFT)) {
						Frip = 1;
						if (IsDash) {
							this.MainCharaPoint.MoveHorizon = -20;
							this.changeOtherMotion("Dash");
						} else {
							this.MainCharaPoint.MoveHorizon = -14;
							this.changeOtherMotion("Run", 0, 3);
						}
					} else if (mInput.isOn(Keyboard.Key.RIGHT)) {
						Frip = -1;
						if (IsDash) {
							this.MainCharaPoint.MoveHorizon = 20;
							this.changeOtherMotion("Dash");
						} else {
							this.MainCharaPoint.MoveHorizon = 14;
							this.changeOtherMotion("Run", 0, 3);
						}
					} else {
						this.MainCharaPoint.MoveHorizon = 0;
						if (this.changeOtherMotion("Wait")) {
							this.forceUpdateFrame();
						}
					}

					// While dashing the attack becomes DashAttack; when moving, Attack starts with
					// 2 as its second argument. Clearing IsDash means another double tap is needed
					// before the next dash.
					if (mReserveNextAttack) {
						if (IsDash) {
							this.changeOtherMotion("DashAttack");
						} else {
							if (this.MainCharaPoint.MoveHorizon != 0) {
								this.changeOtherMotion("Attack", 2);
							} else {
								this.changeOtherMotion("Attack");
							}
						}
						IsDash = false;
						mReserveNextAttack = false;
					}
					// Undoes the setAnimDriven(3) that the attack motions apply.
					this.resetAnimDriven();
					break;
			}
		}

		//吹っ飛ばしリクエスト
		if (mInput.isTrig(Keyboard.Key.O)) {
			// Knockback: impulse (50, 2) with gravity halved, and the fly motion loops until the
			// free-move branch ends it.
			this.MainCharaPoint.IsFreeMove = true;
			this.MainCharaPoint.ImpulseRequest = new Vector2(50, 2);
			this.MainCharaPoint.GravityFactor = 0.5f;
			this.changeMotion("DamageFlyBack", loopFlag: true);
		}
		mIsPreAir = this.isAir();
	}
}
