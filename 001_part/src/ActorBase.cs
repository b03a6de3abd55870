using MelbeFen;
using MelbeFen.Doll;
using MelbeFen.Object;
using UnityEngine;

/// <summary>
/// Thin base for game actors; both overrides only forward to DollObject, so subclasses must call
/// base to keep the engine update chain.
/// </summary>
public class ActorBase : DollObject {

	/// <summary>
	/// 初回更新
	/// </summary>
	public override void Start() {
		base.Start();
	}

	/// <summary>
	/// 毎フレーム更新(重力・衝突判定後)
	/// </summary>
	public override void Update() {
		base.Update();
	}

}
