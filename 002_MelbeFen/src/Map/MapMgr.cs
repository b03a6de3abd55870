/*
 * Singleton that owns the floor, tile, wind and area managers, loads a stage from a .mapdata file
 * and its sibling files, and drives the managers each frame. changeStage loads the data, clears
 * start positions, lets each area's prepare refill them, then places the player. Update ticks
 * floors, tiles, wind and areas in that order.
 */
using MelbeFen;
using MelbeFen.Collision;
using MelbeFen.ToolBase;
using MelbeFen.Map.Tool;
using UnityEngine;
using MelbeFen.Basis;
using System.IO;
using MelbeFen.Doll;

namespace MelbeFen.Map
{
	public class MapMgr : MonoBehaviour
	{
		public enum RootParam
		{
			cScrollLimit,
		}

		public static MapMgr	instance;
		public const float		cPrecision = 10000.0f;

		public string			CurrentMapName { get; private set; }
		public string			CurrentAreaName { get; private set; }
		public TileMgr			TileMgr { get; private set; }
		public FloorMgr			FloorMgr { get; private set; }
		public WindMgr			WindMgr { get; private set; }
		public MapAreaObjMgr	AreaObjMgr { get; private set; }
		public MapEditor		Editor { get; private set; }
		/// <summary>
		/// Indexed by start position id; changeStage and StartPosLocatorArea expect ids 0 to 3.
		/// </summary>
		public Vector3[]		StartPos { get; set; } = new Vector3[4];

		private void Awake()
		{
			// A second MapMgr destroys itself, so instance keeps pointing at the first one, which
			// survives scene loads.
			if (instance == null)
			{
				instance = this;

				initialize_();

				DontDestroyOnLoad(this.gameObject);
			}
			else
			{
				Destroy(this.gameObject);
			}
		}

		public void loadData(string file_path)
		{
			using (new Util.ScopedStopWatch("MapLoad"))
			{
				// Backslashes become slashes so the data/Map/ check also accepts paths such as
				// data\Map\a\b.mapdata.
				string clean_path = file_path.Replace("\\", "/");
				if (clean_path.IndexOf("data/Map/") < 0)
				{
					LogWindow.AddLog("MapMgr", "Load Error");
					return;
				}

				BinaryData data = new BinaryData(clean_path);

				while (!data.isEOF())
				{
					// Records are a one-byte tag followed by its payload. A tag with no case reads
					// nothing more, so the next byte is taken as the next tag.
					RootParam Header = (RootParam)data.readUnSigned1byte();
					switch (Header)
					{
						case RootParam.cScrollLimit:
							// Four unsigned fixed-point values in the order max x, max y, min x,
							// min y; 12345678 reads as 1234.5678.
							CameraSetting.ScrollMax.x = data.readUnSigned4byte() / cPrecision;
							CameraSetting.ScrollMax.y = data.readUnSigned4byte() / cPrecision;
							CameraSetting.ScrollMin.x = data.readUnSigned4byte() / cPrecision;
							CameraSetting.ScrollMin.y = data.readUnSigned4byte() / cPrecision;
							break;
					}
				}

				using (new Util.ScopedStopWatch("FloorLoad"))
				{
					string floor_path = Path.ChangeExtension(clean_path, "floor");

					BinaryData floor_data = new BinaryData(floor_path);
					// A zero-size floor file leaves the current floors in place, since only
					// FloorMgr.loadData clears them.
					if (floor_data.getSize() > 0)
					{
						instance.FloorMgr.loadData(floor_data);
					}
				}

				using (new Util.ScopedStopWatch("SpriteLoad"))
				{
					string sprite_path = Path.ChangeExtension(clean_path, "sprlist");
					instance.TileMgr.loadSpriteList(sprite_path);
				}

				using (new Util.ScopedStopWatch("TileLoad"))
				{
					string tile_path = Path.ChangeExtension(clean_path, "tile");

					BinaryData tile_data = new BinaryData(tile_path);
					if (tile_data.getSize() > 0)
					{
						instance.TileMgr.loadData(tile_data);
					}
				}
			}

			LogWindow.AddLog("MapMgr", "Stage Data Loaded.");
		}

		private void initialize_()
		{
			FloorMgr = new FloorMgr();
			FloorMgr.initialize();
			TileMgr = new TileMgr();
			TileMgr.initialize();
			WindMgr = new WindMgr();
			WindMgr.initialize();
			AreaObjMgr = new MapAreaObjMgr();
			AreaObjMgr.initialize();

			CurrentMapName = "";
			CurrentAreaName = "";

			for (int i = 0; i < StartPos.Length; ++i)
			{
				StartPos[i] = Vector3.zero;
			}
		}

		public void OnMapEditor()
		{
			GameObject go = new GameObject("MapEditor");
			this.Editor = go.AddComponent<MapEditor>();
		}

		public void changeStage(
			string map_name,
			string area_name,
			int pos_id = 0)
		{
			// The sprite cache is cleared only when the map changes; another area of the same map
			// reloads but keeps the cache.
			if (CurrentMapName != map_name)
			{
				instance.TileMgr.clearSpriteCache();
			}
			else if (CurrentAreaName == area_name)
			{
				//同じステージ
				return;
			}

			CurrentMapName = map_name;
			CurrentAreaName = area_name;

			loadData("data/Map/" + CurrentMapName + "/" + CurrentAreaName + ".mapdata");

			// Reset after loading so positions from the old stage do not carry over; the prepare
			// pass then refills them.
			for (int i = 0; i < StartPos.Length; ++i)
			{
				StartPos[i] = Vector3.zero;
			}

			AreaObjMgr.prepare();

			DollObject player = RootSystem.getPlayerObject();
			// Unity's bool conversion also treats a destroyed player object as absent.
			if (player)
			{
				Vector3 start_pos = StartPos[pos_id];

				if (player.MainCharaPoint)
				{
					player.MainCharaPoint.transform.position = start_pos;
				}

				player.transform.position = start_pos;
			}
		}

		private void Update()
		{
			FloorMgr.update();
			TileMgr.update();
			WindMgr.update();
			AreaObjMgr.update();
		}
	}
}
