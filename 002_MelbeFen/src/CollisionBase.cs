/*
 * Simple hit areas kept outside the Unity physics engine. Each instance holds a position, a size,
 * an optional parent GameObject to follow, and a shape, and the static checkCollision compares two
 * of them. update is a plain method, not a Unity callback, so it runs only when called; each call
 * moves the area to its parent and draws it through PrimitiveDrawer. Circles are the only shape,
 * and this class never assigns Shape, so it keeps the enum default cCircle.
 */
using UnityEngine;
using MelbeFen.Primitive;

namespace MelbeFen
{
    namespace Collision
    {
        public class CollisionBase
        {
            /// <summary>
            /// 判定形状
            /// </summary>
            public enum ShapeId
            {
                cCircle
            };

            /// <summary>
            /// 判定形状
            /// </summary>
            public ShapeId Shape { get; protected set; }

            /// <summary>
            /// 親Object
            /// </summary>
            public GameObject Parent {
                get;
                set;
            }

            /// <summary>
            /// サイズ
            /// </summary>
            public Vector2 Size {
                get;
                set;
            } = Vector2.one;

            /// <summary>
            /// ポジション
            /// </summary>
            public Vector3 Position {
                get;
                set;
            } = Vector3.zero;

            /// <summary>
            /// 親に指定中位置に対するオフセット
            /// </summary>
            public Vector3 ParentOffset {
                get;
                set;
            } = Vector3.zero;

            /// <summary>
            /// 色
            /// </summary>
            public Color Color {
                get;
                set;
            } = new Color(1.0f, 0.0f, 0.0f, 0.25f);

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public CollisionBase( Vector3 pos, float size )
            {
                // The float overload builds a square size, with both components equal.
                init_(pos, new Vector2(size, size));
            }

            public CollisionBase(Vector3 pos, Vector2 size)
            {
                init_(pos, size);
            }

            /// <summary>
            /// 初期化処理
            /// </summary>
            void init_( Vector3 init_pos, Vector2 size )
            {
                Position = init_pos;
                Size = size;
                // A new area follows nothing and stays at init_pos until Parent is set.
                Parent = null;
            }

            /// <summary>
            /// 毎フレーム処理
            /// </summary>
            public virtual void update()
            {
                // 親がいたら位置更新
                if (Parent != null)
                {
                    // ParentOffset is added in world axes, so the parent's rotation and scale do
                    // not change the offset.
                    Position = Parent.transform.position + ParentOffset;
                }

                // The area is drawn on every update call, after its position has moved.
                debugDraw_();
            }

            /// <summary>
            /// デバッグ描画
            /// </summary>
            public virtual void debugDraw_()
            {
                switch (Shape)
                {
                    case ShapeId.cCircle:
                        // Size.x serves as the radius, and Size.y is not used for circles.
                        PrimitiveDrawer.AddSphere(Position, Size.x, Color);
                        break;
                }
            }

            /// <summary>
            /// 当たり判定チェック
            /// </summary>
            public static bool checkCollision( CollisionBase source, CollisionBase target)
            {
                switch( source.Shape )
                {
                    case ShapeId.cCircle:
                        switch( target.Shape )
                        {
                            case ShapeId.cCircle:
                                // 距離チェック
                                float len = (source.Position - target.Position).magnitude;

                                // Each circle's radius is its Size.x, as drawn. The test is strict,
                                // so when the distance equals the sum it counts as no hit.
                                if( source.Size.x + target.Size.x > len )
                                {
                                    // For example, with radii 1 and 2, a distance of 2.9 hits and
                                    // a distance of 3.0 does not.
                                    return true;
                                }
                                break;

                            default:
                                break;
                        }
                        break;

                    default:
                        break;
                }
                // Any pair of shapes without a case falls through to no hit.
                return false;
            }
        }
    }
}
