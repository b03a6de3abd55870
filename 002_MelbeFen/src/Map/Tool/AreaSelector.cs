/*
 * Builds an AreaItem for each area in the area mode and returns the items as they were built,
 * unsorted.
 */
using System.Collections.Generic;

namespace MelbeFen.Map.Tool
{
	/// <summary>
	/// Selector of the area mode; its items follow AreaObjMgr's area list.
	/// </summary>
	public class AreaSelector : MapObjMultiSelector<MapAreaObjBase>
	{
		public override MapObjectItem<MapAreaObjBase> doCreateItem()
		{
			return new AreaItem(this);
		}

		public override List<MapObjectItem<MapAreaObjBase>> getSortedItems()
		{
			return Items;
		}

		public override int compare(MapAreaObjBase a, MapAreaObjBase b)
		{
			return a == b ? 0 : 1;
		}

		public override bool isNull(MapObjectItem<MapAreaObjBase> value)
		{
			return value == null;
		}

		public void syncItems(List<MapAreaObjBase> list)
		{
			// The items are rebuilt and the selection cleared only when the counts differ or an
			// item's area is missing from the list, so the same areas in a new order keep their
			// items.
			bool is_same = Items.Count == list.Count;
			foreach (MapObjectItem<MapAreaObjBase> item in Items)
			{
				if (list.IndexOf(item.getItem()) < 0) is_same = false;
			}
			if (is_same) return;
			getSelectedItem().Clear();
			initializeItems(list);
		}
	}
}
