using UnityEngine;
using MelbeFen.Basis;
using MelbeFen.Device;

namespace MelbeFen.Map.Tool
{
	/// <summary>
	/// A tile of TileMgr's list as an item of the tile selector. Parents are the tiles' own.
	/// </summary>
	public class TileItem : MapObjectItem<Tile>
	{
		private Tile mTile;

		public TileItem(MapObjMultiSelector<Tile> selector) : base(selector)
		{
		}

		public override void setItem(Tile value) { mTile = value; }
		public override Tile getItem() { return mTile; }
		public override bool isEditable() { return true; }

		public override Tile getItemRoot() { return mTile.Root; }
		public override void setItemParent(Tile parent)
		{
			// The same parent again keeps the recorded distance and angles, such as loaded ones.
			if (mTile.Parent == parent) return;
			mTile.Parent = parent;
		}
		public override void resetItemParent() { mTile.Parent = null; }
		public override Tile getItemParent() { return mTile.Parent; }

		/// <summary>
		/// A tile of the current sprite at the mouse; none when the current sprite is not listed.
		/// </summary>
		public override Tile doCreate()
		{
			MapEditor editor = MapEditor.instance;
			TileMgr mgr = MapMgr.instance.TileMgr;
			int index = mgr.getSpriteIndex(Crypt.getHash(editor.CurrentTilePath));
			if (index < 0) return null;
			Tile tile = Tile.Create().AddComponent<Tile>();
			tile.loadImage(editor.CurrentTilePath, mgr.getTileSpriteInfo()[index].getNum(), editor.CurrentTileCenter);
			mgr.entryTile(tile, Mouse.Position);
			return tile;
		}

		/// <summary>
		/// The clipboard keeps an inactive copy of the tile, outside TileMgr's list.
		/// </summary>
		public override void doCopy(ref MapObjectCopyInfo<Tile> dst_copy_info, Vector3 cog_pos)
		{
			Tile copy = Tile.Create().AddComponent<Tile>();
			copy.gameObject.SetActive(false);
			copy.paramCopy(mTile);
			dst_copy_info.MapObjectItem.setItem(copy);
			dst_copy_info.Offset = getPivot() - cog_pos;
		}

		/// <summary>
		/// A new tile like the copy, placed by its offset from the mouse. The parent is left to the
		/// selector, which links the pasted group among itself.
		/// </summary>
		public override void doPaste(MapObjectCopyInfo<Tile> src_copy_info)
		{
			Tile tile = Tile.Create().AddComponent<Tile>();
			tile.paramCopy(src_copy_info.MapObjectItem.getItem());
			tile.Parent = null;
			MapMgr.instance.TileMgr.entryTile(tile, Mouse.Position + src_copy_info.Offset);
			setItem(tile);
		}

		/// <summary>
		/// A tile whose ancestor is also selected follows that ancestor. Otherwise it moves and,
		/// with a parent, records its new place relative to it.
		/// </summary>
		public override void doMove(Vector3 move)
		{
			Tile parent = mTile.Parent;
			for (Tile p = parent; p; p = p.Parent)
			{
				if (Selector.getSelectedItem().IndexOf(Selector.searchItem(p)) >= 0) return;
			}
			mTile.Position += move;
			if (parent) mTile.Parent = parent;
		}

		/// <summary>
		/// The bottom-right corner follows the mouse along the tile's own axes.
		/// </summary>
		public override void doScale(Vector3 move)
		{
			Texture2D image = mTile.getTexture().getImage(0.0f);
			float angle = mTile.DrawAngle;
			float x = Math.lengthdir_x(1.0f, angle) * move.x + Math.lengthdir_y(1.0f, angle) * move.y;
			float y = Math.lengthdir_x(1.0f, angle - 90.0f) * move.x + Math.lengthdir_y(1.0f, angle - 90.0f) * move.y;
			mTile.DrawScale.x += x / image.width;
			mTile.DrawScale.y += y / image.height;
		}

		/// <summary>
		/// Turns by the angle the mouse moved round the pivot.
		/// </summary>
		public override void doRotate(Vector3 move)
		{
			Vector3 pivot = getPivot();
			float angle = Math.point_direction(pivot, Mouse.Position) - Math.point_direction(pivot, Mouse.Position - move);
			if (angle > 180.0f) angle -= 360.0f;
			if (angle < -180.0f) angle += 360.0f;
			mTile.DrawAngle += angle;
		}

		public override void doDelete()
		{
			MapMgr.instance.TileMgr.deleteTile(mTile);
		}

		public override bool isInside(Vector3 pos) { return mTile.contain(pos); }

		/// <summary>
		/// Where the tile is drawn: its position plus the shift Tile.LateUpdate gives it against
		/// the camera.
		/// </summary>
		public override Vector3 getPivot()
		{
			Vector3 cpos = CameraSetting.GetPosition();
			return new Vector3(mTile.Position.x + cpos.x * (1.0f - mTile.ScrollAmount.x), mTile.Position.y + cpos.y * (1.0f - mTile.ScrollAmount.y));
		}
		public override float getAngle() { return mTile.DrawAngle; }
		public override Vector3 getTL() { return mTile.getTL(); }
		public override Vector3 getTR() { return mTile.getTR(); }
		public override Vector3 getBL() { return mTile.getBL(); }
		public override Vector3 getBR() { return mTile.getBR(); }

		public override GameObject getGameObject() { return mTile.gameObject; }
	}
}
