/*
 * Draws a draggable editor window whose contents follow MapEditor's current edit mode: floor
 * endpoints, a through-floor flag and an endpoint join for floors; draw, wind and center settings
 * with a texture preview for tiles; area kind and per-kind parameters for areas. Each GUI pass,
 * calcWindow clears the collected rects, lets one edit routine lay out controls through
 * addGUIRect_, then applies the rects and enables dragging. The input-box fields keep their text
 * between passes. When a box's update returns true its value is pushed to the selection; otherwise
 * it mirrors a lone selected object. Tiles and areas go through syncer classes that wrap the
 * selection in GUIItemBase adapters reading and writing named parameters, while floors are edited
 * directly.
 */
using System;
using System.Collections.Generic;
using MelbeFen.ToolBase;
using MelbeFen.Device;

namespace MelbeFen
{
    namespace Map
    {
        namespace Tool
        {
            /// <summary>
            /// initialize, mWindowRect and the GUI rect helpers clearGUIRect_, addGUIRect_ and
            /// applyGUIRect_ are inherited members. The window only reads the editor's selection
            /// each pass and writes edits back into the selected objects.
            /// </summary>
            public class InformationWindow : ToolWindow
            {
                /// <summary>
                /// The window's title text, returned as a fixed string.
                /// </summary>
                public override string
                    getName()
                {
                    return "詳細情報";
                }
                // UnityEngine
                private void
                    Start()
                {
                    // Unity calls Start once before the first Update. The wind slots are filled
                    // here because editTile_ dereferences every mWind entry, and those entries
                    // stay null until then.
                    this.initialize();
                    mWindowRect.width = 400;
                    // One WindInput per wind slot. The slot index becomes the suffix of the
                    // parameter keys, e.g. "OffsetRate_2".
                    for (int i = 0; i < mWind.Length; ++i)
                    {
                        mWind[i] = new WindInput();
                    }
                }
                private void
                    Update()
                {
                }
                // GUI処理
                public override void
                    calcWindow()
                {
                    // Clearing comes before the mode routine and applying comes after it, so every
                    // addGUIRect_ call made below falls between the two. A mode other than the
                    // three handled cases draws nothing, but still clears and applies.
                    this.clearGUIRect_();
                    switch (MapEditor.instance.CurrentEditMode)
                    {
                        case MapEditor.EditMode.cFloor: this.editFloor_(); break;
                        case MapEditor.EditMode.cTile: this.editTile_(); break;
                        case MapEditor.EditMode.cArea: this.editArea_(); break;
                    }
                    this.applyGUIRect_();
                    // Called after every control is drawn, so those controls get the mouse first.
                    // With no argument, the whole window works as the drag area.
                    UnityEngine.GUI.DragWindow();
                }
                /// <summary>
                /// Lays out three rows: the root point and the tip point of the selected floors,
                /// each as a 96-wide label followed by a Vector2 box, then a through-floor toggle
                /// and a join button. Every read and write goes straight to the Floor objects that
                /// getSelectedFloorObject returns.
                /// </summary>
                private void
                    editFloor_()
                {
                    List<Floor> floor_list = MapEditor.instance.getSelectedFloorObject();
                    // item_pos is the fixed origin of the block; rect_pos is the cursor that moves
                    // right within a row and down between rows.
                    UnityEngine.Vector2 item_pos = new UnityEngine.Vector2(10, 20);
                    UnityEngine.Vector2 rect_pos = item_pos;
                    UnityEngine.Rect label_rect;
                    // 始点
                    rect_pos.x = item_pos.x;
                    {
                        // label_rect is kept after this block because its height sets how far the
                        // next row moves down.
                        label_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(96, 20));
                        UnityEngine.GUI.Label(label_rect, "座標（始点）");
                        rect_pos.x += label_rect.width;
                    }
                    // This call uses a 96-wide, zero-height size, and its returned rect is
                    // discarded; nothing is drawn in it.
                    this.addGUIRect_(rect_pos, new UnityEngine.Vector2(96, 0));
                    {
                        UnityEngine.Rect item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(48, 20));
                        // When the box reports an edit, every selected floor's transform is set to
                        // the same typed point. Several floors moved this way end up with their
                        // roots stacked on one spot.
                        if (this.mFloorRootPosition.update(item_rect, 8))
                        {
                            foreach (var i in floor_list)
                            {
                                i.transform.position = this.mFloorRootPosition.getValue();
                            }
                        }
                        else if (floor_list.Count > 0 && floor_list.Count == 1)
                        {
                            // The box is not refreshed while mouse button 0 is dragging (moved more
                            // than 1 from the press point), so it stops fighting a drag in the view. The value catches up once the
                            // drag ends.
                            if (Mouse.IsDrag(0, 1) == false)
                            {
                                Floor i = floor_list[0];
                                // Only a single selection is mirrored, so the box shows that
                                // floor's own root.
                                this.mFloorRootPosition.setValue(i.transform.position);
                            }
                        }
                        else
                        {
                            // This branch runs both with no selection and with several floors
                            // selected. The box then shows zero, yet typing into it in the
                            // multi-floor case still moves every selected floor's root.
                            this.mFloorRootPosition.setValue(UnityEngine.Vector2.zero);
                        }
                    }
                    // 終点
                    rect_pos.y += label_rect.height;
                    rect_pos.x = item_pos.x;
                    {
                        label_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(96, 20));
                        UnityEngine.GUI.Label(label_rect, "座標（終点）");
                        rect_pos.x += label_rect.width;
                    }
                    this.addGUIRect_(rect_pos, new UnityEngine.Vector2(96, 0));
                    {
                        UnityEngine.Rect item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(48, 20));
                        // An edited tip leaves each floor's root in place and rewrites only its
                        // vector, so root plus vector lands on the typed point. For example, a
                        // root at (2,3) and a typed tip of (5,7) give the vector (3,4).
                        if (this.mFloorTipPosition.update(item_rect, 8))
                        {
                            foreach (var i in floor_list)
                            {
                                // v is read inside the loop but is the same for every floor; only
                                // the root subtracted from it changes per floor.
                                UnityEngine.Vector2 v = this.mFloorTipPosition.getValue();
                                i.setVector(v - new UnityEngine.Vector2(i.getPosition().x, i.getPosition().y));
                            }
                        }
                        else if (floor_list.Count > 0 && floor_list.Count == 1)
                        {
                            if (Mouse.IsDrag(0, 1) == false)
                            {
                                Floor i = floor_list[0];
                                // getScaledVector gives back the vector last passed to setVector,
                                // so this shows the tip as written above.
                                this.mFloorTipPosition.setValue(i.getPosition() + i.getScaledVector());
                            }
                        }
                        else
                        {
                            // As with the root box, several selected floors or none show zero
                            // here.
                            this.mFloorTipPosition.setValue(UnityEngine.Vector2.zero);
                        }
                    }
                    // その他
                    rect_pos.y += label_rect.height + 4;
                    rect_pos.x = item_pos.x;
                    {
                        // This row sits 4 units lower than the row step used above, to leave a
                        // small gap before the toggle and the button.
                        UnityEngine.Rect item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(64, 20));
                        {
                            bool v = floor_list.Count > 0; // 全てのフロア・オブジェクトが下抜け床なら True / 全てのフロア・オブジェクトが下抜け床でないなら False / 下抜け床の数が違うなら False
                            // Any floor whose IsThrough is false clears v. For example, two floors
                            // with only one of them through-floor show the box unticked, and
                            // ticking it then sets IsThrough on both.
                            foreach (var floor in floor_list)
                            {
                                if (floor.IsThrough == false)
                                {
                                    v = false;
                                }
                            }
                            // pre_val lets the write loop run only on the pass where the user
                            // flips the toggle. Simply showing a mixed selection never rewrites
                            // IsThrough.
                            bool pre_val = v;
                            v = UnityEngine.GUI.Toggle(item_rect, v, "下抜け床");
                            if (pre_val != v)
                            {
                                foreach (var floor in floor_list)
                                {
                                    floor.IsThrough = v;
                                }
                            }
                        }
                        {
                            // A 32-unit gap separates the toggle from the button on the same row.
                            rect_pos.x += item_rect.width + 32;
                        }
                        {
                            UnityEngine.Rect button_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(64, 20));
                            // GUI.Button returns true only on the pass in which the click happens,
                            // so the join runs once per click.
                            if (UnityEngine.GUI.Button(button_rect, "点の結合"))
                            {
                                this.mixSelectedFloorPos_();
                            }
                            rect_pos.y += button_rect.height;
                        }
                    }
                }
                /// <summary>
                /// Moves every selected floor endpoint onto the average of those endpoints, so they
                /// meet in one point. A root is moved by shifting the transform and shortening the
                /// vector by the same amount; a tip is moved by changing the vector alone. In both
                /// cases the floor's other end stays where it was. Selection entries come from
                /// getSelectedFloor as FloorInfo pairs of a floor and an endpoint kind.
                /// </summary>
                private void
                    mixSelectedFloorPos_()
                {
                    UnityEngine.Vector3 center_pos = UnityEngine.Vector3.zero;
                    int points = 0;
                    List<Floor> seen_list = new List<Floor>();
                    List<Floor> dup_list = new List<Floor>();
                    // First pass: seen_list records floors already seen, and dup_list collects
                    // those that show up a second time.
                    foreach (var i in MapEditor.instance.getSelectedFloor())
                    {
                        if (seen_list.IndexOf(i.mFloor) >= 0)
                        {
                            dup_list.Add(i.mFloor);
                        }
                        else
                        {
                            seen_list.Add(i.mFloor);
                        }
                    }
                    // A floor listed more than once is skipped here and again in the move loop.
                    // Only floors with a single selected entry count toward the average or get
                    // moved.
                    foreach (var i in MapEditor.instance.getSelectedFloor())
                    {
                        if (dup_list.IndexOf(i.mFloor) >= 0) continue;
                        // A Root entry contributes the floor position, and a Tip entry contributes
                        // position plus vector. An mPoint value outside these two adds nothing and
                        // is not counted.
                        switch (i.mPoint)
                        {
                            case MapEditor.FloorInfo.Point.Root: { center_pos += i.mFloor.getPosition(); ++points; break; }
                            case MapEditor.FloorInfo.Point.Tip: { center_pos += i.mFloor.getPosition() + i.mFloor.getScaledVector(); ++points; break; }
                        }
                    }
                    // For example, floor A's root at (0,0,0) and floor B's tip at (4,2,0) give
                    // points = 2 and a center of (2,1,0). When points is 0, no entry reaches a
                    // moving case below, so the result of this division is never used.
                    center_pos /= points;
                    foreach (var i in MapEditor.instance.getSelectedFloor())
                    {
                        if (dup_list.IndexOf(i.mFloor) >= 0) continue;
                        UnityEngine.Vector3 d = UnityEngine.Vector3.zero;
                        switch (i.mPoint)
                        {
                            case MapEditor.FloorInfo.Point.Root:
                                {
                                    // d is the shift from this root to the center. In the example,
                                    // A's root moves by (2,1,0) and its vector shrinks by the same
                                    // amount, so (pos + d) + (vec - d) leaves A's tip unchanged.
                                    d = center_pos - i.mFloor.getPosition();
                                    i.mFloor.transform.position += d;
                                    i.mFloor.setVector(i.mFloor.getScaledVector() - d);
                                    break;
                                }
                            case MapEditor.FloorInfo.Point.Tip:
                                {
                                    // d is measured from the current tip. In the example, B's tip
                                    // at (4,2,0) gives d = (-2,-1,0); B's vector grows by d, so
                                    // its tip reaches (2,1,0) while its root stays put.
                                    d = center_pos - (i.mFloor.getPosition() + i.mFloor.getScaledVector());
                                    i.mFloor.setVector(i.mFloor.getScaledVector() + d);
                                    break;
                                }
                        }
                    }
                }
                /// <summary>
                /// Lays out four blocks. A parameter column starts at x = 220, with a wind block
                /// below it. A preview box sits on the left at (10,30), and the tile's center row
                /// is placed under the preview. Every labeled field except the center goes through
                /// mTileGUIItemSyncer, which applies to all selected tiles.
                /// </summary>
                private void
                    editTile_()
                {
                    UnityEngine.Vector2 item_pos = new UnityEngine.Vector2(220, 30);
                    UnityEngine.Vector2 rect_pos = item_pos;
                    // This call reserves a 150-wide, zero-height span at the top of the column,
                    // and its result is discarded.
                    this.addGUIRect_(rect_pos, new UnityEngine.Vector2(150, 0));
                    rect_pos.x = item_pos.x;
                    // 位置
                    {
                        UnityEngine.Rect item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(48, 20));
                        // The box's type picks the itemInput_ overload, and through it the typed
                        // getter. mPosition is a Vector2InputBox, so "Position" is read with
                        // getVector2Param.
                        this.mTileGUIItemSyncer.itemInput_(this.mPosition, item_rect, "位置", "Position");
                        rect_pos.y += item_rect.height;
                    }
                    // 回転
                    rect_pos.x = item_pos.x;
                    {
                        UnityEngine.Rect item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(48, 20));
                        // mRotate is a FloatInputBox, so "DrawAngle" is read as a float.
                        this.mTileGUIItemSyncer.itemInput_(this.mRotate, item_rect, "回転", "DrawAngle");
                        rect_pos.y += item_rect.height;
                    }
                    // 拡大率
                    rect_pos.x = item_pos.x;
                    {
                        UnityEngine.Rect item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(48, 20));
                        // mScale is a Vector2InputBox, so the scale is edited as an x,y pair.
                        this.mTileGUIItemSyncer.itemInput_(this.mScale, item_rect, "拡大", "DrawScale");
                        rect_pos.y += item_rect.height;
                    }
                    // 描画順
                    rect_pos.x = item_pos.x;
                    {
                        UnityEngine.Rect item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(48, 20));
                        // mOrder is an IntInputBox, so "Layer" is read with getIntParam.
                        this.mTileGUIItemSyncer.itemInput_(this.mOrder, item_rect, "描画順", "Layer");
                        rect_pos.y += item_rect.height;
                    }
                    // スクロール量
                    rect_pos.x = item_pos.x;
                    {
                        UnityEngine.Rect item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(48, 20));
                        this.mTileGUIItemSyncer.itemInput_(this.mScroll, item_rect, "スクロール", "ScrollAmount");
                        rect_pos.y += item_rect.height;
                    }
                    // A 5-unit gap separates the parameter rows from the wind block.
                    rect_pos.y += 5;
                    MapMgr.instance.Editor.getSelectedTile();
                    // 風の影響設定
                    {
                        UnityEngine.Rect item_rect;
                        {
                            rect_pos.x = item_pos.x;
                            item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(24, 20));
                            rect_pos.x += item_rect.width;
                            // The wind label, both checkboxes and the slot grid below all share
                            // rect_pos; the label is 24 wide and each checkbox is 96 wide.
                            UnityEngine.GUI.Label(item_rect, "風");
                        }
                        // True when either the local or the global wind checkbox shows ticked. The
                        // per-slot wind settings appear only then.
                        bool wind_hit = false;
                        {
                            item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(96, 20));
                            rect_pos.x += item_rect.width;
                            // itemCheckbox_ returns the state it shows after the toggle. That is
                            // true only when every selected tile already has the flag, or when the
                            // user has just ticked it.
                            if (this.mTileGUIItemSyncer.itemCheckbox_(item_rect, "ローカル風", "IsApplyLocalWind"))
                            {
                                wind_hit = true;
                            }
                        }
                        {
                            item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(96, 20));
                            rect_pos.x += item_rect.width;
                            if (this.mTileGUIItemSyncer.itemCheckbox_(item_rect, "グローバル風", "IsApplyGlobalWind"))
                            {
                                wind_hit = true;
                            }
                        }
                        // item_rect still holds the last checkbox rect here, so the wind slots
                        // start one 20-tall row below the checkboxes.
                        rect_pos.y += item_rect.height;
                        if (wind_hit)
                        {
                            // rect_pos_y_next is the top of the current slot's row.
                            // rect_pos_y_next_2 collects the lowest bottom reached by slots 0 and
                            // 1, so that slots 2 and 3 start below both of them.
                            float rect_pos_y_next = rect_pos.y;
                            float rect_pos_y_next_2 = rect_pos.y;
                            for (int i = 0; i < mWind.Length; ++i)
                            {
                                UnityEngine.Vector2 wind_pos = item_pos;
                                {
                                    // The four slots form a 2-by-2 grid. Slot 0 sits at x = 220
                                    // and slot 1 at x = 400, both on the first row. Slots 2 and 3
                                    // use the same two x values on the second row, whose top is
                                    // rect_pos_y_next_2. Slot 0 has no case and keeps item_pos.x.
                                    switch (i)
                                    {
                                        case 1: { wind_pos.x += 180; break; }
                                        case 2: { rect_pos_y_next = rect_pos_y_next_2; break; }
                                        case 3: { rect_pos_y_next = rect_pos_y_next_2; wind_pos.x += 180; break; }
                                    }
                                    rect_pos.x = wind_pos.x;
                                    rect_pos.y = rect_pos_y_next;
                                }
                                // オフセット関係
                                {
                                    // This 180-wide rect spans both columns of the slot, and its
                                    // return value is overwritten on the next call.
                                    item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(180, 20));
                                }
                                {
                                    // Column headers: the movement column is 85 wide, and the
                                    // rotation header begins 85 units to the right of the slot's
                                    // left edge.
                                    item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(85, 20));
                                    rect_pos.x += item_rect.width;
                                    UnityEngine.GUI.Label(item_rect, "移動");
                                }
                                {
                                    item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(48, 20));
                                    rect_pos.x += item_rect.width;
                                    rect_pos.y += item_rect.height;
                                    UnityEngine.GUI.Label(item_rect, "回転");
                                }
                                rect_pos.x = wind_pos.x;
                                {
                                    item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(32, 20));
                                    rect_pos.x += item_rect.width;
                                    // The slot index in the key keeps each slot's parameters
                                    // apart, so slot 3 writes "OffsetRate_3".
                                    this.mTileGUIItemSyncer.itemInput_(this.mWind[i].OffsetRate, item_rect, "強さ", "OffsetRate_" + i);
                                    rect_pos.y += item_rect.height;
                                }
                                // オフセットの 1 要素目を 0 より大きくすれば、以下の要素が選択できる。
                                if (this.mWind[i].OffsetRate.getValue() > 0)
                                {
                                    // The gate reads the input box, not the tile. With no tile
                                    // selected the box is reset to 0 and the four rows stay
                                    // hidden. The extra rows are indented 12 units under the rate
                                    // row.
                                    float space_width = 12;
                                    float sx = wind_pos.x + space_width;
                                    {
                                        rect_pos.x = sx;
                                        {
                                            item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(32, 20));
                                            rect_pos.x += item_rect.width;
                                            this.mTileGUIItemSyncer.itemInput_(this.mWind[i].OffsetFriction, item_rect, "減衰", "OffsetFriction_" + i);
                                            rect_pos.y += item_rect.height;
                                        }
                                    }
                                    rect_pos.x = sx;
                                    {
                                        item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(32, 20));
                                        rect_pos.x += item_rect.width;
                                        this.mTileGUIItemSyncer.itemInput_(this.mWind[i].OffsetRestore, item_rect, "復元", "OffsetRestore_" + i);
                                        rect_pos.y += item_rect.height;
                                    }
                                    rect_pos.x = sx;
                                    {
                                        item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(32, 20));
                                        rect_pos.x += item_rect.width;
                                        this.mTileGUIItemSyncer.itemInput_(this.mWind[i].OffsetRandom, item_rect, "散乱", "OffsetRandom_" + i);
                                        rect_pos.y += item_rect.height;
                                    }
                                    rect_pos.x = sx;
                                    {
                                        item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(32, 20));
                                        rect_pos.x += item_rect.width;
                                        this.mTileGUIItemSyncer.itemInput_(this.mWind[i].OffsetAnimSpeed, item_rect, "速度", "OffsetAnimSpeed_" + i);
                                        rect_pos.y += item_rect.height;
                                    }
                                }
                                // Slots 0 and 1 feed the running maximum here after their offset
                                // column. Slots 2 and 3 form the last row, and nothing is placed
                                // below them.
                                if (i == 0 || i == 1)
                                {
                                    rect_pos_y_next_2 = UnityEngine.Mathf.Max(rect_pos_y_next_2, rect_pos.y);
                                }
                                // 回転関係
                                wind_pos.x += 85;
                                {
                                    // The rotation column starts 20 units below the row top, under
                                    // the header labels, whatever height the offset column
                                    // reached. For slot 1 it sits at x = 400 + 85 = 485.
                                    rect_pos.x = wind_pos.x;
                                    rect_pos.y = rect_pos_y_next + 20;
                                    item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(32, 20));
                                    rect_pos.x += item_rect.width;
                                    this.mTileGUIItemSyncer.itemInput_(this.mWind[i].RotateRate, item_rect, "強さ", "RotateRate_" + i);
                                    rect_pos.y += item_rect.height;
                                }
                                // As with the offset column, a rotation rate of 0 or less in the
                                // box hides the four rows below it.
                                if (this.mWind[i].RotateRate.getValue() > 0)
                                {
                                    float space_width = 12;
                                    float sx = wind_pos.x + space_width;
                                    rect_pos.x = sx;
                                    {
                                        item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(32, 20));
                                        rect_pos.x += item_rect.width;
                                        this.mTileGUIItemSyncer.itemInput_(this.mWind[i].RotateFriction, item_rect, "減衰", "RotateFriction_" + i);
                                        rect_pos.y += item_rect.height;
                                    }
                                    rect_pos.x = sx;
                                    {
                                        item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(32, 20));
                                        rect_pos.x += item_rect.width;
                                        this.mTileGUIItemSyncer.itemInput_(this.mWind[i].RotateRestore, item_rect, "復元", "RotateRestore_" + i);
                                        rect_pos.y += item_rect.height;
                                    }
                                    rect_pos.x = sx;
                                    {
                                        item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(32, 20));
                                        rect_pos.x += item_rect.width;
                                        this.mTileGUIItemSyncer.itemInput_(this.mWind[i].RotateRandom, item_rect, "散乱", "RotateRandom_" + i);
                                        rect_pos.y += item_rect.height;
                                    }
                                    rect_pos.x = sx;
                                    {
                                        item_rect = this.addGUIRect_(rect_pos, new UnityEngine.Vector2(32, 20));
                                        rect_pos.x += item_rect.width;
                                        this.mTileGUIItemSyncer.itemInput_(this.mWind[i].RotateAnimSpeed, item_rect, "速度", "RotateAnimSpeed_" + i);
                                        rect_pos.y += item_rect.height;
                                    }
                                }
                                // After the rotation column, the maximum again takes in slots 0
                                // and 1, so the second row clears whichever of the two columns ran
                                // longer.
                                if (i == 0 || i == 1)
                                {
                                    rect_pos_y_next_2 = UnityEngine.Mathf.Max(rect_pos_y_next_2, rect_pos.y);
                                }
                            }
                        }
                    }
                    // プレビュー
                    {
                        // The preview box is 200 by 150 at (10,30), left of the parameter column
                        // that starts at x = 220.
                        UnityEngine.Rect item_rect = this.addGUIRect_(new UnityEngine.Vector2(10, 30), new UnityEngine.Vector2(200, 150));
                        // The two checks together mean exactly one selected tile; only then is
                        // image 0 of its texture shown.
                        if (MapEditor.instance.getSelectedTile().Count > 0 && MapEditor.instance.getSelectedTile().Count == 1)
                        {
                            Tile i = MapEditor.instance.getSelectedTile()[0];
                            UnityEngine.GUI.Box(item_rect, i.getTexture().getImage(0));
                        }
                        else
                        {
                            UnityEngine.GUI.Box(item_rect, "");
                        }
                    }
                    // タイルの中心点
                    {
                        // The center row starts at y = 190, 10 units below the preview's bottom
                        // edge at 30 + 150 = 180.
                        UnityEngine.Vector2 item_pos_ = new UnityEngine.Vector2(10, 190);
                        UnityEngine.Vector2 rect_pos_ = item_pos_;
                        this.addGUIRect_(rect_pos_, new UnityEngine.Vector2(150, 0));
                        rect_pos_.x = item_pos_.x;
                        UnityEngine.Rect label_rect;
                        {
                            label_rect = this.addGUIRect_(rect_pos_, new UnityEngine.Vector2(32, 20));
                            UnityEngine.GUI.Label(label_rect, "中心");
                            rect_pos_.x += label_rect.width;
                        }
                        {
                            UnityEngine.Rect item_rect = this.addGUIRect_(rect_pos_, new UnityEngine.Vector2(48, 20));
                            // An edited center is applied only when exactly one tile is selected;
                            // with several tiles selected the typed value is dropped.
                            if (this.mCenter.update(item_rect, 8))
                            {
                                if (MapEditor.instance.getSelectedTile().Count == 1)
                                {
                                    Tile i = MapEditor.instance.getSelectedTile()[0];
                                    // The tile's index selects its sprite info. The new center is
                                    // stored on that sprite's texture and is also recorded as the
                                    // editor's current tile path and center.
                                    TileMgr.TileSpriteInfo info = MapMgr.instance.TileMgr.getTileSpriteInfo()[i.getIndex()];
                                    info.getTexture().Center = this.mCenter.getValue();
                                    MapEditor.instance.CurrentTilePath = info.getPath();
                                    MapEditor.instance.CurrentTileCenter = info.getTexture().Center;
                                    // Every tile in the tile list that shares the edited tile's
                                    // index gets the new center, so the change reaches every
                                    // placed copy of that sprite, not just the selected one.
                                    foreach (var j in MapMgr.instance.TileMgr.getTileList())
                                    {
                                        if (i.getIndex() == j.getIndex())
                                        {
                                            j.setCenter(this.mCenter.getValue());
                                        }
                                    }
                                }
                            }
                            else if (MapEditor.instance.getSelectedTile().Count == 1)
                            {
                                Tile i = MapEditor.instance.getSelectedTile()[0];
                                // Unlike the floor boxes, this refresh runs every pass, with no
                                // check for a mouse drag.
                                this.mCenter.setValue(i.getCenter());
                            }
                            else
                            {
                                this.mCenter.setValue(UnityEngine.Vector2.zero);
                            }
                            rect_pos_.y += label_rect.height;
                        }
                    }
                }
                /// <summary>
                /// Holds ten boxes for one wind slot, five for offset and five for rotation. Each
                /// field name matches the key stem that editTile_ adds the slot suffix to.
                /// </summary>
                private class WindInput
                {
                    public FloatInputBox OffsetRate = new FloatInputBox();
                    public FloatInputBox OffsetRestore = new FloatInputBox();
                    public FloatInputBox OffsetFriction = new FloatInputBox();
                    public FloatInputBox OffsetRandom = new FloatInputBox();
                    public FloatInputBox OffsetAnimSpeed = new FloatInputBox();
                    public FloatInputBox RotateRate = new FloatInputBox();
                    public FloatInputBox RotateRestore = new FloatInputBox();
                    public FloatInputBox RotateFriction = new FloatInputBox();
                    public FloatInputBox RotateRandom = new FloatInputBox();
                    public FloatInputBox RotateAnimSpeed = new FloatInputBox();
                }
                /// <summary>
                /// Adapter base that gives named parameter access to an edited object. Subclasses
                /// override getParam_ and setParam_; the base getParam_ returns null, so the typed
                /// getters depend on an override.
                /// </summary>
                private class GUIItemBase
                {
                    protected virtual Util.ParamObj getParam_(string key)
                    {
                        return null;
                    }
                    protected virtual void setParam_(string key, Util.ParamObj param)
                    {
                    }
                    /// <summary>
                    /// Each typed getter reads one field of the ParamObj returned for the key.
                    /// Which field is read is fixed by the input box overload in GUIItemSyncer.
                    /// </summary>
                    public bool getBoolParam(string key)
                    {
                        return getParam_(key).BoolValue;
                    }
                    public int getIntParam(string key)
                    {
                        return getParam_(key).IntValue;
                    }
                    public float getFloatParam(string key)
                    {
                        return getParam_(key).FloatValue;
                    }
                    public string getStringParam(string key)
                    {
                        return getParam_(key).StringValue;
                    }
                    public UnityEngine.Vector3 getVector3Param(string key)
                    {
                        return getParam_(key).Vector3Value;
                    }
                    public UnityEngine.Vector2 getVector2Param(string key)
                    {
                        return getParam_(key).Vector2Value;
                    }
                    /// <summary>
                    /// The overload is chosen by the value's static type, which picks the matching
                    /// ParamObj constructor. GUIItemSyncer depends on this when it passes
                    /// input_box.getValue().
                    /// </summary>
                    public void setParam(string key, bool value)
                    {
                        setParam_(key, new Util.ParamObj(value));
                    }
                    public void setParam(string key, int value)
                    {
                        setParam_(key, new Util.ParamObj(value));
                    }
                    public void setParam(string key, float value)
                    {
                        setParam_(key, new Util.ParamObj(value));
                    }
                    public void setParam(string key, string value)
                    {
                        setParam_(key, new Util.ParamObj(value));
                    }
                    public void setParam(string key, UnityEngine.Vector3 value)
                    {
                        setParam_(key, new Util.ParamObj(value));
                    }
                    public void setParam(string key, UnityEngine.Vector2 value)
                    {
                        setParam_(key, new Util.ParamObj(value));
                    }
                }
                /// <summary>
                /// Binds input boxes and checkboxes to a named parameter across the current
                /// selection. Subclasses supply the selection as GUIItemBase adapters, and
                /// getSelectedItem_ is called again for every field on every pass.
                /// </summary>
                private class GUIItemSyncer
                {
                    protected virtual List<GUIItemBase> getSelectedItem_()
                    {
                        return null;
                    }
                    /// <summary>
                    /// For example, three selected items with one flag false show unticked. Ticking
                    /// the box writes true to all three and returns true. With no selection the box
                    /// shows unticked, and toggling it writes nothing.
                    /// </summary>
                    public bool itemCheckbox_(UnityEngine.Rect rect, string label, string param)
                    {
                        var selected_item_list = getSelectedItem_();
                        bool f = selected_item_list.Count > 0;
                        foreach (var item in selected_item_list)
                        {
                            if (item.getBoolParam(param) == false)
                            {
                                f = false;
                            }
                        }
                        bool pre_f = f;
                        f = UnityEngine.GUI.Toggle(rect, f, label);
                        if (pre_f != f)
                        {
                            foreach (var item in selected_item_list)
                            {
                                item.setParam(param, f);
                            }
                        }
                        return f;
                    }
                    /// <summary>
                    /// Draws the label in rect and a 96-wide box starting at rect's right edge, so
                    /// the box extends past the rect that the caller added. An edit writes to every
                    /// selected item, and a lone selection is mirrored. With several items selected
                    /// the box keeps whatever it last held, while any edit still reaches all of
                    /// them.
                    /// </summary>
                    public void
                        itemInput_(StringInputBox input_box, UnityEngine.Rect rect, string label, string param)
                    {
                        var selected_item_list = getSelectedItem_();
                        UnityEngine.Vector2 item_pos = rect.position;
                        UnityEngine.GUI.Label(rect, label);
                        item_pos.x += rect.width;
                        if (input_box.update(new UnityEngine.Rect(item_pos, new UnityEngine.Vector2(96, rect.height)), 16))
                        {
                            foreach (var item in selected_item_list)
                            {
                                item.setParam(param, input_box.getValue());
                            }
                        }
                        else if (selected_item_list.Count > 0)
                        {
                            if (selected_item_list.Count == 1)
                            {
                                var item = selected_item_list[0];
                                input_box.setValue(item.getStringParam(param));
                            }
                        }
                        else
                        {
                            // No selection clears the text.
                            input_box.setValue("");
                        }
                    }
                    /// <summary>
                    /// Same flow as the string overload, with a 48-wide box. Each typed value is
                    /// written to all selected items as a float, and no selection resets the box to
                    /// 0.
                    /// </summary>
                    public void
                        itemInput_(FloatInputBox input_box, UnityEngine.Rect rect, string label, string param)
                    {
                        var selected_item_list = getSelectedItem_();
                        UnityEngine.Vector2 item_pos = rect.position;
                        UnityEngine.GUI.Label(rect, label);
                        item_pos.x += rect.width;
                        if (input_box.update(new UnityEngine.Rect(item_pos, new UnityEngine.Vector2(48, rect.height)), 8))
                        {
                            foreach (var item in selected_item_list)
                            {
                                item.setParam(param, input_box.getValue());
                            }
                        }
                        else if (selected_item_list.Count > 0)
                        {
                            if (selected_item_list.Count == 1)
                            {
                                var item = selected_item_list[0];
                                input_box.setValue(item.getFloatParam(param));
                            }
                        }
                        else
                        {
                            input_box.setValue(0);
                        }
                    }
                    /// <summary>
                    /// Same flow, with an integer box. The value is read back through getIntParam,
                    /// and no selection resets the box to 0.
                    /// </summary>
                    public void
                        itemInput_(IntInputBox input_box, UnityEngine.Rect rect, string label, string param)
                    {
                        var selected_item_list = getSelectedItem_();
                        UnityEngine.Vector2 item_pos = rect.position;
                        UnityEngine.GUI.Label(rect, label);
                        item_pos.x += rect.width;
                        if (input_box.update(new UnityEngine.Rect(item_pos, new UnityEngine.Vector2(48, rect.height)), 8))
                        {
                            foreach (var item in selected_item_list)
                            {
                                item.setParam(param, input_box.getValue());
                            }
                        }
                        else if (selected_item_list.Count > 0)
                        {
                            if (selected_item_list.Count == 1)
                            {
                                var item = selected_item_list[0];
                                input_box.setValue(item.getIntParam(param));
                            }
                        }
                        else
                        {
                            input_box.setValue(0);
                        }
                    }
                    /// <summary>
                    /// Same flow for x,y pairs. The value is read back through getVector2Param, and
                    /// no selection resets the box to zero.
                    /// </summary>
                    public void
                        itemInput_(Vector2InputBox input_box, UnityEngine.Rect rect, string label, string param)
                    {
                        var selected_item_list = getSelectedItem_();
                        UnityEngine.Vector2 item_pos = rect.position;
                        UnityEngine.GUI.Label(rect, label);
                        item_pos.x += rect.width;
                        if (input_box.update(new UnityEngine.Rect(item_pos, new UnityEngine.Vector2(48, rect.height)), 8))
                        {
                            foreach (var item in selected_item_list)
                            {
                                item.setParam(param, input_box.getValue());
                            }
                        }
                        else if (selected_item_list.Count > 0)
                        {
                            if (selected_item_list.Count == 1)
                            {
                                var item = selected_item_list[0];
                                item.getVector2Param(param);
                                input_box.setValue(item.getVector2Param(param));
                            }
                        }
                        else
                        {
                            input_box.setValue(UnityEngine.Vector2.zero);
                        }
                    }
                }
                private class TileGUIItem : GUIItemBase
                {
                    /// <summary>
                    /// Wraps one Tile so that GUIItemSyncer can read and write its named
                    /// parameters.
                    /// </summary>
                    public TileGUIItem(Tile item)
                    {
                        this.mItem = item;
                    }
                    protected override Util.ParamObj getParam_(string key)
                    {
                        // A null second argument makes getParam only read; an unknown key gives
                        // an empty ParamObj.
                        return this.mItem.getParam(key, null);
                    }
                    /// <summary>
                    /// The ParamObj built by GUIItemBase.setParam is passed to the tile unchanged.
                    /// </summary>
                    protected override void setParam_(string key, Util.ParamObj param)
                    {
                        this.mItem.setParam(key, param);
                    }
                    private Tile mItem;
                }
                /// <summary>
                /// Builds a fresh adapter list from MapMgr.instance.Editor's selected tiles on
                /// every call. Adapters are not kept between fields or passes.
                /// </summary>
                private class TileGUIItemSyncer : GUIItemSyncer
                {
                    protected override List<GUIItemBase> getSelectedItem_()
                    {
                        List<Tile> ret_tile_list = MapMgr.instance.Editor.getSelectedTile();
                        List<GUIItemBase> ret_item_list = new List<GUIItemBase>();
                        foreach (var i in ret_tile_list)
                        {
                            ret_item_list.Add(new TileGUIItem(i));
                        }
                        return ret_item_list;
                    }
                }
                /// <summary>
                /// The input boxes below are fields so that their text persists across GUI passes.
                /// Each box is bound to a single parameter key.
                /// </summary>
                private TileGUIItemSyncer mTileGUIItemSyncer = new TileGUIItemSyncer();
                private Vector2InputBox mFloorRootPosition = new Vector2InputBox();
                private Vector2InputBox mFloorTipPosition = new Vector2InputBox();
                private Vector2InputBox mPosition = new Vector2InputBox();
                private FloatInputBox mRotate = new FloatInputBox();
                private Vector2InputBox mScale = new Vector2InputBox();
                private IntInputBox mOrder = new IntInputBox();
                private Vector2InputBox mScroll = new Vector2InputBox();
                private Vector2InputBox mCenter = new Vector2InputBox();
                /// <summary>
                /// Four wind slots, matching the 2-by-2 grid in editTile_. The array elements stay
                /// null until Start fills them.
                /// </summary>
                private WindInput[] mWind = new WindInput[4];
                /// <summary>
                /// Shows a list of area kinds on the left and, on the right, position and size
                /// fields plus the parameters of the selected kind. Area edits go through
                /// mAreaGUIItemSyncer and so apply to every selected area.
                /// </summary>
                private void
                    editArea_()
                {
                    // エリア分類
                    {
                        UnityEngine.Vector2 item_pos = new UnityEngine.Vector2(10, 30);
                        UnityEngine.Vector2 rect_pos = item_pos;
                        // This reserves a 150-by-100 rect. The scroll view itself is placed by
                        // GUILayout's automatic layout, not at rect_pos.
                        this.addGUIRect_(rect_pos, new UnityEngine.Vector2(150, 100));
                        // BeginScrollView returns the new scroll position. Storing it in
                        // mScrollPos keeps the list scrolled across passes.
                        this.mScrollPos = UnityEngine.GUILayout.BeginScrollView(this.mScrollPos, UnityEngine.GUILayout.Width(140));
                        {
                            string[] kind_str_list = { "スタート位置", "キャラ配置", "BGM変更", "マップ切り替え" };
                            // The selected index is cast straight to MapEditor.AreaKind, so the
                            // label order here must follow that enum's numeric values. Choosing a
                            // row changes the editor's current area mode.
                            MapEditor.instance.CurrentAreaMode = (MapEditor.AreaKind)UnityEngine.GUILayout.SelectionGrid((int)MapEditor.instance.CurrentAreaMode, kind_str_list, 1);
                        }
                        // EndScrollView closes the BeginScrollView above, and the two calls must
                        // stay paired.
                        UnityEngine.GUILayout.EndScrollView();
                    }
                    // エリア情報
                    {
                        // The info column starts at x = 160, and each row below advances 24 units.
                        UnityEngine.Vector2 item_pos = new UnityEngine.Vector2(160, 20);
                        float bx = item_pos.x;
                        this.addGUIRect_(item_pos, new UnityEngine.Vector2(160, 20));
                        {
                            UnityEngine.Rect item_rect = this.addGUIRect_(item_pos, new UnityEngine.Vector2(48, 20));
                            this.mAreaGUIItemSyncer.itemInput_(this.mAreaPosition, item_rect, "位置", "Position");
                            item_pos.y += 24;
                        }
                        item_pos.x = bx;
                        {
                            UnityEngine.Rect item_rect = this.addGUIRect_(item_pos, new UnityEngine.Vector2(48, 20));
                            // mAreaSize is a FloatInputBox, so "Size" is read as a single float,
                            // not a pair.
                            this.mAreaGUIItemSyncer.itemInput_(this.mAreaSize, item_rect, "サイズ", "Size");
                            item_pos.y += 24;
                        }
                        item_pos.x = bx;
                        // The kind-specific rows depend on the mode read here. For example,
                        // choosing the BGM row in the list above shows file, channel and volume
                        // fields on that same pass.
                        switch (MapMgr.instance.Editor.CurrentAreaMode)
                        {
                            case MapEditor.AreaKind.cChangeBgm:
                                {
                                    UnityEngine.Rect item_rect = this.addGUIRect_(item_pos, new UnityEngine.Vector2(48, 20));
                                    // A StringInputBox, so the file name is edited through the
                                    // string overload with its 96-wide box.
                                    this.mAreaGUIItemSyncer.itemInput_(this.mFileName, item_rect, "BGMファイル", "FileName");
                                    item_pos.y += 24;
                                }
                                {
                                    UnityEngine.Rect item_rect = this.addGUIRect_(item_pos, new UnityEngine.Vector2(48, 20));
                                    this.mAreaGUIItemSyncer.itemInput_(this.mChannel, item_rect, "チャンネル", "Channel");
                                    item_pos.y += 24;
                                }
                                {
                                    UnityEngine.Rect item_rect = this.addGUIRect_(item_pos, new UnityEngine.Vector2(48, 20));
                                    this.mAreaGUIItemSyncer.itemInput_(this.mVolume, item_rect, "音量", "Volume");
                                }
                                break;
                            case MapEditor.AreaKind.cChangeMap:
                                {
                                    UnityEngine.Rect item_rect = this.addGUIRect_(item_pos, new UnityEngine.Vector2(48, 20));
                                    // The target map and target area are both plain strings, read
                                    // through getStringParam.
                                    this.mAreaGUIItemSyncer.itemInput_(this.mTargetMap, item_rect, "移動先マップ", "TargetMap");
                                    item_pos.y += 24;
                                }
                                {
                                    UnityEngine.Rect item_rect = this.addGUIRect_(item_pos, new UnityEngine.Vector2(48, 20));
                                    this.mAreaGUIItemSyncer.itemInput_(this.mTargetArea, item_rect, "移動先エリア", "TargetArea");
                                }
                                break;
                            case MapEditor.AreaKind.cStartPos:
                                {
                                    UnityEngine.Rect item_rect = this.addGUIRect_(item_pos, new UnityEngine.Vector2(48, 20));
                                    // The start position id is an integer, read with getIntParam
                                    // under the key "StartPosId".
                                    this.mAreaGUIItemSyncer.itemInput_(this.mStartPosId, item_rect, "Id", "StartPosId");
                                }
                                break;
                            case MapEditor.AreaKind.cDollCreate:
                                {
                                    UnityEngine.Rect item_rect = this.addGUIRect_(item_pos, new UnityEngine.Vector2(48, 20));
                                    // The character name is a string, the offset an x,y pair, and
                                    // the create-first flag a checkbox.
                                    this.mAreaGUIItemSyncer.itemInput_(this.mDollCreateName, item_rect, "キャラ名", "DollName");
                                    item_pos.y += 24;
                                }
                                {
                                    UnityEngine.Rect item_rect = this.addGUIRect_(item_pos, new UnityEngine.Vector2(48, 20));
                                    this.mAreaGUIItemSyncer.itemInput_(this.mDollCreateOffset, item_rect, "オフセット", "Offset");
                                    item_pos.y += 24;
                                }
                                {
                                    UnityEngine.Rect item_rect = this.addGUIRect_(item_pos, new UnityEngine.Vector2(48, 20));
                                    // The returned state is not used here, so the checkbox only
                                    // shows the shared flag and writes it to the selected areas.
                                    this.mAreaGUIItemSyncer.itemCheckbox_(item_rect, "最初に生成", "IsPrepareCreate");
                                }
                                break;
                        }
                    }
                }
                /// <summary>
                /// Wraps one MapAreaObjBase in the same way TileGUIItem wraps a tile, with reads
                /// passing null as the second argument.
                /// </summary>
                private class AreaGUIItem : GUIItemBase
                {
                    public AreaGUIItem(MapAreaObjBase item)
                    {
                        this.mItem = item;
                    }
                    protected override Util.ParamObj getParam_(string key)
                    {
                        return this.mItem.getParam(key, null);
                    }
                    protected override void setParam_(string key, Util.ParamObj param)
                    {
                        this.mItem.setParam(key, param);
                    }
                    private MapAreaObjBase mItem;
                }
                /// <summary>
                /// Builds fresh area adapters from MapMgr.instance.Editor's selected areas on every
                /// call.
                /// </summary>
                private class AreaGUIItemSyncer : GUIItemSyncer
                {
                    protected override List<GUIItemBase> getSelectedItem_()
                    {
                        List<MapAreaObjBase> ret_area_list = MapMgr.instance.Editor.getSelectedArea();
                        List<GUIItemBase> ret_item_list = new List<GUIItemBase>();
                        foreach (var i in ret_area_list)
                        {
                            ret_item_list.Add(new AreaGUIItem(i));
                        }
                        return ret_item_list;
                    }
                }
                /// <summary>
                /// Scroll offset of the area-kind list, kept between passes.
                /// </summary>
                private UnityEngine.Vector2 mScrollPos = UnityEngine.Vector2.zero;
                private AreaGUIItemSyncer mAreaGUIItemSyncer = new AreaGUIItemSyncer();
                /// <summary>
                /// Area boxes are separate from the tile boxes, so switching edit modes leaves each
                /// set's last text in place.
                /// </summary>
                private Vector2InputBox mAreaPosition = new Vector2InputBox();
                private FloatInputBox mAreaSize = new FloatInputBox();
                private IntInputBox mStartPosId = new IntInputBox();
                private StringInputBox mDollCreateName = new StringInputBox();
                private Vector2InputBox mDollCreateOffset = new Vector2InputBox();
                private StringInputBox mFileName = new StringInputBox();
                private IntInputBox mChannel = new IntInputBox();
                private FloatInputBox mVolume = new FloatInputBox();
                private StringInputBox mTargetMap = new StringInputBox();
                private StringInputBox mTargetArea = new StringInputBox();
            }
        }
    }
}
