/*
 * Places, orders and scales one doll part from animated status values, its parent part and its
 * Root doll, with a spring chain for ragdoll parts. Each frame, updateStatus adds per-step diffs
 * into the inner values, runs PhysInfo, and reserves a view update when is_update is set.
 * updateParts then builds the drawn Values from the inner values, offsets and forced values, runs
 * the callback and base LateUpdate, and applies draw order and vertex scale. updatePosition reads
 * its parent's Position and DrawAngle, so a parent should be positioned before its children.
 */
using UnityEngine;
using System;

namespace MelbeFen.Doll
{
    public class Parts : MelbeFen.Object.MeshObject
    {
        public delegate void UpdateCallBackDelegate();

        /// <summary>
        /// One animated property. ValueInner accumulates ValueDiff; Value is what is drawn, built
        /// from ValueInner and ValueOffset, or from ValueForce for a single application.
        /// </summary>
        public class StatusValue<T>
        {
            public T Value;
            public T ValueInner;
            public T ValueDiff;
            public T ValueOffset;
            T mValueForce;
            public bool IsForce = false;
            /// <summary>
            /// Setting it raises IsForce; the consumer clears the flag after use, so a force lasts
            /// one application.
            /// </summary>
            public T ValueForce
            {
                get { return mValueForce; }
                set { mValueForce = value; IsForce = true; }
            }
        }

        public bool IsRagDoll = false;
        /// <summary>
        /// Two-point chain: Root is pinned to the connect point, Tip is pulled by gravity and a
        /// spring toward Root, and the part's angle is read from the Root-to-Tip direction.
        /// </summary>
        public class PhysInfo
        {
            public class PhysPoint
            {
                /// <summary>
                /// Starts with a push of 100 toward +y, against gravity; update adds a unit gravity
                /// vector every call and never damps this speed.
                /// </summary>
                public Vector2 Speed = new Vector2(0.0f, 100.0f);
                public Vector2 Position;
                public void update(float angle)
                {
                    Vector2 src = new Vector2(0.0f, 1.0f);
                    Vector2 dest = new Vector2(0.0f, 0.0f);

                    // 0.01745329 is pi/180, turning degrees into radians.
                    float rad = 0.01745329f * (-angle);    //θ=2π／（360／angle）＝ 0.0174533 * angle

                    // The result is (-sin rad, -cos rad), a unit vector: angle 0 gives (0,-1),
                    // straight down, and angle 90 gives (1,0).
                    dest.x = src.x * Mathf.Cos(rad) - src.y * Mathf.Sin(rad);
                    dest.y = src.x * Mathf.Sin(rad) - src.y * Mathf.Cos(rad);

                    Speed += dest;
                    Position += Speed;
                }
            }

            public Parts Owner;
            public Parts Parent = null;
            public PhysPoint Root = new PhysPoint();
            public PhysPoint Tip = new PhysPoint();
            public float BaseAngle;

            public float SpringRate = 0.1f;
            public float DamperRate = 0.02f;
            public float Length = 8.0f;
            public bool IsSleep = true;

            /// <summary>
            /// A ragdoll parent hands over its Tip, so chained parts join tip to root; a plain
            /// parent gives its Position; with no parent the owner's own Position is used.
            /// </summary>
            public Vector2 getConnectPosition()
            {
                if (Parent)
                {
                    if (Parent.IsRagDoll)
                    {
                        return Parent.getPhysInfo().Tip.Position;
                    }

                    return Parent.Position;
                }

                return Owner.Position;
            }

            public float getAbsAngle()
            {
                Vector2 vec = Tip.Position - Root.Position;

                // Without this, Atan2(0,0) gives 0 and the result would be 90 instead of 0.
                if (Tip.Position == Root.Position)
                {
                    return 0.0f;
                }

                // Atan2 measures from +x, so adding 90 makes a Tip straight below Root read 0: vec
                // (0,-1) gives -90 + 90.
                return Mathf.Rad2Deg * Mathf.Atan2(vec.y, vec.x) + 90.0f;
            }

            public float getAngle()
            {
                float angle = getAbsAngle();

                if (Parent)
                {
                    angle -= Parent.getPhysInfo().getAbsAngle();
                }

                return angle;
            }

