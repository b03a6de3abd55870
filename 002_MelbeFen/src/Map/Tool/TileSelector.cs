using System.Collections.Generic;

namespace MelbeFen.Map.Tool
{
	/// <summary>
	/// Selector of the tile mode; its items follow TileMgr's tile list.
	/// </summary>
	public class TileSelector : MapObjMultiSelector<Tile>
	{
		public override MapObjectItem<Tile> doCreateItem()
		{
			return new TileItem(this);
		}

		/// <summary>
		/// Front first: TileMgr's draw order.
		/// </summary>
		public override List<MapObjectItem<Tile>> getSortedItems()
		{
			List<MapObjectItem<Tile>> ret = new List<MapObjectItem<Tile>>();
			foreach (Tile tile in MapMgr.instance.TileMgr.getTileListSortByDrawOrder())
			{
				ret.Add(searchItem(tile));
			}
			return ret;
		}

		public override int compare(Tile a, Tile b)
		{
			return a == b ? 0 : 1;
		}

		public override bool isNull(MapObjectItem<Tile> value)
		{
			return value == null;
		}

		/// <summary>
		/// Rebuilds the items, without a selection, when they no longer match the tile list.
		/// </summary>
		public void syncItems(List<Tile> list)
		{
			bool is_same = Items.Count == list.Count;
			foreach (MapObjectItem<Tile> item in Items)
			{
				if (list.IndexOf(item.getItem()) < 0) is_same = false;
			}
			if (is_same) return;
			getSelectedItem().Clear();
			initializeItems(list);
		}
	}
}
