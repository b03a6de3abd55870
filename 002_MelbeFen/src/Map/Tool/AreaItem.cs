using UnityEngine;
using MelbeFen.Device;

namespace MelbeFen.Map.Tool
{
	/// <summary>
	/// An area of AreaObjMgr's list as an item of the area selector. Areas have no parents and no
	/// angle: the pivot handle moves an area and the corner handle sizes it.
	/// </summary>
	public class AreaItem : MapObjectItem<MapAreaObjBase>
	{
		private const float cNewAreaSize = 32.0f;

		/// <summary>
		/// Every parameter an area kind keeps; a kind ignores the keys it does not know.
		/// </summary>
		private static readonly string[] cParamKeys =
		{
			"Size", "IsOnce", "IsWaitAway", "StartPosId", "DollName", "Offset", "IsPrepareCreate",
			"FileName", "Channel", "Volume", "TargetMap", "TargetArea",
		};

		private MapAreaObjBase mArea;

		public AreaItem(MapObjMultiSelector<MapAreaObjBase> selector) : base(selector)
		{
		}

		public override void setItem(MapAreaObjBase value) { mArea = value; }
		public override MapAreaObjBase getItem() { return mArea; }
		public override bool isEditable() { return true; }
		public override MapAreaObjBase getItemRoot() { return mArea; }

		/// <summary>
		/// An area of the editor's current kind at the mouse.
		/// </summary>
		public override MapAreaObjBase doCreate()
		{
			MapAreaObjBase area = createArea_(MapEditor.instance.CurrentAreaMode, Mouse.Position);
			MapMgr.instance.AreaObjMgr.regist(area);
			return area;
		}

		/// <summary>
		/// The clipboard keeps an unregistered area of the same kind and parameters.
		/// </summary>
		public override void doCopy(ref MapObjectCopyInfo<MapAreaObjBase> dst_copy_info, Vector3 cog_pos)
		{
			dst_copy_info.MapObjectItem.setItem(cloneArea_(mArea, mArea.Position));
			dst_copy_info.Offset = getPivot() - cog_pos;
		}

		public override void doPaste(MapObjectCopyInfo<MapAreaObjBase> src_copy_info)
		{
			mArea = cloneArea_(src_copy_info.MapObjectItem.getItem(), Mouse.Position + src_copy_info.Offset);
			MapMgr.instance.AreaObjMgr.regist(mArea);
		}

		public override void doMove(Vector3 move) { mArea.Position += move; }
		public override void doRotate(Vector3 move) { doMove(move); }

		/// <summary>
		/// The bottom-right corner follows the mouse; the area stays round.
		/// </summary>
		public override void doScale(Vector3 move)
		{
			float size = mArea.Size.x + (move.x - move.y) * 0.5f;
			mArea.Size = new Vector2(size, size);
		}

		public override void doDelete()
		{
			MapMgr.instance.AreaObjMgr.remove(mArea);
		}

		public override bool isInside(Vector3 pos)
		{
			return (pos - getPivot()).magnitude < mArea.Size.x;
		}

		public override Vector3 getPivot() { return new Vector3(mArea.Position.x, mArea.Position.y); }
		public override Vector3 getTL() { return getPivot() + new Vector3(-mArea.Size.x, mArea.Size.x); }
		public override Vector3 getTR() { return getPivot() + new Vector3(mArea.Size.x, mArea.Size.x); }
		public override Vector3 getBL() { return getPivot() + new Vector3(-mArea.Size.x, -mArea.Size.x); }
		public override Vector3 getBR() { return getPivot() + new Vector3(mArea.Size.x, -mArea.Size.x); }

		private static MapAreaObjBase createArea_(MapEditor.AreaKind kind, Vector3 pos)
		{
			switch (kind)
			{
				case MapEditor.AreaKind.cStartPos: return new StartPosLocatorArea(pos);
				case MapEditor.AreaKind.cDollCreate: return new DollCreateArea(pos, cNewAreaSize);
				case MapEditor.AreaKind.cChangeBgm: return new BgmChangeArea(pos, cNewAreaSize);
				default: return new MapChangeArea(pos, cNewAreaSize);
			}
		}

		private static MapAreaObjBase cloneArea_(MapAreaObjBase src, Vector3 pos)
		{
			MapEditor.AreaKind kind = MapEditor.AreaKind.cChangeMap;
			if (src is StartPosLocatorArea) kind = MapEditor.AreaKind.cStartPos;
			else if (src is DollCreateArea) kind = MapEditor.AreaKind.cDollCreate;
			else if (src is BgmChangeArea) kind = MapEditor.AreaKind.cChangeBgm;
			MapAreaObjBase area = createArea_(kind, pos);
			foreach (string key in cParamKeys)
			{
				area.setParam(key, src.getParam(key));
			}
			return area;
		}
	}
}