            public void update()
            {
                if (IsSleep)
                {
                    return;
                }

                float realAngle = 0.0f;

                if (Parent)
                {
                    if (!Parent.IsRagDoll)
                    {
                        BaseAngle = Parent.DrawAngle;
                    }
                    else
                    {
                        // A ragdoll parent's BaseAngle is passed down, so the whole chain shares
                        // the base of its first non-ragdoll parent.
                        BaseAngle = Parent.getPhysInfo().BaseAngle;
                    }

                    realAngle = BaseAngle;
                }

                // With the default RagDollGravDir of -90 this subtracts 0, so a part with no
                // parent falls along (0,-1).
                realAngle -= Owner.RagDollGravDir + 90.0f;
                realAngle *= -Owner.Root.Frip;

                Root.update(realAngle);
                Tip.update(realAngle);

                Root.Position = getConnectPosition();

                Vector2 d = getConnectPosition() - Root.Position;

                Root.Position += d * 0.5f;
                Root.Speed += d * SpringRate;

                Vector2 v = Root.Position - Tip.Position;
                float distance = v.magnitude;

                if (distance > 0.0f)
                {
                    // The pull is proportional to the stretch beyond Length. Example: distance 18,
                    // Length 8 and SpringRate 0.1 move Tip 1.0 toward Root and add the same to its
                    // speed.
                    Vector2 sv = SpringRate * (distance - Length) * (v / distance);

                    Tip.Position += sv;
                    Tip.Speed += sv;
                }

                // Only Tip's speed is damped, by 20% per call; Root's position is reset on every
                // call instead.
                Tip.Speed *= 0.8f;
            }
        }

        private PhysInfo mPhysInfo = new PhysInfo();
        public float RagDollGravDir = -90.0f;
        public float ParentOffsetRate = 1.0f;
        public DollObject Root;

        public StatusValue<Vector2> Offset = new StatusValue<Vector2>();
        public StatusValue<float> Angle = new StatusValue<float>();
        public StatusValue<int> Order = new StatusValue<int>();
        public StatusValue<int> Index = new StatusValue<int>();
        public StatusValue<Vector2> ScaleLT = new StatusValue<Vector2>();
        public StatusValue<Vector2> ScaleRT = new StatusValue<Vector2>();
        public StatusValue<Vector2> ScaleLB = new StatusValue<Vector2>();
        public StatusValue<Vector2> ScaleRB = new StatusValue<Vector2>();

        public Parts Parent;
        public Parts TemplateRoot;
        public bool IsBaseDoll = false;
        public bool IsApplyParentScale = false;

        public PhysInfo getPhysInfo()
        {
            return mPhysInfo;
        }

        public UpdateCallBackDelegate UpdateCallBack { get; set; } = () => { };

        /// <summary>
        /// Order and Index are not accumulated here; they change only through ValueInner or
        /// ValueForce. Physics runs on every call, but the drawn values refresh only after a call
        /// with is_update true.
        /// </summary>
        public void updateStatus(bool is_update)
        {
            Angle.ValueInner += Angle.ValueDiff;
            Offset.ValueInner += Offset.ValueDiff;
            ScaleLT.ValueInner += ScaleLT.ValueDiff;
            ScaleRT.ValueInner += ScaleRT.ValueDiff;
            ScaleLB.ValueInner += ScaleLB.ValueDiff;
            ScaleRB.ValueInner += ScaleRB.ValueDiff;

            // 始点ボーン
            mPhysInfo.IsSleep = !IsRagDoll;
            mPhysInfo.Owner = this;
            mPhysInfo.Parent = Parent;
            mPhysInfo.update();

            if (is_update)
            {
                mIsReserveUpdate = true;
            }
        }

        void updateViewStatus_()
        {
            // A ragdoll's angle comes from physics, multiplied by Root.Frip; ValueInner keeps
            // accumulating but is not shown.
            if (IsRagDoll)
            {
                Angle.Value = mPhysInfo.getAngle() * Root.Frip;
            }
            else
            {
                Angle.Value = Angle.ValueInner;
            }
            Offset.Value = Offset.ValueInner;

            if (Parent && IsApplyParentScale)
            {
                // Uses the parent's ValueInner, not its final Value, so the parent's ValueOffset
                // and forced scale do not carry over.
                ScaleLT.Value = Math.mul(ScaleLT.ValueInner, Parent.ScaleLT.ValueInner);
                ScaleRT.Value = Math.mul(ScaleRT.ValueInner, Parent.ScaleRT.ValueInner);
                ScaleLB.Value = Math.mul(ScaleLB.ValueInner, Parent.ScaleLB.ValueInner);
                ScaleRB.Value = Math.mul(ScaleRB.ValueInner, Parent.ScaleRB.ValueInner);
            }
            else
            {
                ScaleLT.Value = ScaleLT.ValueInner;
                ScaleRT.Value = ScaleRT.ValueInner;
                ScaleLB.Value = ScaleLB.ValueInner;
                ScaleRB.Value = ScaleRB.ValueInner;
            }

            Angle.Value += Angle.ValueOffset;
            Offset.Value += Offset.ValueOffset;

            ScaleLT.Value += ScaleLT.ValueOffset;
            ScaleRT.Value += ScaleRT.ValueOffset;
            ScaleLB.Value += ScaleLB.ValueOffset;
            ScaleRB.Value += ScaleRB.ValueOffset;

            // 強制指定値に反映が終わったら解除
            if (Angle.IsForce)
            {
                // A forced value replaces the whole result, including ValueOffset and the parent
                // scale.
                Angle.Value = Angle.ValueForce;
                Angle.IsForce = false;
            }

            if (Offset.IsForce)
            {
                Offset.Value = Offset.ValueForce;
                Offset.IsForce = false;
            }

            if (ScaleLT.IsForce)
            {
                ScaleLT.Value = ScaleLT.ValueForce;
                ScaleLT.IsForce = false;
            }

            if (ScaleRT.IsForce)
            {
                ScaleRT.Value = ScaleRT.ValueForce;
                ScaleRT.IsForce = false;
            }

            if (ScaleLB.IsForce)
            {
                ScaleLB.Value = ScaleLB.ValueForce;
                ScaleLB.IsForce = false;
            }

            if (ScaleRB.IsForce)
            {
                ScaleRB.Value = ScaleRB.ValueForce;
                ScaleRB.IsForce = false;
            }
        }

