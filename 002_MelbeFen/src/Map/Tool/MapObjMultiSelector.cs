/*
 * Lets a map editor select, group and change map objects of any type. MapObjectItem<Type> wraps
 * one object and exposes virtual hooks for creating, copying, pasting, moving, scaling, rotating,
 * deleting, hit testing and corner positions; the base versions do nothing or return defaults.
 * MapObjMultiSelector<Type> keeps every wrapper in Items, the current selection and a clipboard of
 * MapObjectCopyInfo. Its update reads keyboard and mouse: Ctrl+X/C/V, Delete, right click,
 * left-click pick or handle, Shift rectangle select and P parenting. It then applies drags and
 * draws outlines and handles. Its behaviour depends on subclass overrides of doCreateItem,
 * getSortedItems, compare and isNull: the base compare never reports a match and the base
 * getSortedItems returns null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MelbeFen.Device;
using MelbeFen.Primitive;

namespace MelbeFen.Map.Tool
{
	public class MapObjectItem<Type>
	{
		private MapObjectItem<Type> mParent;
		
    	public MapObjectItem(MapObjMultiSelector<Type> selector)
    	{
    		Selector = selector;
    	}
    	
    	protected MapObjMultiSelector<Type> Selector{ get; private set; }
    	
    	public virtual void setItem(Type value){}
    	public virtual Type getItem(){return default(Type);}
    	public virtual bool isEditable(){return false;}

		/// <summary>
		/// Setting Parent also updates the wrapped object. When Selector.isNull reports the value
		/// as empty, resetItemParent runs; otherwise the parent's wrapped object goes to
		/// setItemParent.
		/// </summary>
		public MapObjectItem<Type> Parent
		{
			get{return mParent;}
			set
			{
				mParent = value;
				if(Selector.isNull(value))
				{
					resetItemParent();
				}
				else
				{
					setItemParent(value.getItem());
				}
			}
		}
		
    	public virtual Type getItemRoot(){return default(Type);}
		public virtual void setItemParent(Type parent){}
    	public virtual void resetItemParent(){}
    	public virtual Type getItemParent(){return default(Type);}
    	/// <summary>
    	/// Collects every item in Selector.Items whose root compares equal to this item's root,
    	/// including this item when its root is not null. Copying and highlighting use it to act on
    	/// a whole group at once.
    	/// </summary>
    	public virtual List<MapObjectItem<Type>> getLinkedItem()
    	{
    		List<MapObjectItem<Type>> linkedItems = new List<MapObjectItem<Type>>();
			Type thisItemRoot = getItemRoot();
    		foreach(MapObjectItem<Type> item in Selector.Items)
    		{
    			if(item.getItemRoot() != null && Selector.compare(item.getItemRoot(), thisItemRoot)==0 
    				&& linkedItems.IndexOf(item)<0)
    			{
    				linkedItems.Add(item);
    			}
    		}
    		return linkedItems;
    	}
    	
    	public virtual Type doCreate(){return default(Type);}
    	public virtual void doCopy(ref MapObjectCopyInfo<Type> dst_copy_info, Vector3 cog_pos){}
    	public virtual void doPaste(MapObjectCopyInfo<Type> src_copy_info){}
    	public virtual void doMove(Vector3 move){}
    	public virtual void doScale(Vector3 move){}
    	public virtual void doStartRotate(){}
    	public virtual void doRotate(Vector3 move){}
    	public virtual void doDelete(){}
    	public virtual bool isInside(Vector3 pos){return false;}
    	
    	public virtual Vector3 getPivot(){return Vector3.zero;}
    	public virtual float getAngle(){return 0.0f;}
    	public virtual Vector3 getTL(){return Vector3.zero;}
    	public virtual Vector3 getTR(){return Vector3.zero;}
    	public virtual Vector3 getBL(){return Vector3.zero;}
    	public virtual Vector3 getBR(){return Vector3.zero;}
    	
		public virtual GameObject getGameObject(){return null;}
	}

	/// <summary>
	/// ParentIndex is a position in the same clipboard list (-1 for no parent inside the copied
	/// set); pasteItem_ uses it to relink the pasted items.
	/// </summary>
	public class MapObjectCopyInfo<Type>
	{
		public MapObjectItem<Type> MapObjectItem;
		public Vector3 Offset = Vector3.zero;
		public int ParentIndex = -1;
	}

	public class MapObjMultiSelector<Type>
    {
        public List<MapObjectItem<Type>> Items = new List<MapObjectItem<Type>>();
    	private List<MapObjectItem<Type>> mSelectedItem = new List<MapObjectItem<Type>>();
		private List<MapObjectCopyInfo<Type>> mCopyInfo = new List<MapObjectCopyInfo<Type>>();
    	
		/// <summary>
		/// Chooses which of several overlapping items under the cursor a left click picks. Repeated
		/// clicks in one spot cycle through them.
		/// </summary>
		private int mSelectIndex = 0;
		
		private enum CtrlMode
		{
			cNone,
			cMove,
			cScale,
			cRotate,
		}
		
		private bool mIsMultiSelectMode = false;
		private bool mIsParentSelectMode = false;
		private CtrlMode mCtrlMode = CtrlMode.cNone;
		
		public virtual MapObjectItem<Type> doCreateItem(){return null;}
		public virtual List<MapObjectItem<Type>> getSortedItems(){return null;}
		
		public virtual int compare(Type a, Type b)
		{
			return -1;
		}
		public virtual bool isNull(MapObjectItem<Type> value){return false;}
		
		/// <summary>
		/// A null inner_item means create a new object through doCreate. Nothing is added when
		/// doCreateItem or doCreate returns null.
		/// </summary>
		public void addItem(Type inner_item)
		{
			MapObjectItem<Type> item = doCreateItem();
			if (item != null)
			{
				if (inner_item == null)
				{
					Type newItem = item.doCreate();
					if (newItem != null)
					{
						item.setItem(newItem);
						Items.Add(item);
					}
				}
				else
				{
					item.setItem(inner_item);
					Items.Add(item);
				}
			}
		}
		
		public List<MapObjectItem<Type>> getSelectedItem()
		{
			return mSelectedItem;
		}
		/// <summary>
		/// Parents are resolved only after every item is wrapped, since a parent may come later in
		/// item_list. If several items match, the last one wins. The count check logs when some
		/// entries were not wrapped.
		/// </summary>
		public void initializeItems(List<Type> item_list)
		{
			Items.Clear();
			foreach(Type item in item_list)
			{
				addItem(item);
			}
			foreach (MapObjectItem<Type> item in Items)
			{
				if (item.getItemParent() != null)
				{
					foreach (MapObjectItem<Type> parent_item in Items)
					{
						if (compare(item.getItemParent(), parent_item.getItem()) == 0)
						{
							item.Parent = parent_item;
						}
					}
				}
			}

			if (item_list.Count != Items.Count)
			{
				Debug.Log("WTF");
			}
		}

		public MapObjectItem<Type> searchItem(Type inner_item)
		{
			foreach (MapObjectItem<Type> item in Items)
			{
				if (compare(item.getItem(), inner_item) == 0)
				{
					return item;
				}
			}
			return null;
		}
		
		public void setSelectedItem(Type inner_item)
		{
			MapObjectItem<Type> item = searchItem(inner_item);
			if (item != null && mSelectedItem.IndexOf(item) < 0)
			{
				setSelectedItem_(item);
			}
		}
		
		/// <summary>
		/// Items that are not editable are never selected, so every entry in mSelectedItem is
		/// editable.
		/// </summary>
		private void setSelectedItem_(MapObjectItem<Type> item)
		{
			if (!item.isEditable()) return;
			if (mSelectedItem.IndexOf(item) < 0)
			{
				mSelectedItem.Add(item);
			}
		}
		
		/// <summary>
		/// Children of the deleted item get Parent set to null, which goes through the Parent
		/// setter and detaches their wrapped objects.
		/// </summary>
		private void deleteItem_(MapObjectItem<Type> item)
		{
			if (!item.isEditable()) return;
			item.doDelete();
			mSelectedItem.Remove(item);
			Items.Remove(item);
			
			foreach (MapObjectItem<Type> child in Items)
			{
				if (child.Parent == item)
				{
					child.Parent = null;
				}
			}
		}
		private void deleteSelectedItem_()
		{
			foreach (MapObjectItem<Type> item in mSelectedItem)
			{
				if (!item.isEditable()) continue;
				item.doDelete();
				
				Items.Remove(item);
				foreach (MapObjectItem<Type> child in Items)
				{
					if (child.Parent == item)
					{
						child.Parent = null;
					}
				}
			}
			// The selection is emptied after the loop, because removing from mSelectedItem inside
			// its own foreach would throw.
			mSelectedItem.Clear();
		}
		
		/// <summary>
		/// Keeps the order of getSortedItems; the first hit is the one a right click deletes, and
		/// index positions feed the mSelectIndex cycling.
		/// </summary>
		private List<MapObjectItem<Type>> getFrontItem_(Vector3 pos)
		{
			List<MapObjectItem<Type>> ret = new List<MapObjectItem<Type>>();
			foreach (MapObjectItem<Type> item in getSortedItems())
			{
				if (item.isInside(pos))
				{
					ret.Add(item);
				}
			}
			return ret;
		}
		
		/// <summary>
		/// Mean of the pivots; an empty list gives zero. Example: pivots (0,0,0) and (4,2,0) give
		/// (2,1,0).
		/// </summary>
		private Vector3 calcCenterOfGravity_(List<MapObjectItem<Type>> list)
		{
			Vector3 cog = Vector3.zero;
			if (list.Count == 0)
			{
				return cog;
			}

			foreach (MapObjectItem<Type> item in list)
			{
				cog += item.getPivot();
			}
			
			cog /= list.Count;
			return cog;
		}
		
		private bool isSelected_(){return mSelectedItem.Count > 0;}
		private bool isCtrl_(){return Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl);}
		private bool isShift_(){return Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift);}
		
		/// <summary>
		/// Angle of the single selected item at the moment a drag on its rotate handle began.
		/// </summary>
		public float RotateStartAngle{get; private set;}
		
		/// <summary>
		/// The previous clipboard's game objects are destroyed first, so the clipboard owns the
		/// objects its copies hold.
		/// </summary>
		private void copyItem_(bool is_delete)
		{
			foreach (MapObjectCopyInfo<Type> copy_item in mCopyInfo)
			{
				UnityEngine.Object.Destroy(copy_item.MapObjectItem.getGameObject());
			}
			mCopyInfo.Clear();
			
			// Copies are placed relative to the selection's center, passed to doCopy as cog.
			Vector3 cog = calcCenterOfGravity_(getSelectedItem());
			List<MapObjectItem<Type>> master_list = new List<MapObjectItem<Type>>();
			// Selection is widened to whole linked groups, with duplicates dropped.
			foreach (MapObjectItem<Type> selected_item in getSelectedItem())
			{
				foreach (MapObjectItem<Type> linked_item in selected_item.getLinkedItem())
				{
					if (master_list.IndexOf(linked_item) < 0)
						master_list.Add(linked_item);
				}
			}
			foreach (MapObjectItem<Type> origin_item in master_list)
			{
				MapObjectCopyInfo<Type> copy_info = new MapObjectCopyInfo<Type>();
				copy_info.MapObjectItem = doCreateItem();
				origin_item.doCopy(ref copy_info, cog);
				copy_info.MapObjectItem.Parent = origin_item.Parent;
				mCopyInfo.Add(copy_info);
			}
			
			// mCopyInfo was filled in master_list order, so a parent's position in master_list is
			// also its clipboard position; a parent outside the copied set gives -1.
			foreach (MapObjectCopyInfo<Type> copy_item in mCopyInfo)
			{
				MapObjectItem<Type> parent_of_copy_item = copy_item.MapObjectItem.Parent;
				if (parent_of_copy_item != null)
				{
					copy_item.ParentIndex = master_list.IndexOf(parent_of_copy_item);
				}
			}

			// Cut deletes the originals only after all copies and parent indexes exist.
			if (is_delete)
			{
				foreach (MapObjectItem<Type> origin_item in master_list)
				{
					deleteItem_(origin_item);
				}
			}
		}

		/// <summary>
		/// Runs in two passes: all items are created first, then parents are linked, since a parent
		/// may appear after its child. Pasted items are added to the current selection without
		/// clearing it.
		/// </summary>
		private void pasteItem_()
		{
			List<MapObjectItem<Type>> paste_group = new List<MapObjectItem<Type>>();
			foreach (MapObjectCopyInfo<Type> copy_item in mCopyInfo)
			{
				MapObjectItem<Type> paste_item = doCreateItem();
				paste_item.doPaste(copy_item);
				
				Items.Add(paste_item);
				setSelectedItem_(paste_item);
				paste_group.Add(paste_item);
			}
			
			int paste_index = 0;
			foreach (MapObjectCopyInfo<Type> copy_item in mCopyInfo)
			{
				int parent_index = copy_item.ParentIndex;
				if (parent_index >= 0)
				{
					paste_group[paste_index].Parent = paste_group[parent_index];
				}
				paste_index++;
			}
		}

    	public virtual void update()
    	{
	    	// A cursor more than about 3.16 units (squared distance 10) from the last left-click
	    	// point restarts the cycling, so the next click picks the first item again.
	    	if((Mouse.Position - Mouse.GetPreClickPos(0)).sqrMagnitude > 10)
    		{
    			mSelectIndex = 0;
        	}
        	
        	// Keyboard and click commands are skipped while MapEditor reports a focused window.
        	if(MapEditor.instance.isFocusWindow() == false)
        	{
        		if(isCtrl_() && Input.GetKeyDown(KeyCode.X))
        		{
        			copyItem_(true);
        		}
        		if(isCtrl_() && Input.GetKeyDown(KeyCode.C))
        		{
        			copyItem_(false);
        		}
        		if(isCtrl_() && Input.GetKeyDown(KeyCode.V))
        		{
        			pasteItem_();
        		}

        		mIsParentSelectMode = Input.GetKey(KeyCode.P);
        		
	        	if(Input.GetKeyDown(KeyCode.Delete))
    	    	{
        			deleteSelectedItem_();
        		}
        		
	        	if(Mouse.IsPushMouse(1))
	        	{
	        		List<MapObjectItem<Type>> list = getFrontItem_(Mouse.Position);
	        		if(list.Count > 0)
	        		{
	        			deleteItem_(list[0]);
	        		}
	        	}
	        	
	        	// A left click defaults to move. Handles are tested only when exactly one item is
	        	// selected: the rotate handle within 20×Zoom of the pivot, the scale handle within
	        	// 5×Zoom of the bottom-right corner. Scale is tested second, so it wins when both
	        	// are hit.
	        	if(Mouse.IsPushMouse(0))
	        	{
	        		mCtrlMode = CtrlMode.cMove;
	        		
	        		bool is_select = false;
	        		bool is_control = false;
	        		
	        		//回転・拡縮
	        		if(isSelected_() && mSelectedItem.Count == 1)
	        		{
	        			MapObjectItem<Type> item = mSelectedItem[0];
						Vector3 delta = Mouse.Position - item.getPivot();
	        			if(delta.magnitude < 20 * CameraSetting.Zoom)
	        			{
	        				mCtrlMode = CtrlMode.cRotate;
	        				is_select = true;
	        				is_control = true;
	        				RotateStartAngle = item.getAngle();
	        			}

        				delta = Mouse.Position - item.getBR();
	        			if(delta.magnitude < 5 * CameraSetting.Zoom)
	        			{
	        				mCtrlMode = CtrlMode.cScale;
	        				is_select = true;
	        				is_control = true;
	        			}
	        		}

	        		//選択
	        		int index=0;
	        		// Only the item at mSelectIndex is acted on. A handle hit leaves the selection
	        		// unchanged. In parent mode, every selected item takes the clicked item as its
	        		// parent. Otherwise, without Shift, clicking an unselected item replaces the
	        		// selection, while clicking one already selected keeps the group for dragging.
	        		foreach (MapObjectItem<Type> item in getFrontItem_(Mouse.Position))
	        		{
	        			if(mSelectIndex == index)
	        			{
	        				if (item.isEditable())
	        				{
		        				if (!is_control)
		        				{
		        					if (mIsParentSelectMode)
		        					{
		        						foreach (MapObjectItem<Type> it in mSelectedItem)
		        						{
			        						it.Parent = item;
		        						}
		        					}
		        					else
		        					{
			        					if(!isShift_())
			        					{
				        					if(mSelectedItem.IndexOf(item) < 0)
				        					{
				        						mSelectedItem.Clear();
				        					}
			        					}
			        					setSelectedItem_(item);
		        					}
		        				}
	        					is_select = true;
	        				}
	        			}
	        			index++;
	        		}
	        		// Example: three items under the cursor step mSelectIndex 0, 1, 2, 0 over
	        		// repeated clicks.
	        		if(index>0)mSelectIndex = (mSelectIndex + 1) % index;
	        		
					// With nothing selected and no Shift, a new object is created and added to
					// Items but not selected.
					if(mSelectedItem.Count == 0 && !isShift_())
					{
						addItem(default(Type));
					}
					
	        		// A click that hit nothing clears parents in parent mode, starts a rectangle
	        		// select with Shift, or otherwise deselects everything.
	        		if(is_select==false)
	        		{
	        			if (mIsParentSelectMode)
        				{
        					foreach (MapObjectItem<Type> it in mSelectedItem)
        					{
	        					it.Parent = null;
        					}
        				}
        				else
        				{
		        			if(isShift_())
		        			{
		        				mIsMultiSelectMode = true;
		        			}
		        			else
		        			{
		        				mSelectedItem.Clear();
		        			}
		        		}
	        		}
	        	}
    		}
        	
        	if(mIsMultiSelectMode)
        	{
        		if(Mouse.IsDrag(0, 1.0f))
        		{
					PrimitiveDrawer.AddRect(new Rect(Mouse.GetDragStartPos(0), Mouse.GetDragVector(0)), Color.white);
        		}
        		if(Mouse.IsEndDrag(0))
        		{
        			float w = Mouse.GetDragVector(0).x;
        			float h = Mouse.GetDragVector(0).y;
        			// Rect.Contains with allowInverse accepts a negative size. Example: drag start
        			// (10,10) and drag vector (20,30) give position (10,40) and size (20,-30),
        			// covering y from 10 to 40. Only items with all four corners inside are added,
        			// on top of the current selection.
        			Rect rect = new Rect(Mouse.GetDragStartPos(0) + new Vector3(0, h, 0), new Vector2(w, -h));

					foreach (MapObjectItem<Type> item in Items)
					{
						if( rect.Contains(item.getTL(), true) &&
							rect.Contains(item.getTR(), true) &&
							rect.Contains(item.getBL(), true) &&
							rect.Contains(item.getBR(), true))
        				{
							setSelectedItem_(item);
        				}
					}
					
					mIsMultiSelectMode = false;
				}
			}
			
        	// A click on a focused window clears the mode, so dragging inside that window moves
        	// nothing.
        	if(MapEditor.instance.isFocusWindow() && Mouse.IsPushMouse(0))
        	{
        		mCtrlMode = CtrlMode.cNone;
        	}
        	
    		// The mode chosen at the last press persists. Move is suppressed during a rectangle
    		// select, and scale and rotate apply only with a single selected item.
    		if(Mouse.IsDrag(0, 1.0f))
    		{
        		switch (mCtrlMode)
        		{
					case CtrlMode.cMove:
						if (mIsMultiSelectMode) break;
						foreach (MapObjectItem<Type> item in mSelectedItem)
						{
							item.doMove(Mouse.GetMove());
						}
						break;
						
					case CtrlMode.cScale:
						if (mSelectedItem.Count == 1)
						{
							mSelectedItem[0].doScale(Mouse.GetMove());
						}
						break;

					case CtrlMode.cRotate:
						if (mSelectedItem.Count == 1)
						{
							mSelectedItem[0].doRotate(Mouse.GetMove());
						}
						break;
				}
			}

        	//draw
        	if(isSelected_())
        	{
	        	foreach (MapObjectItem<Type> item in mSelectedItem)
	        	{
    	    		PrimitiveDrawer.AddRect(item.getTL(), item.getTR(), item.getBL(), item.getBR(), Color.white);
	        	}
	        	
				// A single selection shows its handles (red pivot sphere, green corner cube) sized
				// by Zoom to match the hit radii above. A multi-selection shows a yellow cross at
				// the center that copies are placed relative to.
				if(mSelectedItem.Count == 1)
	        	{
	        		MapObjectItem<Type> item = mSelectedItem[0];
	        		PrimitiveDrawer.AddSphere(item.getPivot(), 4 * CameraSetting.Zoom, Color.red);
	        		PrimitiveDrawer.AddCube(item.getBR(), Vector3.one * 6 * CameraSetting.Zoom, Color.green);
	        
	        	}
	        	else
	        	{
	        		Vector3 cog = calcCenterOfGravity_(getSelectedItem());
					PrimitiveDrawer.AddCube(cog, new Vector3(8f,1f)*CameraSetting.Zoom, Color.yellow);
					PrimitiveDrawer.AddCube(cog, new Vector3(1f,8f)*CameraSetting.Zoom, Color.yellow);
	        	}
        	}
        	
        	// Uses the same mSelectIndex rule as the click code, so the red outline previews what
        	// the next left click would pick.
        	MapObjectItem<Type> focused_item = null;
			int _index=0;
			foreach (MapObjectItem<Type> item in getFrontItem_(Mouse.Position))
			{
				if(mSelectIndex == _index)
				{
					if (item.isEditable())
					{
						focused_item = item;
					}
				}
				_index++;
			}
        	if (focused_item != null)
	        {
				PrimitiveDrawer.AddRect(focused_item.getTL(), focused_item.getTR(), focused_item.getBL(), focused_item.getBR(), Color.red);
        	}
        	
			// Yellow lines run from each selected pivot to the focused item's pivot, or to the
			// cursor when nothing is focused.
			if(mIsParentSelectMode)
			{
				Vector3 pos = focused_item == null ? Mouse.Position : focused_item.getPivot();
        		foreach (MapObjectItem<Type> item in mSelectedItem)
	        	{
	        		PrimitiveDrawer.AddLine(item.getPivot(), pos, new Color(1,1,0,0.5f));
	        	}
			}
        	
        	// The linked groups of the focused and selected items are marked: a red sphere for an
        	// item without a parent, a yellow sphere and a line to the parent otherwise. The
        	// radius 3 is not scaled by Zoom.
        	List<MapObjectItem<Type>> master_list = new List<MapObjectItem<Type>>();
        	if (focused_item != null)
        	{
	        	List<MapObjectItem<Type>> item_list = focused_item.getLinkedItem();
				if (item_list != null)
				{
					foreach (MapObjectItem<Type> item in item_list)
					{
						if (master_list.IndexOf(item) < 0)
							master_list.Add(item);
					}
				}
			}
			foreach (MapObjectItem<Type> item in getSelectedItem())
			{
	        	List<MapObjectItem<Type>> item_list = item.getLinkedItem();
	        	if (item_list!=null)
	        	{
	        		foreach (MapObjectItem<Type> linked_item in item_list)
	        		{
						if (master_list.IndexOf(linked_item) < 0)
							master_list.Add(linked_item);
					}
	        	}
	        }

			foreach (MapObjectItem<Type> origin_item in master_list)
			{
				MapObjectItem<Type> parent = origin_item.Parent;
				if (parent == null)
				{
					PrimitiveDrawer.AddSphere(origin_item.getPivot(), 3, Color.red);
				}
				else
				{
					PrimitiveDrawer.AddSphere(origin_item.getPivot(), 3, Color.yellow);
					PrimitiveDrawer.AddLine(origin_item.getPivot(), parent.getPivot(), Color.yellow);
				}
			}
		}
	}
}
