using System.Collections.Generic;

namespace MelbeFen.Map.Tool
{
	/// <summary>
	/// Selector of the floor mode: two items a floor, its root point and then its tip, following
	/// FloorMgr's floor list.
	/// </summary>
	public class FloorSelector : MapObjMultiSelector<MapEditor.FloorInfo>
	{
		/// <summary>
		/// The floor the last pasted root point made; its tip comes next in the clipboard.
		/// </summary>
		public Floor PastedFloor { get; set; }

		public override MapObjectItem<MapEditor.FloorInfo> doCreateItem()
		{
			return new FloorItem(this);
		}

		public override List<MapObjectItem<MapEditor.FloorInfo>> getSortedItems()
		{
			return Items;
		}

		public override int compare(MapEditor.FloorInfo a, MapEditor.FloorInfo b)
		{
			return a.mFloor == b.mFloor && a.mPoint == b.mPoint ? 0 : 1;
		}

		public override bool isNull(MapObjectItem<MapEditor.FloorInfo> value)
		{
			return value == null;
		}

		public void syncItems(List<Floor> list)
		{
			bool is_same = Items.Count == list.Count * 2;
			foreach (MapObjectItem<MapEditor.FloorInfo> item in Items)
			{
				if (list.IndexOf(item.getItem().mFloor) < 0) is_same = false;
			}
			if (is_same) return;
			List<MapEditor.FloorInfo> info_list = new List<MapEditor.FloorInfo>();
			foreach (Floor floor in list)
			{
				info_list.Add(new MapEditor.FloorInfo(floor, MapEditor.FloorInfo.Point.Root));
				info_list.Add(new MapEditor.FloorInfo(floor, MapEditor.FloorInfo.Point.Tip));
			}
			getSelectedItem().Clear();
			initializeItems(info_list);
		}
	}
}