        void applyOrder_()
        {
            // Draw order is relative: the parent's current DrawOrder, or the doll's DollOrder for
            // a top part, plus Order. For example, parent 10 and Order -2 give 8.
            int parent_order = Parent ? Parent.DrawOrder : Root.DollOrder;

            if (Order.IsForce)
            {
                // Unlike the drawn values, a forced order is written into ValueInner, so it
                // persists after the flag is cleared.
                Order.ValueInner = Order.ValueForce;
                Order.IsForce = false;
            }

            DrawOrder = parent_order + Order.ValueInner;

            if (Index.IsForce)
            {
                Index.ValueInner = Index.ValueForce;
                Index.IsForce = false;
            }

            DrawIndex = Index.ValueInner;
        }

        void applyScale_()
        {
            if (mTexture != null)
            {
                // Each corner is moved so that scaling grows away from the pivot. With pivot.x 0.5
                // and x scales of 2, LT.x moves by -0.5 and RT.x by +0.5, and a scale of 1 gives
                // 0. Without a texture the previous offsets stay.
                Vector2 pivot = mTexture.getPivot();

                VtxOffsetLT.x = -(ScaleLT.Value.x - 1.0f) * pivot.x;
                VtxOffsetLT.y = (ScaleLT.Value.y - 1.0f) * pivot.y;

                VtxOffsetRT.x = (ScaleRT.Value.x - 1.0f) * (1.0f - pivot.x);
                VtxOffsetRT.y = (ScaleRT.Value.y - 1.0f) * pivot.y;

                VtxOffsetLB.x = -(ScaleLB.Value.x - 1.0f) * pivot.x;
                VtxOffsetLB.y = -(ScaleLB.Value.y - 1.0f) * (1.0f - pivot.y);

                VtxOffsetRB.x = (ScaleRB.Value.x - 1.0f) * (1.0f - pivot.x);
                VtxOffsetRB.y = -(ScaleRB.Value.y - 1.0f) * (1.0f - pivot.y);
            }
        }

        public void updatePosition()
        {
            Vector2 position = Position;
            float angle = 0.0f;

            if (Parent)
            {
                position = Parent.Position;
                angle = Parent.DrawAngle;
            }
            else
            {
                position = Root.transform.position;
            }

            DrawAngle = angle + Angle.Value;

            float root_radian = angle * Mathf.Deg2Rad;
            // Offset is rotated by the parent's angle with its y axis at angle - 90, so positive y
            // points down: at angle 0, Offset (3,4) gives (3 * Frip, -4). Only x is multiplied by
            // Root.Frip.
            Vector2 offset = new Vector2(
                (Offset.Value.x * Mathf.Cos(root_radian) + Offset.Value.y * Mathf.Cos(root_radian - Mathf.Deg2Rad * 90.0f)) * Root.Frip,
                  Offset.Value.x * Mathf.Sin(root_radian) + Offset.Value.y * Mathf.Sin(root_radian - Mathf.Deg2Rad * 90.0f));

            Position = position + offset * ParentOffsetRate;

            DrawScale.x = Root.Frip;
        }

        /// <summary>
        /// The callback and base LateUpdate run on every call, while the view refresh, order and
        /// scale wait for the flag set by updateStatus(true), which is cleared here.
        /// </summary>
        public void updateParts()
        {
            if (mIsReserveUpdate)
            {
                updateViewStatus_();
            }

            UpdateCallBack.Invoke();

            base.LateUpdate();

            if (mIsReserveUpdate)
            {
                applyOrder_();
                applyScale_();

                mIsReserveUpdate = false;
            }
        }

        bool mIsReserveUpdate = false;
    }
}
