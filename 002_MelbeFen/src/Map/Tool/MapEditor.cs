using System.Collections.Generic;
using UnityEngine;
using MelbeFen.ToolBase;

namespace MelbeFen.Map.Tool
{
	/// <summary>
	/// The map editor: runs the selector of the current mode each frame and holds the detail
	/// window and the command window.
	/// </summary>
	public class MapEditor : MonoBehaviour
	{
		public enum EditMode
		{
			cFloor,
			cTile,
			cArea,
		}

		/// <summary>
		/// Order fixed by InformationWindow's kind list.
		/// </summary>
		public enum AreaKind
		{
			cStartPos,
			cDollCreate,
			cChangeBgm,
			cChangeMap,
		}

		/// <summary>
		/// One end point of a floor.
		/// </summary>
		public class FloorInfo
		{
			public enum Point
			{
				Root,
				Tip,
			}

			public Floor mFloor;
			public Point mPoint;

			public FloorInfo(Floor floor, Point point)
			{
				mFloor = floor;
				mPoint = point;
			}
		}

		public static MapEditor instance;

		public EditMode CurrentEditMode { get; set; }
		public AreaKind CurrentAreaMode { get; set; }
		public string CurrentTilePath { get; set; }
		public Vector2 CurrentTileCenter { get; set; }

		private FloorSelector mFloorSelector = new FloorSelector();
		private TileSelector mTileSelector = new TileSelector();
		private AreaSelector mAreaSelector = new AreaSelector();
		private List<ToolWindow> mWindowList = new List<ToolWindow>();

		private void Awake()
		{
			instance = this;
			CurrentTilePath = "";
			mWindowList.Add(gameObject.AddComponent<InformationWindow>());
			mWindowList.Add(gameObject.AddComponent<MapEditorCommandWindow>());
			selectSprite(0);
		}

		/// <summary>
		/// Makes sprite index of TileMgr's list the one new tiles use; none when the list is shorter.
		/// </summary>
		public void selectSprite(int index)
		{
			List<TileMgr.TileSpriteInfo> list = MapMgr.instance.TileMgr.getTileSpriteInfo();
			if (index >= list.Count)
			{
				CurrentTilePath = "";
				return;
			}
			CurrentTilePath = list[index].getPath();
			CurrentTileCenter = list[index].getTexture().Center;
		}

		private void Update()
		{
			// The selectors follow the managers first, since loading, a stage change or a deleted
			// sprite may have changed their lists.
			MapMgr mgr = MapMgr.instance;
			switch (CurrentEditMode)
			{
				case EditMode.cFloor:
					mFloorSelector.syncItems(mgr.FloorMgr.getFloorList());
					mFloorSelector.update();
					break;
				case EditMode.cTile:
					mTileSelector.syncItems(mgr.TileMgr.getTileList());
					mTileSelector.update();
					break;
				case EditMode.cArea:
					mAreaSelector.syncItems(mgr.AreaObjMgr.AreaList);
					mAreaSelector.update();
					break;
			}
		}

		/// <summary>
		/// The mouse is over one of the editor's windows.
		/// </summary>
		public bool isFocusWindow()
		{
			// GUI coordinates start at the top left, the mouse's at the bottom left.
			Vector2 gui_pos = new Vector2(Input.mousePosition.x, RootSystem.Camera.pixelHeight - Input.mousePosition.y);
			foreach (ToolWindow window in mWindowList)
			{
				if (window.getWindowRect().Contains(gui_pos)) return true;
			}
			return false;
		}

		public List<Floor> getSelectedFloorObject()
		{
			List<Floor> ret = new List<Floor>();
			foreach (FloorInfo info in getSelectedFloor())
			{
				if (ret.IndexOf(info.mFloor) < 0) ret.Add(info.mFloor);
			}
			return ret;
		}

		public List<FloorInfo> getSelectedFloor()
		{
			List<FloorInfo> ret = new List<FloorInfo>();
			foreach (MapObjectItem<FloorInfo> item in mFloorSelector.getSelectedItem())
			{
				ret.Add(item.getItem());
			}
			return ret;
		}

		public List<Tile> getSelectedTile()
		{
			List<Tile> ret = new List<Tile>();
			foreach (MapObjectItem<Tile> item in mTileSelector.getSelectedItem())
			{
				ret.Add(item.getItem());
			}
			return ret;
		}

		public List<MapAreaObjBase> getSelectedArea()
		{
			List<MapAreaObjBase> ret = new List<MapAreaObjBase>();
			foreach (MapObjectItem<MapAreaObjBase> item in mAreaSelector.getSelectedItem())
			{
				ret.Add(item.getItem());
			}
			return ret;
		}
	}
}
