using UnityEngine;

public partial class Player {

	/// <summary>
	/// Motion seen by the last effectCalc_, so a change into an attack shows once.
	/// </summary>
	private string mEffectMotionName = "";

	/// <summary>
	/// 攻撃開始時に前方へ斬撃エフェクトを出す
	/// </summary>
	void effectCalc_() {
		string motionName = this.getMotionName();
		if (motionName == mEffectMotionName) {
			return;
		}
		mEffectMotionName = motionName;

		switch (motionName) {
			case "Attack":
			case "Attack2":
			case "Attack3":
			case "Attack4":
			case "DashAttack":
			case "JumpAttack":
				// Frip 1 faces left, so the front is -x.
				SlashEffect slash = new GameObject("SlashEffect").AddComponent<SlashEffect>();
				slash.Position = this.MainCharaPoint.getPosition() + new Vector3(-Frip * 48, 32);
				slash.DrawScale.x = Frip;
				break;
		}
	}
}
