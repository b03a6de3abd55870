using MelbeFen;
using MelbeFen.Collision;
using MelbeFen.Doll;
using MelbeFen.Object;
using UnityEngine;

class SlashEffect : SpriteAnimObject {
	/// <summary>
	/// 初回更新
	/// </summary>
	public override void Start() {
		// Seven frames, each centred at (64, 64); the object destroys itself when the animation
		// finishes, so each slash needs no owner cleanup.
		base.Start();

		loadImage("data/Effect/Slash.spr", 7, new Vector2(64, 64));

		//アニメーション終了時にオブジェクト削除
		AnimEndCallBack += (SpriteAnimObject self) => { Destroy(self.gameObject); };
	}
}
