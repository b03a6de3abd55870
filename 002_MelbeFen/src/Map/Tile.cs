/*
 * Defines a map tile that draws a textured mesh, follows an optional parent tile, sways its four
 * corners in local wind, shifts against the camera for parallax, and reads and writes itself in a
 * fixed binary layout. Each frame LateUpdate first brings the parent up to date. It then places
 * the tile from the distance, direction and angle stored relative to that parent. Next it feeds
 * wind sampled at each corner into that corner's WindPower spring and passes the resulting offsets
 * and rotation to the mesh and transform. The flag mIsAlreadyCalc stops a tile from being computed
 * twice in a frame when several children pull on it, and resetDone must clear it before the tile
 * moves again. Loading happens in two steps: loadData keeps only the parent's index, and
 * loadPostProcess turns it into a reference once MapMgr's tile list is filled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MelbeFen;
using MelbeFen.Object;
using MelbeFen.ToolBase;
using MelbeFen.Basis;

namespace MelbeFen.Map {
  /// <summary>
  /// Position.x and Position.y are the saved map position, while Position.z carries the depth order
  /// taken from sCreateOrder; DrawAngle is in degrees, since it goes straight into
  /// Quaternion.AngleAxis.
  /// </summary>
  public class Tile : MeshObject {
    /// <summary>
    /// Shared by all tiles: each Start takes the next value down by 0.0001, so after 100 tiles have
    /// started the last one sits at z 0.99, and a tile started later gets a smaller z than those
    /// started before it.
    /// </summary>
    private static float sCreateOrder = 1.0f;
    /// <summary>
    /// Rotation in degrees produced by the corner springs; LateUpdate adds it to DrawAngle for the
    /// transform, and children add it to their base direction.
    /// </summary>
    private float   mWindRotate;
    /// <summary>
    /// Relative placement captured when Parent is set: the distance between the two positions, the
    /// direction to this tile measured from the parent's DrawAngle, and this tile's angle relative
    /// to the parent's; LateUpdate rebuilds Position and DrawAngle from these.
    /// </summary>
    private Tile    mParent;
    private float   mParentDis;
    private float   mParentDir;
    private float   mParentAngle;
    private float   mElastic;

    /// <summary>
    /// Recomputed at the end of each LateUpdate; the corner getters add the value from the latest
    /// LateUpdate, so before the first one they use zero.
    /// </summary>
    private Vector3 mScrollOffset = Vector3.zero;
    /// <summary>
    /// Per-axis parallax factor; the default of one keeps mScrollOffset at zero so the tile moves
    /// with the map (see LateUpdate for the arithmetic).
    /// </summary>
    public Vector2 ScrollAmount { get; set; } = Vector2.one;

    /// <summary>
    /// Index of the parent in TileMgr's tile list, or -1 for none; saveData writes this value and
    /// loadPostProcess resolves it.
    /// </summary>
    private int     mParentIndex = -1;

    /// <summary>
    /// Damped spring for one corner: add turns wind into velocity, and updateOffset and
    /// updateRotate pull the displacement back toward zero and damp the velocity. Each step runs
    /// once per LateUpdate, so the motion advances per frame, not per second.
    /// </summary>
    public class WindPower {
      public Vector2 Offset { get { return mOffset; } }
      public float OffsetRate { get; set; }
      public float OffsetRestore { get; set; } = 0.1f; // 復元力
      public float OffsetFriction { get; set; } = 0.9f;  // 摩擦
      public float OffsetRandom { get; set; }
      public float OffsetAnimSpeed { get; set; } = 1.0f;

      public float Rotate { get { return mRotate; } }
      public float RotateRate { get; set; }
      public float RotateRestore { get; set; } = 0.1f; // 復元力
      public float RotateFriction { get; set; } = 0.9f;  // 摩擦
      public float RotateRandom { get; set; }
      public float RotateAnimSpeed { get; set; } = 1.0f;

      public Vector2 ToCenter { get; set; } = Vector2.zero;

      private float mRotateSpeed = 0.0f;
      private float mRotate = 0.0f;
      Vector2 mOffsetSpeed = Vector2.zero;
      Vector2 mOffset = Vector2.zero;

      /// <summary>
      /// to_point is the corner relative to the tile position. The linear part scales the wind by
      /// OffsetRate, jittered uniformly by up to plus or minus OffsetRandom. The angular part keeps
      /// only the wind component across the arm, so wind pointing straight along to_point adds no
      /// spin.
      /// </summary>
      public void add(Vector2 wind_vec, Vector2 to_point) {
        mOffsetSpeed += wind_vec * (OffsetRate + UnityEngine.Random.Range(-OffsetRandom, OffsetRandom));

        // (y, -x) is to_point turned by 90 degrees, and negated below it becomes (-y, x); Unity's
        // Normalize leaves a zero vector when to_point is zero, so a corner at the tile position
        // gets no spin.
        Vector2 normal = Vector2.zero;
        normal.x =  to_point.y;
        normal.y = -to_point.x;
        normal.Normalize();
        float value = Math.dotProduct(wind_vec, -normal);
        // Example: wind (0, 1) and to_point (1, 0) give normal (0, -1), so value is 1; with
        // RotateRate 0.02 and no random part, the rotate speed grows by 100 × 1 × 0.02 = 2.
        mRotateSpeed += 100.0f * value * (RotateRate + UnityEngine.Random.Range(-RotateRandom, RotateRandom));
      }

      public void updateOffset() {
        // Skipped while OffsetRate is zero or negative, so that corner keeps whatever offset it
        // last had. Example with restore 0.1 and friction 0.9: offset 10 and speed 0 give speed (0
        // − 1) × 0.9 = −0.9, and offset 9.1 after one step.
        if(0.0f < OffsetRate) {
          mOffsetSpeed -= mOffset * OffsetRestore;
          mOffsetSpeed *= OffsetFriction;
          mOffset += mOffsetSpeed;
        }
      }

      public void updateRotate() {
        // The same spring as updateOffset applied to a scalar angle, gated by RotateRate instead.
        if(0.0f < RotateRate) {
          mRotateSpeed -= mRotate * RotateRestore;
          mRotateSpeed *= RotateFriction;
          mRotate += mRotateSpeed;
        }
      }
    }

    /// <summary>
    /// Indexed by CornerId; the constructor fills all four slots, and the script names ending in _0
    /// to _3 map to TL, TR, BL and BR in that order.
    /// </summary>
    public WindPower[] WindInfo { get; set; } = new WindPower[(int)CornerId.cNum];

    enum CornerId {
      cTL,
      cTR,
      cBL,
      cBR,

      cNum
    }

    /// <summary>
    /// Saved as one byte and cast straight back in loadData, so any byte read becomes a DrawMode
    /// value.
    /// </summary>
    enum DrawMode {
      cNormal,
      cAdd,

      cNum
    }

    private DrawMode mDrawMode;

    public bool IsApplyLocalWind { get; set; }
    public bool IsApplyGlobalWind { get; set; }

    /// <summary>
    /// Set by the first Start so later calls, whether from Unity or from a child's Start, return at
    /// once.
    /// </summary>
    private bool mIsInitialized;
    /// <summary>
    /// True once LateUpdate has finished for this frame; resetDone clears it.
    /// </summary>
    private bool mIsAlreadyCalc;

    /// <summary>
    /// Set from the image path by loadImage, or copied from a TileMgr sprite entry;
    /// TileMgr.getSpriteIndex uses it to find the sprite slot, and saveData stores that slot.
    /// </summary>
    private byte[] mPathHash;

    /// <summary>
    /// Returns the instantiated prefab's GameObject rather than a Tile component.
    /// </summary>
    static public GameObject Create() {
      return UnityEngine.Object.Instantiate(PrefabCache.load("MelbeFen/Prefabs/Tile"));
    }


    /// <summary>
    /// Copies another tile's settings: sprite, transform values, parent link and relative
    /// placement, wind spring settings, speed, elastic and draw mode. Spring state (current offsets
    /// and speeds) and the init and calc flags are not copied, so the copy starts at rest. Parent
    /// fields are copied as stored, not recomputed from this tile's position.
    /// </summary>
    public void paramCopy(Tile src_tile) {
      // Goes through the sprite index, so the hash and texture come from TileMgr's entry rather
      // than from src_tile.
      int index = MapMgr.instance.TileMgr.getSpriteIndex(src_tile.mPathHash);
      TileMgr.TileSpriteInfo tex_info = MapMgr.instance.TileMgr.getTileSpriteInfo()[index];
      this.mPathHash = tex_info.getPathHash();
      this.setTexture(tex_info.getTexture());
      this.Position = src_tile.Position;
      this.DrawOrder = src_tile.DrawOrder;
      this.DrawAngle = src_tile.DrawAngle;
      this.DrawScale = src_tile.DrawScale;
      this.ScrollAmount = src_tile.ScrollAmount;
      this.mParent = src_tile.mParent;
      this.mParentIndex = src_tile.mParentIndex;
      this.mParentDis = src_tile.mParentDis;
      this.mParentDir = src_tile.mParentDir;
      this.mParentAngle = src_tile.mParentAngle;
      this.IsApplyLocalWind = src_tile.IsApplyLocalWind;
      this.IsApplyGlobalWind = src_tile.IsApplyGlobalWind;

      for(CornerId cid = CornerId.cTL; cid < CornerId.cNum; cid++) {
        WindPower src_wind = src_tile.WindInfo[(int)cid];
        WindPower dst_wind = this.WindInfo[(int)cid];
        dst_wind.OffsetRate = src_wind.OffsetRate;
        dst_wind.OffsetRestore = src_wind.OffsetRestore;
        dst_wind.OffsetFriction = src_wind.OffsetFriction;
        dst_wind.OffsetRandom = src_wind.OffsetRandom;
        dst_wind.OffsetAnimSpeed = src_wind.OffsetAnimSpeed;
        dst_wind.RotateRate = src_wind.RotateRate;
        dst_wind.RotateRestore = src_wind.RotateRestore;
        dst_wind.RotateFriction = src_wind.RotateFriction;
        dst_wind.RotateRandom = src_wind.RotateRandom;
        dst_wind.RotateAnimSpeed = src_wind.RotateAnimSpeed;
      }

      this.mTileSpeed = src_tile.mTileSpeed;
      this.mElastic = src_tile.mElastic;
      this.mDrawMode = src_tile.mDrawMode;
    }

    public void setLayer(int layer) {
      this.DrawOrder = convLayerToOrder_(layer);
    }

    public int getLayer() {
      return convOrderToLayer_(DrawOrder);
    }

    /// <summary>
    /// cPrecision scales values written as 4-byte integers, and cLowPrecision scales those written
    /// as 2-byte ones. Example: Position.x 12.34567 is written as (int)123456.7 = 123456 and read
    /// back as 12.3456, because the cast truncates toward zero.
    /// </summary>
    const float cPrecision = 10000.0f;
    const float cLowPrecision = 1000.0f;

    /// <summary>
    /// Draw orders made from layers are kept at least this far from zero; see convLayerToOrder_.
    /// </summary>
    public const int cTileLayerBase = 10000;

    public Tile() : base() {
      for(CornerId cid = CornerId.cTL; cid < CornerId.cNum; cid++) {
        WindInfo[(int)cid] = new WindPower();
      }
      // Layer 0 gives a starting DrawOrder of 10000.
      setLayer(0);
    }

    public Tile Parent {
      get { return mParent; }
      // Assigning this tile to itself is ignored, but other values are not checked for loops here;
      // Root detects and breaks them. Distance, direction and angle are taken from the current
      // positions and angles, so set Position and DrawAngle before assigning the parent.
      set {
        if(this == value) return;
        if(value == null) {
          mParentDis = 0.0f;
          mParentDir = 0.0f;
          mParentAngle = 0.0f;
          mParent = value;
          mParentIndex = -1;
        } else {
          mParent = value;
          Vector2 my_pos = new Vector2(this.Position.x, this.Position.y);
          Vector2 parent_pos = new Vector2(value.Position.x, value.Position.y);
          mParentDis = (parent_pos - my_pos).magnitude;
          // Subtracting the parent's DrawAngle stores the direction in the parent's frame, so
          // turning the parent swings the child around it.
          mParentDir = Math.point_direction(parent_pos, my_pos) - value.DrawAngle;
          mParentAngle = this.DrawAngle - value.DrawAngle;

          // The lookup happens only at assignment time, and saveData writes this stored index.
          mParentIndex = MapMgr.instance.TileMgr.getTileIndex(mParent);
        }
      }
    }

    /// <summary>
    /// Walks up the parents. If the walk comes back to this tile, the loop is broken by detaching
    /// this tile, and this tile is returned as the root. A loop higher up is broken at the tile
    /// where the walk first comes back, and that tile is returned.
    /// </summary>
    public Tile Root {
      // The walk returns the first ancestor without a parent. walked records each visited
      // ancestor, and a repeat means a loop that does not pass through this tile.
      get {
        Tile parent = Parent;
        if(parent == null) return this;
        Tile start = this;
        HashSet<Tile> walked = new HashSet<Tile>();
        do {
          Tile current = parent;
          parent = parent.Parent;
          if(parent == null) return current;
          // The repeated tile is where the walk re-entered the loop. Detaching it through the
          // Parent setter also zeroes its relative placement and sets its index to -1.
          if(!walked.Add(current)) {
            current.Parent = null;
            return current;
          }
        } while(parent != start);

        LogWindow.AddLog("Tile", "親子関係の循環を検知したため回避します");
        // Going through the setter clears mParentDis, mParentDir, mParentAngle and mParentIndex,
        // so saveData later writes the no-parent flag; the current Position is kept.
        Parent = null;
        return this;
      }
    }

    /// <summary>
    /// Must be called before the next frame's LateUpdate, or the tile and anything reading its
    /// position stay frozen.
    /// </summary>
    public void resetDone() {
      mIsAlreadyCalc = false;
    }

    /// <summary>
    /// The sprite slot, not the texture itself, is what saveData writes and loadData reads back.
    /// </summary>
    public int getIndex() {
      return MapMgr.instance.TileMgr.getSpriteIndex(mPathHash);
    }

    public override void loadImage(string path, int num, Vector2 center) {
      base.loadImage(path, num, center);
      // Keeps the path hash so getIndex and paramCopy can find this image's TileMgr entry.
      this.mPathHash = MelbeFen.Basis.Crypt.getHash(path);
    }

    /// <summary>
    /// Reads fields in exactly the order and widths saveData writes them, so a change to one must
    /// be made in both. The parent is recorded only as an index; call loadPostProcess after all
    /// tiles are loaded to turn it into a reference.
    /// </summary>
    public void loadData(BinaryData data) {
      int tex_index = data.readUnSigned2byte();
      TileMgr.TileSpriteInfo tex_info = MapMgr.instance.TileMgr.getTileSpriteInfo()[tex_index];
      this.mPathHash = tex_info.getPathHash();
      this.setTexture(tex_info.getTexture());
      this.Position.x = data.readSigned4byte() / cPrecision;
      this.Position.y = data.readSigned4byte() / cPrecision;
      // Takes the current shared value; Start replaces it with the next lower one.
      this.Position.z = sCreateOrder;
      setLayer(data.readSigned2byte());
      this.DrawAngle = data.readSigned4byte() / cPrecision;
      this.DrawScale.x = data.readSigned4byte() / cPrecision;
      this.DrawScale.y = data.readSigned4byte() / cPrecision;
      // C# evaluates arguments left to right, so x is read before y, matching saveData.
      this.ScrollAmount = new Vector2(data.readSigned2byte() / cLowPrecision, data.readSigned2byte() / cLowPrecision);
      // Flag 1 is followed by the index and three relative values. Any other byte means no parent
      // fields follow, and mParentIndex keeps its earlier value, which is -1 for a new tile.
      if(1 == data.readUnSigned1byte()) {
        mParentIndex = data.readUnSigned2byte();
        mParentDis = data.readSigned4byte() / cPrecision;
        mParentDir = data.readSigned4byte() / cPrecision;
        mParentAngle = data.readSigned4byte() / cPrecision;
      }
      this.IsApplyLocalWind = (1 == data.readUnSigned1byte());
      this.IsApplyGlobalWind = (1 == data.readUnSigned1byte());

      for(CornerId cid = CornerId.cTL; cid < CornerId.cNum; cid++) {
        WindPower wind_info = this.WindInfo[(int)cid];
        wind_info.OffsetRate = data.readSigned2byte() / cLowPrecision;
        // Restore, friction, random and anim speed are present only when the rate is above zero.
        // Otherwise they keep their current values, which for a new tile are the WindPower
        // defaults 0.1, 0.9, 0 and 1.0.
        if(0.0f < wind_info.OffsetRate) {
          wind_info.OffsetRestore = data.readSigned2byte() / cLowPrecision;
          wind_info.OffsetFriction = data.readSigned2byte() / cLowPrecision;
          wind_info.OffsetRandom = data.readSigned2byte() / cLowPrecision;
          wind_info.OffsetAnimSpeed = data.readSigned2byte() / cLowPrecision;
        }
        wind_info.RotateRate = data.readSigned2byte() / cLowPrecision;
        if(0.0f < wind_info.RotateRate) {
          wind_info.RotateRestore = data.readSigned2byte() / cLowPrecision;
          wind_info.RotateFriction = data.readSigned2byte() / cLowPrecision;
          wind_info.RotateRandom = data.readSigned2byte() / cLowPrecision;
          wind_info.RotateAnimSpeed = data.readSigned2byte() / cLowPrecision;
        }
      }

      this.mTileSpeed.x = data.readSigned2byte() / cLowPrecision;
      this.mTileSpeed.y = data.readSigned2byte() / cLowPrecision;
      this.mElastic = data.readSigned2byte() / cLowPrecision;
      this.mDrawMode = (DrawMode)data.readUnSigned1byte();
    }

    /// <summary>
    /// The stored index must be valid in TileMgr's tile list when this runs; with -1 the parent
    /// reference is left unchanged.
    /// </summary>
    public void loadPostProcess() {
      if(mParentIndex > -1) {
        mParent = MapMgr.instance.TileMgr.getTileList()[mParentIndex];
      }
    }

    /// <summary>
    /// Layout: sprite index (unsigned, 2 bytes); x and y (4 bytes, ×10000); layer (2 bytes); angle
    /// and scale x, y (4 bytes, ×10000); scroll x, y (2 bytes, ×1000); parent flag, plus index and
    /// relative values if set; local and global wind flags; per corner, the offset then rotate
    /// settings; tile speed x, y and elastic (×1000); draw mode (1 byte).
    /// </summary>
    public void saveData(ref BinaryData data) {
      data.writeUnSigned2byte(getIndex());
      data.writeSigned4byte((int)(Position.x * cPrecision));
      data.writeSigned4byte((int)(Position.y * cPrecision));
      data.writeSigned2byte(getLayer());
      data.writeSigned4byte((int)(DrawAngle * cPrecision));
      data.writeSigned4byte((int)(DrawScale.x * cPrecision));
      data.writeSigned4byte((int)(DrawScale.y * cPrecision));
      data.writeSigned2byte((int)(ScrollAmount.x * cLowPrecision));
      data.writeSigned2byte((int)(ScrollAmount.y * cLowPrecision));
      // Checks the Parent reference but writes mParentIndex as it was when the parent was assigned
      // or loaded.
      if(Parent != null) {
        data.writeUnSigned1byte(1);
        data.writeUnSigned2byte(mParentIndex);
        data.writeSigned4byte((int)(mParentDis * cPrecision));
        data.writeSigned4byte((int)(mParentDir * cPrecision));
        data.writeSigned4byte((int)(mParentAngle * cPrecision));
      } else {
        data.writeUnSigned1byte(0);
      }
      data.writeUnSigned1byte(IsApplyLocalWind ? 1 : 0);
      data.writeUnSigned1byte(IsApplyGlobalWind ? 1 : 0);

      for(CornerId cid = CornerId.cTL; cid < CornerId.cNum; cid++) {
        WindPower wind_info = this.WindInfo[(int)cid];
        data.writeSigned2byte((int)(wind_info.OffsetRate * cLowPrecision));
        // A rate of zero or less writes no further fields for that part, matching the check in
        // loadData.
        if(0.0f < wind_info.OffsetRate) {
          data.writeSigned2byte((int)(wind_info.OffsetRestore * cLowPrecision));
          data.writeSigned2byte((int)(wind_info.OffsetFriction * cLowPrecision));
          data.writeSigned2byte((int)(wind_info.OffsetRandom * cLowPrecision));
          data.writeSigned2byte((int)(wind_info.OffsetAnimSpeed * cLowPrecision));
        }
        data.writeSigned2byte((int)(wind_info.RotateRate * cLowPrecision));
        if(0.0f < wind_info.RotateRate) {
          data.writeSigned2byte((int)(wind_info.RotateRestore * cLowPrecision));
          data.writeSigned2byte((int)(wind_info.RotateFriction * cLowPrecision));
          data.writeSigned2byte((int)(wind_info.RotateRandom * cLowPrecision));
          data.writeSigned2byte((int)(wind_info.RotateAnimSpeed * cLowPrecision));
        }
      }

      data.writeSigned2byte((int)(this.mTileSpeed.x * cLowPrecision));
      data.writeSigned2byte((int)(this.mTileSpeed.y * cLowPrecision));
      data.writeSigned2byte((int)(this.mElastic * cLowPrecision));
      data.writeUnSigned1byte((int)this.mDrawMode);
    }

    /// <summary>
    /// Inverse of convLayerToOrder_: 10005 gives 5, -10005 gives -5, and 10000 gives 0. It only
    /// inverts orders of size 10000 or more; an order of 3 set directly gives -9997.
    /// </summary>
    private int convOrderToLayer_(int order) {
      int sgn = (int)Mathf.Sign(order);
      if(sgn == 0) sgn = 1;
      return order - (sgn * cTileLayerBase);
    }

    /// <summary>
    /// Pushes the layer away from zero by cTileLayerBase in its own direction: layer 5 gives 10005,
    /// -5 gives -10005, and 0 gives 10000, since Mathf.Sign returns 1 for zero.
    /// </summary>
    private int convLayerToOrder_(int layer) {
      int sgn = (int)Mathf.Sign(layer);
      if(sgn == 0) sgn = 1;
      return (sgn * cTileLayerBase) + layer;
    }

    public override void Start() {
      if(mIsInitialized) return;
      // Starting the parent first gives it a larger z than its children.
      if(mParent)   mParent.Start();
      base.Start();
      sCreateOrder -= 0.0001f;
      this.Position.z = sCreateOrder;
      mIsInitialized = true;
    }

    private Vector3 mTileSpeed = Vector3.zero;

    /// <summary>
    /// Order per frame: parent placement, corner wind, spring steps, vertex offsets and wind
    /// rotation, base update, then transform rotation and parallax position.
    /// </summary>
    public override void LateUpdate() {
      if(mIsAlreadyCalc) return;
      if(mParent) {
        // Brings the parent up to date first; its own flag keeps it from being recomputed later in
        // the frame.
        mParent.LateUpdate();
        // The parent's wind rotation is included, so a swaying parent swings its children.
        // Example: parent angle 30, parent wind rotate 2 and mParentAngle 15 give DrawAngle 47.
        float base_dir = mParent.DrawAngle + mParent.mWindRotate;
        Position.x = mParent.Position.x + Math.lengthdir_x(mParentDis, base_dir + mParentDir);
        Position.y = mParent.Position.y + Math.lengthdir_y(mParentDis, base_dir + mParentDir);
        DrawAngle = mParentAngle + base_dir;
      }
      if(null != mTexture) {
        // Wind is scaled by half a texel per axis: for a 256-pixel-wide image, a wind x of 10
        // becomes 10 × 0.5 / 256 ≈ 0.0195, so larger images get smaller corner pushes from the
        // same wind.
        float px_x = 0.5f / mTexture.getImage(0.0f).width;
        float px_y = 0.5f / mTexture.getImage(0.0f).height;
        if(IsApplyLocalWind) {
          Vector2 wind_vec = Vector2.zero;
          Vector2 pos = Vector2.zero;
          Vector2 base_pos = new Vector2(Position.x, Position.y);
          // Each corner samples the wind at its own position. The corner positions still carry the
          // scroll offset from the previous LateUpdate, while base_pos does not.
          pos = getTL(); wind_vec = MapMgr.instance.WindMgr.getWindVector(pos);
          WindInfo[(int)CornerId.cTL].add(new Vector2(wind_vec.x * px_x, wind_vec.y * px_y), pos - base_pos);
          pos = getTR(); wind_vec = MapMgr.instance.WindMgr.getWindVector(pos);
          WindInfo[(int)CornerId.cTR].add(new Vector2(wind_vec.x * px_x, wind_vec.y * px_y), pos - base_pos);
          pos = getBL(); wind_vec = MapMgr.instance.WindMgr.getWindVector(pos);
          WindInfo[(int)CornerId.cBL].add(new Vector2(wind_vec.x * px_x, wind_vec.y * px_y), pos - base_pos);
          pos = getBR(); wind_vec = MapMgr.instance.WindMgr.getWindVector(pos);
          WindInfo[(int)CornerId.cBR].add(new Vector2(wind_vec.x * px_x, wind_vec.y * px_y), pos - base_pos);
        }
        // Springs step every frame even without local wind, so the corners settle back toward
        // rest.
        for(int wi = 0; wi < (int)CornerId.cNum; wi++) {
          WindInfo[wi].updateOffset();
          WindInfo[wi].updateRotate();
        }

        VtxOffsetLT = WindInfo[(int)CornerId.cTL].Offset;
        VtxOffsetRT = WindInfo[(int)CornerId.cTR].Offset;
        VtxOffsetLB = WindInfo[(int)CornerId.cBL].Offset;
        VtxOffsetRB = WindInfo[(int)CornerId.cBR].Offset;

        // Because both start at zero, max_rot ends as the largest positive corner angle and
        // min_rot as the most negative, and summing them lets opposite twists cancel. Example: 3,
        // 1, -2 and 0.5 give 3 + (−2) = 1; all positive values 2, 1, 1 and 1 give 2.
        float max_rot = 0.0f;
        float min_rot = 0.0f;
        max_rot = Mathf.Max(max_rot, WindInfo[(int)CornerId.cTL].Rotate);
        max_rot = Mathf.Max(max_rot, WindInfo[(int)CornerId.cTR].Rotate);
        max_rot = Mathf.Max(max_rot, WindInfo[(int)CornerId.cBL].Rotate);
        max_rot = Mathf.Max(max_rot, WindInfo[(int)CornerId.cBR].Rotate);
        min_rot = Mathf.Min(min_rot, WindInfo[(int)CornerId.cTL].Rotate);
        min_rot = Mathf.Min(min_rot, WindInfo[(int)CornerId.cTR].Rotate);
        min_rot = Mathf.Min(min_rot, WindInfo[(int)CornerId.cBL].Rotate);
        min_rot = Mathf.Min(min_rot, WindInfo[(int)CornerId.cBR].Rotate);
        mWindRotate = max_rot + min_rot;
      }
      
      // The rotation and position set below come after the base update, so they are what the
      // transform holds when this call ends.
      base.LateUpdate();

      // Rotates about the z axis by DrawAngle plus the wind rotation; DrawAngle itself stays free
      // of wind, and that is what children and the corner getters use.
      transform.rotation = Quaternion.AngleAxis(DrawAngle + mWindRotate, getRotateReversal() * Vector3.forward);

      Vector3 cpos = CameraSetting.GetPosition();
      // Parallax offset = camera × (1 − amount). With camera x at 100, amount 1 gives 0 (moves
      // with the map), 0.5 gives 50 (moves at half the camera's speed on screen), and 0 gives 100
      // (stays fixed on screen).
      mScrollOffset.x = cpos.x * (1.0f - ScrollAmount.x);
      mScrollOffset.y = cpos.y * (1.0f - ScrollAmount.y);

      transform.position = Position + mScrollOffset;

      mIsAlreadyCalc = true;
    }

    protected override float getRotateReversal() {
      return 1.0f; // 背景は右から見ても左から見ても同じだよ
    }

#region Logic

    /// <summary>
    /// Each test projects pos, measured from one corner, onto the edge that runs into that corner;
    /// all four negative means pos lies inside the parallelogram of the corners. A point exactly on
    /// an edge counts as outside, and pos must be in the same space as the corners, which include
    /// the scroll offset.
    /// </summary>
    public bool contain(Vector3 pos) {
      Vector2 LT = getTL();
      Vector2 RT = getTR();
      Vector2 LB = getBL();
      Vector2 RB = getBR();
      float dot_LT = Math.dotProduct(pos - new Vector3(LT.x, LT.y), LT - LB);
      float dot_RT = Math.dotProduct(pos - new Vector3(RT.x, RT.y), RT - LT);
      float dot_LB = Math.dotProduct(pos - new Vector3(LB.x, LB.y), LB - RB);
      float dot_RB = Math.dotProduct(pos - new Vector3(RB.x, RB.y), RB - RT);
      if(dot_LT < 0.0f && dot_RT < 0.0f && dot_LB < 0.0f && dot_RB < 0.0f) return true;

      return false;
    }

    /// <summary>
    /// Builds an axis-aligned box from Position, ignoring DrawAngle and the scroll offset and
    /// subtracting the pivot unscaled. Example: Position (100, 200), pivot (16, 16) and a 32×64
    /// image at scale 2 give size 64×128 and origin (84, 56).
    /// </summary>
    public Rect getRect() {
      Vector2 base_size = new Vector2(getTexture().getImage(0.0f).width, getTexture().getImage(0.0f).height);
      Vector2 scaled_size = new Vector2(base_size.x * DrawScale.x, base_size.y * DrawScale.y);
      return new Rect(new Vector2(Position.x, Position.y) - getTexture().getPivot() - new Vector2(0.0f, scaled_size.y), scaled_size);
    }

    /// <summary>
    /// The local offset comes from the pivot times texelSize (the pivot divided by the image size)
    /// and from the texture Center. It is laid out with x along DrawAngle and y along DrawAngle −
    /// 90, scaled by DrawScale, then added to Position and the latest scroll offset.
    /// </summary>
    public Vector2 getTL() {
      Vector2 px_size = getTexture().getImage(0.0f).texelSize;
      float x = -getTexture().getPivot().x * px_size.x - getTexture().Center.x;
      float y = -getTexture().getPivot().y * px_size.y - getTexture().Center.y;
      float px = Position.x + (Math.lengthdir_x(x * DrawScale.x, DrawAngle) + Math.lengthdir_x(y * DrawScale.y, DrawAngle - 90.0f));
      float py = Position.y + (Math.lengthdir_y(x * DrawScale.x, DrawAngle) + Math.lengthdir_y(y * DrawScale.y, DrawAngle - 90.0f));

      return new Vector2(px, py) + new Vector2(mScrollOffset.x, mScrollOffset.y);
    }

    /// <summary>
    /// Same as getTL, with the image width added to the x offset.
    /// </summary>
    public Vector2 getTR() {
      Vector2 px_size = getTexture().getImage(0.0f).texelSize;
      float x = -getTexture().getPivot().x * px_size.x - getTexture().Center.x;
      float y = -getTexture().getPivot().y * px_size.y - getTexture().Center.y;
      float w = getTexture().getImage(0.0f).width + x;
      float px = Position.x + (Math.lengthdir_x(w * DrawScale.x, DrawAngle) + Math.lengthdir_x(y * DrawScale.y, DrawAngle - 90.0f));
      float py = Position.y + (Math.lengthdir_y(w * DrawScale.x, DrawAngle) + Math.lengthdir_y(y * DrawScale.y, DrawAngle - 90.0f));

      return new Vector2(px, py) + new Vector2(mScrollOffset.x, mScrollOffset.y);
    }

    /// <summary>
    /// Same as getTL, with the image height added to the y offset.
    /// </summary>
    public Vector2 getBL() {
      Vector2 px_size = getTexture().getImage(0.0f).texelSize;
      float x = -getTexture().getPivot().x * px_size.x - getTexture().Center.x;
      float y = -getTexture().getPivot().y * px_size.y - getTexture().Center.y;
      float h = getTexture().getImage(0.0f).height + y;
      float px = Position.x + (Math.lengthdir_x(x * DrawScale.x, DrawAngle) + Math.lengthdir_x(h * DrawScale.y, DrawAngle - 90.0f));
      float py = Position.y + (Math.lengthdir_y(x * DrawScale.x, DrawAngle) + Math.lengthdir_y(h * DrawScale.y, DrawAngle - 90.0f));

      return new Vector2(px, py) + new Vector2(mScrollOffset.x, mScrollOffset.y);
    }

    /// <summary>
    /// Same as getTL, with the width added to x and the height added to y.
    /// </summary>
    public Vector2 getBR() {
      Vector2 px_size = getTexture().getImage(0.0f).texelSize;
      float x = -getTexture().getPivot().x * px_size.x - getTexture().Center.x;
      float y = -getTexture().getPivot().y * px_size.y - getTexture().Center.y;
      float w = getTexture().getImage(0.0f).width + x;
      float h = getTexture().getImage(0.0f).height + y;
      float px = Position.x + (Math.lengthdir_x(w * DrawScale.x, DrawAngle) + Math.lengthdir_x(h * DrawScale.y, DrawAngle - 90.0f));
      float py = Position.y + (Math.lengthdir_y(w * DrawScale.x, DrawAngle) + Math.lengthdir_y(h * DrawScale.y, DrawAngle - 90.0f));

      return new Vector2(px, py) + new Vector2(mScrollOffset.x, mScrollOffset.y);
    }

    /// <summary>
    /// Maps a point to a pixel: measured from the TL corner, turned back by the transform's
    /// rotation (which includes the wind rotation), divided by DrawScale, then floored. A pixel
    /// with alpha 0 returns Color.clear rather than its stored colour, and coordinates outside the
    /// image follow the texture's wrap mode in GetPixel.
    /// </summary>
    public Color getPointColor(Vector3 pos) {
      Vector3 abs_pos = pos - new Vector3(getTL().x, getTL().y, 0.0f);
      Vector3 image_pos = Quaternion.Inverse(this.transform.rotation) * abs_pos;
      image_pos.x /= DrawScale.x;
      image_pos.y /= DrawScale.y;
      Texture2D image = getTexture().getImage(0.0f);
      float x = image_pos.x;
      float y = image_pos.y;
      x = Mathf.Floor(x);
      y = Mathf.Floor(y);
      if(image.GetPixel((int)x, (int)y).a == 0.0f) return Color.clear;

      return image.GetPixel((int)x, (int)y);
    }
#endregion

#region "ScriptParam"
    /// <summary>
    /// Writes through getParam and returns the value read back after the write.
    /// </summary>
    public Util.ParamObj setParam(string param, Util.ParamObj set_val) {
      return this.getParam(param, set_val);
    }

    /// <summary>
    /// Each case writes set_val when one is given, then returns the current value; an unknown name
    /// changes nothing and returns an empty ParamObj.
    /// </summary>
    public Util.ParamObj getParam(string param, Util.ParamObj set_val = null) {
      switch(param) {
        case "DrawOrder":
          if(set_val != null) this.DrawOrder = set_val.IntValue;
          return new Util.ParamObj(this.DrawOrder);
        case "Layer":
          // Goes through setLayer, so a script layer of 2 becomes DrawOrder 10002, whereas
          // "DrawOrder" writes the raw order.
          if(set_val != null) this.setLayer(set_val.IntValue);
          return new Util.ParamObj(this.getLayer());
        case "DrawAngle":
          if(set_val != null) this.DrawAngle = set_val.FloatValue;
          return new Util.ParamObj(this.DrawAngle);
        case "OffsetRate_0":
          if(set_val != null) this.WindInfo[0].OffsetRate= set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[0].OffsetRate);
        case "OffsetRate_1":
          if(set_val != null) this.WindInfo[1].OffsetRate = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[1].OffsetRate);
        case "OffsetRate_2":
          if(set_val != null) this.WindInfo[2].OffsetRate = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[2].OffsetRate);
        case "OffsetRate_3":
          if(set_val != null) this.WindInfo[3].OffsetRate = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[3].OffsetRate);
        case "OffsetFriction_0":
          if(set_val != null) this.WindInfo[0].OffsetFriction = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[0].OffsetFriction);
        case "OffsetFriction_1":
          if(set_val != null) this.WindInfo[1].OffsetFriction = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[1].OffsetFriction);
        case "OffsetFriction_2":
          if(set_val != null) this.WindInfo[2].OffsetFriction = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[2].OffsetFriction);
        case "OffsetFriction_3":
          if(set_val != null) this.WindInfo[3].OffsetFriction = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[3].OffsetFriction);
        case "OffsetRestore_0":
          if(set_val != null) this.WindInfo[0].OffsetRestore = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[0].OffsetRestore);
        case "OffsetRestore_1":
          if(set_val != null) this.WindInfo[1].OffsetRestore = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[1].OffsetRestore);
        case "OffsetRestore_2":
          if(set_val != null) this.WindInfo[2].OffsetRestore = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[2].OffsetRestore);
        case "OffsetRestore_3":
          if(set_val != null) this.WindInfo[3].OffsetRestore = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[3].OffsetRestore);
        case "OffsetRandom_0":
          if(set_val != null) this.WindInfo[0].OffsetRandom = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[0].OffsetRandom);
        case "OffsetRandom_1":
          if(set_val != null) this.WindInfo[1].OffsetRandom = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[1].OffsetRandom);
        case "OffsetRandom_2":
          if(set_val != null) this.WindInfo[2].OffsetRandom = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[2].OffsetRandom);
        case "OffsetRandom_3":
          if(set_val != null) this.WindInfo[3].OffsetRandom = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[3].OffsetRandom);
        case "OffsetAnimSpeed_0":
          if(set_val != null) this.WindInfo[0].OffsetAnimSpeed = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[0].OffsetAnimSpeed);
        case "OffsetAnimSpeed_1":
          if(set_val != null) this.WindInfo[1].OffsetAnimSpeed = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[1].OffsetAnimSpeed);
        case "OffsetAnimSpeed_2":
          if(set_val != null) this.WindInfo[2].OffsetAnimSpeed = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[2].OffsetAnimSpeed);
        case "OffsetAnimSpeed_3":
          if(set_val != null) this.WindInfo[3].OffsetAnimSpeed = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[3].OffsetAnimSpeed);
        case "RotateRate_0":
          if(set_val != null) this.WindInfo[0].RotateRate = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[0].RotateRate);
        case "RotateRate_1":
          if(set_val != null) this.WindInfo[1].RotateRate = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[1].RotateRate);
        case "RotateRate_2":
          if(set_val != null) this.WindInfo[2].RotateRate = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[2].RotateRate);
        case "RotateRate_3":
          if(set_val != null) this.WindInfo[3].RotateRate = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[3].RotateRate);
        case "RotateFriction_0":
          if(set_val != null) this.WindInfo[0].RotateFriction = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[0].RotateFriction);
        case "RotateFriction_1":
          if(set_val != null) this.WindInfo[1].RotateFriction = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[1].RotateFriction);
        case "RotateFriction_2":
          if(set_val != null) this.WindInfo[2].RotateFriction = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[2].RotateFriction);
        case "RotateFriction_3":
          if(set_val != null) this.WindInfo[3].RotateFriction = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[3].RotateFriction);
        case "RotateRestore_0":
          if(set_val != null) this.WindInfo[0].RotateRestore = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[0].RotateRestore);
        case "RotateRestore_1":
          if(set_val != null) this.WindInfo[1].RotateRestore = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[1].RotateRestore);
        case "RotateRestore_2":
          if(set_val != null) this.WindInfo[2].RotateRestore = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[2].RotateRestore);
        case "RotateRestore_3":
          if(set_val != null) this.WindInfo[3].RotateRestore = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[3].RotateRestore);
        case "RotateRandom_0":
          if(set_val != null) this.WindInfo[0].RotateRandom = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[0].RotateRandom);
        case "RotateRandom_1":
          if(set_val != null) this.WindInfo[1].RotateRandom = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[1].RotateRandom);
        case "RotateRandom_2":
          if(set_val != null) this.WindInfo[2].RotateRandom = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[2].RotateRandom);
        case "RotateRandom_3":
          if(set_val != null) this.WindInfo[3].RotateRandom = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[3].RotateRandom);
        case "RotateAnimSpeed_0":
          if(set_val != null) this.WindInfo[0].RotateAnimSpeed = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[0].RotateAnimSpeed);
        case "RotateAnimSpeed_1":
          if(set_val != null) this.WindInfo[1].RotateAnimSpeed = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[1].RotateAnimSpeed);
        case "RotateAnimSpeed_2":
          if(set_val != null) this.WindInfo[2].RotateAnimSpeed = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[2].RotateAnimSpeed);
        case "RotateAnimSpeed_3":
          if(set_val != null) this.WindInfo[3].RotateAnimSpeed = set_val.FloatValue;
          return new Util.ParamObj(this.WindInfo[3].RotateAnimSpeed);
        case "IsApplyLocalWind":
          if(set_val != null) this.IsApplyLocalWind = set_val.BoolValue;
          return new Util.ParamObj(this.IsApplyLocalWind);
        case "IsApplyGlobalWind":
          if(set_val != null) this.IsApplyGlobalWind = set_val.BoolValue;
          return new Util.ParamObj(this.IsApplyGlobalWind);
        case "Position":
          // Only x and y come from the script's Vector2 value; z keeps the depth order from Start.
          if(set_val != null) this.Position = new Vector3(set_val.Vector2Value.x, set_val.Vector2Value.y, this.Position.z);
          return new Util.ParamObj(new Vector2(this.Position.x, this.Position.y));
        case "DrawScale":
          if(set_val != null) this.DrawScale = set_val.Vector2Value;
          return new Util.ParamObj(new Vector2(this.DrawScale.x, this.DrawScale.y));
        case "ScrollAmount":
          if(set_val != null) this.ScrollAmount = set_val.Vector2Value;
          return new Util.ParamObj(this.ScrollAmount);
      }
      return new Util.ParamObj();
    }
#endregion
  }
}
