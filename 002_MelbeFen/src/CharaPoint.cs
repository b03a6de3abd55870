/*
 * Drives a character point that moves by input rather than by free physics. Each fixed step,
 * PhysPoint first adds gravity and finds the floor. This class then applies any queued impulse and
 * rebuilds the Rigidbody2D velocity from MoveHorizon and JumpRequest, using a ray probe on layer 9
 * that depends on the state. Update runs after PhysPoint has refreshed IsAir and IsPreAir, and
 * uses them to move the state between Normal, GroundMove and Jump. ImpulseRequest and JumpRequest
 * are one-shot and are cleared once used, while MoveHorizon stays until a caller changes it.
 */
using UnityEngine;
using MelbeFen.Map;

namespace MelbeFen
{
    namespace Collision
    {
        /// <summary>
        /// キャラクター衝突判定
        /// </summary>
        public class CharaPoint : PhysPoint
        {
            /// <summary>
            /// 内部状態
            /// </summary>
            public enum StateKind
            {
                Normal,
                GroundMove,     // 地面スライド
                Jump,
            };

            /// <summary>
            /// 状態
            /// </summary>
            public StateKind State { get; private set; }

            /// <summary>
            /// 横方向移動量
            /// </summary>
            public float MoveHorizon;

            /// <summary>
            /// ジャンプリクエスト
            /// </summary>
            public float JumpRequest;

            /// <summary>
            /// 落下中フラグ
            /// </summary>
            public bool IsFall;

            /// <summary>
            /// 着地準備フラグ
            /// </summary>
            public bool IsPrepareLanding;

            /// <summary>
            /// 強制移動指定フラグ
            /// </summary>
            public bool IsFreeMove;

            /// <summary>
            /// 衝撃
            /// </summary>
            public Vector2 ImpulseRequest = Vector2.zero;


            /// <summary>
            /// 1フレームあたりの速度取得
            /// </summary>
            public Vector2 VelocityVector {
                get {
                    // Velocity is in units per second, and dividing by cFrameInSecond (30) gives
                    // the move per frame. For example, a velocity of (6, -15) reads as (0.2,
                    // -0.5).
                    return getRigidbody().velocity / cFrameInSecond;
                }
            }

            /// <summary>
            /// レイキャストチェック
            /// </summary>
            public RaycastHit2D checkFloorCollision(Vector2 vec, float length_extend = 0.0f)
            {
                // Only layer 9 is tested. The character itself is put on layer 8 in initialize_,
                // so its own collider never blocks these rays.
                int layer_mask = 1 << 9;
                // The ray starts at the transform position, and its length is the vector's length
                // plus length_extend. Raycast uses only the direction of vec.
                return Physics2D.Raycast(getPosition(), vec, vec.magnitude + length_extend, layer_mask);
            }

            public void moveContactToFloor(Vector2 vec, float length_extend = 0.0f)
            {
                return;
            }

            /// <summary>
            /// 初期化
            /// </summary>
            protected override void initialize_()
            {
                base.initialize_();

                // Each character gets a new material, so setting zero bounciness on it does not
                // change the materials of other bodies.
                getRigidbody().sharedMaterial = new PhysicsMaterial2D();
                getRigidbody().sharedMaterial.bounciness = 0.0f;
                getRigidbody().constraints = RigidbodyConstraints2D.FreezeRotation;
                getRigidbody().collisionDetectionMode = CollisionDetectionMode2D.Continuous;

                // キャラクター衝突判定
                AirCheckRayLength = 3.0f;
                CircleCollider2D cc = gameObject.AddComponent<CircleCollider2D>();
                // The radius is 3 - 2 = 1, so the downward probe of length 3 reaches 2 units below
                // the collider's bottom edge.
                cc.radius = AirCheckRayLength - 2.0f;
                mCollider = cc;

                // レイヤ指定
                gameObject.layer = 8;
            }

