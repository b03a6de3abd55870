using UnityEngine;
using MelbeFen.Device;

namespace MelbeFen.Map.Tool
{
	/// <summary>
	/// One end point of a floor as an item of the floor selector. Both points of a floor share the
	/// floor's root point as their root, so they are copied together. A point has no angle or
	/// size: the pivot and corner handles move it as well.
	/// </summary>
	public class FloorItem : MapObjectItem<MapEditor.FloorInfo>
	{
		private const float cNewFloorLength = 64.0f;

		private MapEditor.FloorInfo mInfo;
		// The floor as it was copied, for the clipboard.
		private Vector3 mCopyVector;
		private bool mCopyIsThrough;

		public FloorItem(MapObjMultiSelector<MapEditor.FloorInfo> selector) : base(selector)
		{
		}

		public override void setItem(MapEditor.FloorInfo value) { mInfo = value; }
		public override MapEditor.FloorInfo getItem() { return mInfo; }
		public override bool isEditable() { return true; }

		public override MapEditor.FloorInfo getItemRoot()
		{
			return new MapEditor.FloorInfo(mInfo.mFloor, MapEditor.FloorInfo.Point.Root);
		}

		/// <summary>
		/// A floor of the default length from the mouse to the right. Its root point is added
		/// here, before the tip that the selector adds, so a floor's items stay in that order.
		/// </summary>
		public override MapEditor.FloorInfo doCreate()
		{
			FloorMgr mgr = MapMgr.instance.FloorMgr;
			mgr.entryFloor(Mouse.Position, new Vector3(cNewFloorLength, 0.0f, 0.0f));
			Floor floor = mgr.getFloorList()[mgr.getFloorList().Count - 1];
			Selector.addItem(new MapEditor.FloorInfo(floor, MapEditor.FloorInfo.Point.Root));
			return new MapEditor.FloorInfo(floor, MapEditor.FloorInfo.Point.Tip);
		}

		public override void doCopy(ref MapObjectCopyInfo<MapEditor.FloorInfo> dst_copy_info, Vector3 cog_pos)
		{
			FloorItem dst = (FloorItem)dst_copy_info.MapObjectItem;
			dst.setItem(new MapEditor.FloorInfo(mInfo.mFloor, mInfo.mPoint));
			dst.mCopyVector = mInfo.mFloor.getScaledVector();
			dst.mCopyIsThrough = mInfo.mFloor.IsThrough;
			dst_copy_info.Offset = getPivot() - cog_pos;
		}

		/// <summary>
		/// The root point makes the new floor; the tip, pasted right after it, takes that floor.
		/// </summary>
		public override void doPaste(MapObjectCopyInfo<MapEditor.FloorInfo> src_copy_info)
		{
			FloorItem src = (FloorItem)src_copy_info.MapObjectItem;
			FloorSelector selector = (FloorSelector)Selector;
			if (src.mInfo.mPoint == MapEditor.FloorInfo.Point.Root)
			{
				FloorMgr mgr = MapMgr.instance.FloorMgr;
				mgr.entryFloor(Mouse.Position + src_copy_info.Offset, src.mCopyVector);
				selector.PastedFloor = mgr.getFloorList()[mgr.getFloorList().Count - 1];
				selector.PastedFloor.IsThrough = src.mCopyIsThrough;
			}
			setItem(new MapEditor.FloorInfo(selector.PastedFloor, src.mInfo.mPoint));
		}

		/// <summary>
		/// Moving the root keeps the tip where it is, and the other way round.
		/// </summary>
		public override void doMove(Vector3 move)
		{
			Floor floor = mInfo.mFloor;
			if (mInfo.mPoint == MapEditor.FloorInfo.Point.Root)
			{
				floor.transform.position += move;
				floor.setVector(floor.getScaledVector() - move);
			}
			else
			{
				floor.setVector(floor.getScaledVector() + move);
			}
		}

		public override void doScale(Vector3 move) { doMove(move); }
		public override void doRotate(Vector3 move) { doMove(move); }

		/// <summary>
		/// Deletes the whole floor; the other point's item goes when the selector follows
		/// FloorMgr's list again.
		/// </summary>
		public override void doDelete()
		{
			FloorMgr mgr = MapMgr.instance.FloorMgr;
			if (mgr.getFloorList().IndexOf(mInfo.mFloor) >= 0) mgr.deleteFloor(mInfo.mFloor);
		}

		public override bool isInside(Vector3 pos)
		{
			Vector3 d = pos - getPivot();
			float half = getHalfSize_();
			return Mathf.Abs(d.x) < half && Mathf.Abs(d.y) < half;
		}

		public override Vector3 getPivot()
		{
			Floor floor = mInfo.mFloor;
			Vector3 pos = floor.getPosition();
			if (mInfo.mPoint == MapEditor.FloorInfo.Point.Tip) pos += floor.getScaledVector();
			return new Vector3(pos.x, pos.y);
		}

		public override Vector3 getTL() { return getPivot() + new Vector3(-getHalfSize_(), getHalfSize_()); }
		public override Vector3 getTR() { return getPivot() + new Vector3(getHalfSize_(), getHalfSize_()); }
		public override Vector3 getBL() { return getPivot() + new Vector3(-getHalfSize_(), -getHalfSize_()); }
		public override Vector3 getBR() { return getPivot() + new Vector3(getHalfSize_(), -getHalfSize_()); }

		private float getHalfSize_()
		{
			return 4.0f * CameraSetting.Zoom;
		}
	}
}
