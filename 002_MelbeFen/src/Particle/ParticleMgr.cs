using UnityEngine;

namespace MelbeFen.Particle
{
	public static class ParticleMgr
	{
		private static GameObject sManager;

		/// <summary>
		/// Creates the particle manager object once.
		/// </summary>
		public static void Initialize()
		{
			if (sManager == null)
			{
				sManager = new GameObject("ParticleMgr");
				UnityEngine.Object.DontDestroyOnLoad(sManager);
			}
		}
	}
}
