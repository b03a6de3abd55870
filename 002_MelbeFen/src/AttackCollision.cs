/*
 * Describes an attack hit area: a collision shape with a damage value and an ID from a counter
 * shared by every instance, so IDs follow creation order. Both constructors pass position and size
 * to CollisionBase and then call init_. The float overload turns one size into equal x and y.
 */
using UnityEngine;
using MelbeFen.Primitive;

namespace MelbeFen
{
	namespace Collision
	{
        /// <summary>
        /// 攻撃判定
        /// </summary>
		public class AttackCollision : CollisionBase
		{
            /// <summary>
            /// 攻撃力
            /// </summary>
            public float Damage { get; private set; }

            /// <summary>
            /// 発生順番ID
            /// </summary>
            public int Id { get; private set; }

            /// <summary>
            /// 発生順番ID
            /// </summary>
            static int sCollisionId = 0;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public AttackCollision( float damage, Vector3 init_pos, float size ) : base(init_pos, new Vector2(size,size))
            {
                init_( damage );
            }
            public AttackCollision(float damage, Vector3 init_pos, Vector2 size) : base(init_pos, size)
            {
                init_(damage);
            }

            /// <summary>
            /// 初期化
            /// </summary>
            void init_(float damage)
            {
                Damage = damage;
                // Post-increment: the first attack created gets 0, the next gets 1, and so on. The
                // counter is static and is never reset here.
                Id = sCollisionId++;
            }

            /// <summary>
            /// デバッグ描画
            /// </summary>
            public override void debugDraw_()
            {
                switch (Shape)
                {
                    case ShapeId.cCircle:
                        // The colour is fixed translucent blue, so the inherited Color property
                        // has no effect on attack areas.
                        PrimitiveDrawer.AddSphere(Position, Size.x, new Color(0.0f, 0.0f, 1.0f, 0.25f));
                        break;
                }
            }
        }
	}
}