            /// <summary>
            /// 物理演算
            /// </summary>
            protected override void FixedUpdate()
            {
                // This runs first so that gravity is already in the velocity and mContactFloor is
                // fresh before this step reads Speed.y or the floor.
                base.FixedUpdate();

                // 衝撃リクエストを反映
                if (ImpulseRequest != Vector2.zero)
                {
                    // This overwrites the whole velocity. Because new_y is read from Speed after
                    // this, the impulse's y survives this step, while its x is replaced by
                    // MoveHorizon unless IsFreeMove is set.
                    getRigidbody().velocity = ImpulseRequest * cFrameInSecond;
                    ImpulseRequest = Vector2.zero;
                }

                // マップ移動座標計算
                if (IsFreeMove == false)
                {
                    // ユーザー指定座標
                    float new_x = MoveHorizon * cFrameInSecond;
                    // This is the vertical speed used when no probe below hits: the current
                    // velocity, which already includes this step's gravity.
                    float new_y = Speed.y;

                    // Only the ground states switch here. Normal becomes GroundMove when there is
                    // input, and GroundMove falls back to Normal when input stops. Jump is left to
                    // Update and to the jump request below.
                    if (MoveHorizon != 0.0f)
                    {
                        if (State == StateKind.Normal)
                        {
                            State = StateKind.GroundMove;
                        }
                    }
                    else
                    {
                        if (State == StateKind.GroundMove)
                        {
                            State = StateKind.Normal;
                        }
                    }

                    // This is cleared every step, so it is true only in a step where the falling
                    // probe in the Jump case has just found a floor that is not a wall.
                    IsPrepareLanding = false;

                    int layer_mask = 1 << 9;
                    Vector2 pos = getRigidbody().position;

                    switch (State)
                    {
                        // 地上
                        case StateKind.Normal:
                            // In this state there is no horizontal input, so the ray looks
                            // straight down, up to AirCheckRayLength below the point.
                            RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.down, AirCheckRayLength, layer_mask);
                            if (hit.collider != null)
                            {
                                Vector2 dif = hit.point - getRigidbody().position;

                                // The velocity aims the point at the hit point, scaled so that the
                                // move per frame equals dif. For example, dif (0, -2.5) gives a
                                // velocity of (0, -75). With no hit, the defaults stand and
                                // gravity keeps acting.
                                new_x = dif.x * cFrameInSecond;
                                new_y = dif.y * cFrameInSecond;
                            }
                            break;

                        // 地面滑り
                        case StateKind.GroundMove:
                            // The probe length equals this frame's horizontal move. For example,
                            // MoveHorizon -0.2 casts 0.2 units to the left.
                            float len = Mathf.Abs(MoveHorizon);
                            Vector2 ray_vec = new Vector2(MoveHorizon, 0);

                            RaycastHit2D hit2 = Physics2D.Raycast(pos, ray_vec, len, layer_mask);
                            if (hit2.collider != null)
                            {
                                // 前方に地面があれば上方向を調べる
                                pos += ray_vec;
                                // Something is ahead, so a ray of the same length is cast upward
                                // from the point one move ahead, and a hit there becomes the
                                // target.
                                ray_vec = Vector2.up * len;

                                hit2 = Physics2D.Raycast(pos, ray_vec, len, layer_mask);
                                if (hit2.collider != null)
                                {
                                    Vector2 dif = hit2.point - getRigidbody().position;

                                    new_x = dif.x * cFrameInSecond;
                                    new_y = dif.y * cFrameInSecond;
                                }
                            }
                            else
                            {
                                // 前方に地面がなければ下を調べる
                                pos += ray_vec;
                                // Nothing is ahead, so a ray of the same length is cast downward
                                // from the point one move ahead. The point therefore follows a
                                // drop of at most one unit per unit of move. If this ray also
                                // misses, new_x and new_y keep their defaults and the point moves
                                // straight while gravity acts.
                                ray_vec = Vector2.down * len;

                                hit2 = Physics2D.Raycast(pos, ray_vec, len, layer_mask);
                                if (hit2.collider != null)
                                {
                                    Vector2 dif = hit2.point - getRigidbody().position;

                                    new_x = dif.x * cFrameInSecond;
                                    new_y = dif.y * cFrameInSecond;
                                }
                            }

                            break;

                        // ジャンプ中は移動方向へレイを飛ばす
                        case StateKind.Jump:
                            // The y part adds back this step's gravity. With IsForceStop off, that
                            // gives the vertical speed per frame from before base.FixedUpdate ran,
                            // and x is the horizontal input per frame.
                            Vector2 diff = new Vector2(MoveHorizon, VelocityVector.y + (Gravity * GravityFactor));
                            RaycastHit2D hit3 = Physics2D.Raycast(pos, diff, diff.magnitude, layer_mask);
                            if (hit3.collider != null )
                            {
                                Floor floor = hit3.collider.gameObject.GetComponent<Floor>();

                                if( floor.IsWall)
                                {
                                    // 衝突点から面を算出し、面に沿って移動する
                                    Vector3 normal_vec = floor.getVector();

                                    // The normal is flipped so its y is never positive. The second
                                    // line below runs from the hit point along it, 1.5 times the
                                    // floor size long.
                                    if( normal_vec.y > 0 )
                                    {
                                        normal_vec *= -1;
                                    }

                                    Vector2 real_pos = getRigidbody().position;
                                    Vector2 speed_pos = getRigidbody().position + VelocityVector;

                                    Vector3 out_cross = speed_pos;
                                    // out_cross starts at speed_pos and is filled by reference
                                    // from two lines. One is the horizontal line at the predicted
                                    // height, from speed_pos to real_pos.x. The other runs from
                                    // the hit point along the normal.
                                    Math.getCrossPoint(ref out_cross, speed_pos, new Vector3(real_pos.x, speed_pos.y),
                                        hit3.point, new Vector3(hit3.point.x, hit3.point.y) + normal_vec * floor.getSize() * 1.5f);

                                    // 本来の位置からの移動量
                                    Vector3 velocity = out_cross - new Vector3(real_pos.x, real_pos.y);

                                    // The default velocity is replaced by the move from the
                                    // current position to out_cross, converted to a per-second
                                    // value.
                                    new_x = velocity.x * cFrameInSecond;
                                    new_y = velocity.y * cFrameInSecond;
                                }
                            }

                            // 落下中の場合床判定
                            if ( getRigidbody().velocity.y < 0 )
                            {
                                // The floor probe is extended by the distance fallen per frame.
                                // For example, a velocity.y of -15 gives plus 0.5, so the ray is
                                // 3.5 long when AirCheckRayLength is 3 and a fast fall still
                                // reaches the floor.
                                float plus = -getRigidbody().velocity.y / cFrameInSecond;
                                hit3 = Physics2D.Raycast(pos, Vector2.down, AirCheckRayLength + plus, layer_mask);
                                if (hit3.collider != null)
                                {
                                    Floor floor = hit3.collider.gameObject.GetComponent<Floor>();

                                    if (floor.IsWall == false)
                                    {
                                        // This only flags the landing. The state goes back to a
                                        // ground state in Update, through IsContactNow.
                                        IsPrepareLanding = true;
                                    }
                                }
                            }

                            break;
                    }

                    // ジャンプ反映
                    if (JumpRequest > 0.0f)
                    {
                        // A jump replaces any vertical speed set above; for example, JumpRequest
                        // 0.5 gives 15 units per second upward. It is checked after the switch, so
                        // it wins over the floor snap of the ground states.
                        new_y = JumpRequest * cFrameInSecond;
                        State = StateKind.Jump;
                        JumpRequest = 0.0f;
                    }

                    // While IsFreeMove is false, the velocity is rebuilt in full every step. With
                    // IsFreeMove set, the rigidbody keeps the velocity that gravity and impulses
                    // gave it.
                    getRigidbody().velocity = new Vector2(new_x, new_y);
                }
            }

            /// <summary>
            /// 毎フレーム処理
            /// </summary>
            protected override void Update()
            {
                // This must run first. It copies IsAir into IsPreAir and recomputes IsAir from the
                // last fixed step, and both IsContactNow and the checks below read them.
                base.Update();

                // 着弾
                if( IsContactNow )
                {
                    // On landing, any state, Jump included, returns to a ground state chosen by
                    // the current input.
                    if( MoveHorizon != 0.0f )
                    {
                        State = StateKind.GroundMove;
                    }
                    else
                    {
                        State = StateKind.Normal;
                    }
                }

                // A ground state turns into Jump only when the point was in the air on this update
                // and the one before.
                if( IsAir )
                {
                    switch( State )
                    {
                        case StateKind.Normal:
                        case StateKind.GroundMove:
                            if (IsPreAir )
                            {
                                State = StateKind.Jump;
                            }
                            break;
                    }
                }
            }
        }
    }
}
