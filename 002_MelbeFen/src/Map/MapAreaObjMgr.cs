/*
 * Holds the registered trigger areas and forwards initialize, prepare and update to each in
 * registration order. Adding or removing areas from inside one of those calls would change the
 * list during its foreach and throw.
 */
using System.Collections.Generic;

namespace MelbeFen.Map
{
	public class MapAreaObjMgr
	{
		public List<MapAreaObjBase> AreaList { get; private set; } = new List<MapAreaObjBase>();

		public void initialize()
		{
			foreach (MapAreaObjBase area in AreaList)
			{
				area.initialize();
			}
		}

		public void prepare()
		{
			foreach (MapAreaObjBase area in AreaList)
			{
				area.prepare();
			}
		}

		public void update()
		{
			foreach (MapAreaObjBase area in AreaList)
			{
				area.update();
			}
		}

		public void regist(MapAreaObjBase area)
		{
			AreaList.Add(area);
		}

		public void remove(MapAreaObjBase area)
		{
			AreaList.Remove(area);
		}

		public void clear()
		{
			AreaList.Clear();
		}
	}
}
