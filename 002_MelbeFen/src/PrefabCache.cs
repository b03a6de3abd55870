using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen
{
    /// <summary>
    /// Loads each prefab once through Resources; where none ships, an empty GameObject named by
    /// the path stands for it.
    /// </summary>
    public static class PrefabCache
    {
        private static Dictionary<string, GameObject> sCache = new Dictionary<string, GameObject>();

        public static GameObject load(string path)
        {
            GameObject prefab;
            if (!sCache.TryGetValue(path, out prefab) || prefab == null)
            {
                prefab = Resources.Load(path) as GameObject;
                if (prefab == null)
                {
                    prefab = new GameObject(path);
                }
                sCache[path] = prefab;
            }
            return prefab;
        }
    }
}
