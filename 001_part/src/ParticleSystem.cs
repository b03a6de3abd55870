/*
 * Forwards particle setup to ParticleMgr; Root calls it during Awake.
 */
using MelbeFen.Particle;

public class ParticleSystem {

	/// <summary>
	/// パーティクルの初期化処理
	/// </summary>
	public static void Initialize() {
		ParticleMgr.Initialize();
	}
}
