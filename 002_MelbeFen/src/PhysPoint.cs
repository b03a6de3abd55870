/*
 * Base component for characters moved mainly by input. It adds a Rigidbody2D in Awake; then, in
 * each fixed step, it either zeroes the velocity or adds gravity, and casts a ray down on layer 9
 * to find the floor beneath. Update turns that result into the IsAir and IsPreAir flags, and
 * LateUpdate records the position for the next frame. Subclasses hook in through initialize_,
 * which runs right after the rigidbody exists, and override the other callbacks while calling the
 * base versions so these steps still run.
 */
using UnityEngine;
using MelbeFen.Map;

namespace MelbeFen
{
    namespace Collision
    {
        /// <summary>
        /// 単純な物理演算を行うためのコンポーネント
        /// 
        /// 物理演算メインのキャラではなく、あくまでユーザー入力でぬるぬる動く不正ホールド想定キャラクターの基底コンポーネント
        /// </summary>
        public class PhysPoint : MonoBehaviour
        {
            //========================================================================
            // メンバ

            // 1秒あたりのフレーム数
            protected static float cFrameInSecond = 30.0f;

            // 前フレームの位置
            private Vector3 mPrePos;

            // rigidbody参照用
            private Rigidbody2D mRigidbody;

            // 衝突判定
            protected Collider2D mCollider;

            // 接触床情報
            protected Floor mContactFloor;

            /// <summary>
            /// 色
            /// </summary>
            public Color Color = Color.red;

            /// <summary>
            /// レイチェック時の接触距離
            /// </summary>
            public float AirCheckRayLength {
                // The default is 1, and subclasses can change it, for example in initialize_,
                // because the setter is protected.
                get;
                protected set;
            } = 1.0f;

            /// <summary>
            /// 重力値
            /// </summary>
            public float Gravity = 0.98f;

            /// <summary>
            /// 重力補正值
            /// </summary>
            public float GravityFactor = 1.0f;

            //========================================================================
            // Getter

            /// <summary>
            /// Rigidbody2Dの参照
            /// </summary>
            public Rigidbody2D getRigidbody()
            {
                return mRigidbody;
            }

            /// <summary>
            /// 速度取得
            /// </summary>
            public Vector2 Speed {
                get {
                    // This is in units per second, as the rigidbody stores it; CharaPoint divides
                    // by cFrameInSecond to get values per frame.
                    return mRigidbody.velocity;
                }
            }

            /// <summary>
            /// ポジションの取得
            /// </summary>
            public Vector3 getPosition()
            {
                return transform.position;
            }

            /// <summary>
            /// １フレーム前のポジションの取得
            /// </summary>
            public Vector3 getPrePosition()
            {
                // This is set in Start and then in every LateUpdate, so during Update it holds the
                // position at the end of the previous frame.
                return mPrePos;
            }

            // 強制座標設定
            public void forceSetPos(Vector3 pos)
            {
                // This moves the rigidbody directly and leaves its velocity as it is.
                getRigidbody().position = pos;
            }

            /// <summary>
            /// 接触床データ取得
            /// </summary>
            public Floor getContactFloor()
            {
                return mContactFloor;
            }

            /// <summary>
            /// 空中フラグ
            /// </summary>
            public bool IsAir { get; private set; }

            /// <summary>
            /// 前フレームでの空中フラグ
            /// </summary>
            public bool IsPreAir { get; private set; }

            /// <summary>
            /// 今着弾したフラグ
            /// </summary>
            public bool IsContactNow {
                get {
                    // This is true only in the Update where IsAir has just gone from true to
                    // false; the next Update copies false into IsPreAir and clears it.
                    return IsAir == false && IsPreAir == true;
                }
            }

            //========================================================================
            // メンバ関数
            
            /// <summary>
            /// 強制的に動作停止
            /// </summary>
            public bool IsForceStop { get; set; }

            /// <summary>
            /// 初期化
            /// </summary>
            void Awake()
            {
                // The rigidbody is added before initialize_ runs, so overrides of initialize_ can
                // already use getRigidbody.
                mRigidbody = gameObject.AddComponent<Rigidbody2D>();

                initialize_();
            }

            /// <summary>
            /// 初期化
            /// </summary>
            protected virtual void initialize_()
            {
            }

            /// <summary>
            /// 開始時に呼ばれる
            /// </summary>
            protected virtual void Start()
            {
                // 前フレームでの座標を保持
                mPrePos = transform.position;
            }

            /// <summary>
            /// 物理更新
            /// </summary>
            protected virtual void FixedUpdate()
            {
                // 重力指定
                if (IsForceStop)
                {
                    // While IsForceStop is set, no gravity builds up, because the velocity is
                    // reset every step.
                    mRigidbody.velocity = Vector2.zero;
                }
                else
                {
                    // This adds Gravity * GravityFactor * cFrameInSecond per fixed step; with the
                    // defaults, that is 0.98 * 30 = 29.4 units per second of extra downward speed
                    // each step.
                    mRigidbody.velocity += new Vector2(0, GravityFactor * -Gravity * cFrameInSecond);
                }

                // 足場チェック
                mContactFloor = null;

                int layer_mask = 1 << 9;
                // The ray is cast from the rigidbody position, on layer 9 only, up to
                // AirCheckRayLength. Only the nearest hit is seen, so a wall there hides any floor
                // behind it.
                RaycastHit2D hit = Physics2D.Raycast(getRigidbody().position, Vector2.down, AirCheckRayLength, layer_mask);
                if (hit.collider != null)
                {
                    Floor floor = hit.collider.gameObject.GetComponent<Floor>();

                    if (floor.IsWall == false)
                    {
                        // A wall never counts as contact, so a point whose ray meets a wall stays
                        // in the air.
                        mContactFloor = floor;
                    }
                }
            }

            /// <summary>
            /// 毎フレーム処理
            /// </summary>
            protected virtual void Update()
            {
                // The order matters: the old IsAir must be copied before it is replaced.
                IsPreAir = IsAir;
                // This reflects the most recent FixedUpdate. Update can run more than once per
                // fixed step, and each run copies IsAir into IsPreAir again.
                IsAir = mContactFloor == null;
            }

            protected virtual void LateUpdate()
            {
                // The position is recorded after all Update work, so getPrePosition reads last
                // frame's final position during the next Update.
                mPrePos = transform.position;
            }
        }
    }
}
