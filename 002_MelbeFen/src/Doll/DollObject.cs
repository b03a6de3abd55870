using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using MelbeFen.Collision;
using MelbeFen.Doll.Motion;

namespace MelbeFen.Doll
{
    /// <summary>
    /// A character made of Parts: it stands on its CharaPoint and plays MotionData keys on its parts.
    /// </summary>
    public class DollObject : MonoBehaviour
    {
        static Dictionary<string, Type> sDollTypes = new Dictionary<string, Type>();

        public CharaPoint MainCharaPoint { get; private set; }
        public CollisionBase MainCollision { get; private set; }
        /// <summary>
        /// 1 faces left (as drawn), -1 faces right
        /// </summary>
        public int Frip = 1;
        public int DollOrder = 0;

        // A part's parent comes before it in the .doll file, so this list is parents first.
        List<Parts> mParts = new List<Parts>();
        Dictionary<string, MotionData> mMotions = new Dictionary<string, MotionData>();

        MotionData mMotion;
        int mKey;
        // The key the current one follows; -1 when the motion (or a blend) started at it.
        int mKeyFrom = -1;
        int mKeyStep = 1;
        // Frames of the current key already applied.
        int mKeyCount;
        bool mIsLoop;
        bool mIsEnd;
        bool mIsLoopEnd;
        bool mIsChanging;
        bool mIsForceUpdate;
        int mAnimDrivenPart = -1;

        public static void Regist(string name, Type type)
        {
            sDollTypes[name] = type;
        }

        public static GameObject Create(string name)
        {
            Type type;
            if (!sDollTypes.TryGetValue(name, out type))
            {
                return null;
            }

            GameObject obj = new GameObject(name);
            obj.AddComponent(type);
            return obj;
        }

        public virtual void Start()
        {
            GameObject point = new GameObject("CharaPoint");
            point.transform.position = transform.position;
            MainCharaPoint = point.AddComponent<CharaPoint>();

            MainCollision = new CollisionBase(transform.position, 32.0f);
            MainCollision.Parent = point;
            MainCollision.ParentOffset = new Vector3(0, 32);
        }

        /// <summary>
        /// Follows the chara point, then moves on to the next key when the current one has played.
        /// </summary>
        public virtual void Update()
        {
            transform.position = MainCharaPoint.getPosition();
            MainCollision.update();

            mIsLoopEnd = false;
            if (!mIsEnd && mKeyCount >= mKeyStep)
            {
                mIsChanging = false;
                if (mKey + 1 < mMotion.getKeyLength())
                {
                    startKey_(mKey + 1, mKey, mMotion.getStep(mKey + 1));
                }
                else if (mIsLoop)
                {
                    mIsLoopEnd = true;
                    startKey_(0, mKey, mMotion.getStep(0));
                }
                else
                {
                    // Held at the last key's values from now on.
                    mIsEnd = true;
                    mKeyFrom = -1;
                    forceUpdateFrame();
                }
            }

            // The keyed change of the part's x offset moves the body; the first key of a motion only
            // blends from the previous pose and does not move it.
            if (mAnimDrivenPart >= 0)
            {
                float move = 0.0f;
                if (mKeyFrom >= 0)
                {
                    move = (mMotion.getOffset(mAnimDrivenPart, mKey).x - mMotion.getOffset(mAnimDrivenPart, mKeyFrom).x) / mKeyStep;
                }
                MainCharaPoint.MoveHorizon = move * Frip;
            }
        }

        void LateUpdate()
        {
            if (mMotion == null)
            {
                return;
            }

            int skip = mMotion.getSkip(mKey);
            bool is_update = mIsForceUpdate || skip <= 1 || mKeyCount % skip == 0;

            foreach (Parts part in mParts)
            {
                part.updateStatus(is_update);
                part.updatePosition();
                part.updateParts();
            }

            mIsForceUpdate = false;
            ++mKeyCount;
        }

        /// <summary>
        /// Reads data/Doll/name/: the part list (name.doll), the template pose (name.motbase/.motpart)
        /// and every motion in Motion/, and puts the doll in the template pose.
        /// </summary>
        protected void loadDoll(string name)
        {
            string dir = "data/Doll/" + name + "/";

            // 1行1パーツ: 親番号(-1=なし),画像パス,枚数,中心x,中心y
            foreach (string line in File.ReadAllLines(dir + name + ".doll"))
            {
                string[] item = line.Split(',');
                int parent = int.Parse(item[0]);

                Parts part = new GameObject(name + mParts.Count).AddComponent<Parts>();
                part.Root = this;
                part.Parent = parent < 0 ? null : mParts[parent];
                part.loadImage(item[1].Trim(), int.Parse(item[2]),
                    new Vector2(float.Parse(item[3], CultureInfo.InvariantCulture), float.Parse(item[4], CultureInfo.InvariantCulture)));
                mParts.Add(part);
            }

            MotionData template = new MotionData();
            template.load(dir + name);

            foreach (string file in Directory.GetFiles(dir + "Motion", "*.motbase"))
            {
                MotionData motion = new MotionData();
                motion.load(Path.ChangeExtension(file, null));

                for (int part = 0; part < template.getPartsNum(); ++part)
                {
                    for (int key = 0; key < motion.getKeyLength(); ++key)
                    {
                        if (motion.IsApplyTemplate(part, key))
                        {
                            motion.applyTemplate(part, key, template);
                        }
                    }
                }
                mMotions[motion.getName()] = motion;
            }

            changeMotion(template);
            forceUpdateFrame();
        }

        public void changeMotion(string name, int key = 0, float blend = 0.0f, bool loopFlag = false)
        {
            changeMotion(mMotions[name], key, blend, loopFlag);
        }

        /// <summary>
        /// Starts at key; with blend the pose reaches that key in blend frames instead of its own step.
        /// </summary>
        public void changeMotion(MotionData motion, int key = 0, float blend = 0.0f, bool loopFlag = false)
        {
            mMotion = motion;
            mIsLoop = loopFlag;
            mIsEnd = false;
            mIsLoopEnd = false;
            mIsChanging = blend > 0.0f;
            startKey_(key, -1, mIsChanging ? (int)blend : motion.getStep(key));
        }

        /// <summary>
        /// Changes only when name is not the current motion; returns whether it changed.
        /// </summary>
        public bool changeOtherMotion(string name, int key = 0, int blend = 0)
        {
            if (getMotionName() == name)
            {
                return false;
            }

            changeMotion(name, key, blend);
            return true;
        }

        public MotionData getMotion()
        {
            return mMotion;
        }

        public string getMotionName()
        {
            return mMotion.getName();
        }

        public int getKeyLength()
        {
            return mMotion.getKeyLength();
        }

        public int getKeyframe()
        {
            return mKey;
        }

        /// <summary>
        /// The last key has played: from then on for a motion that does not loop, on that frame only for
        /// a loop.
        /// </summary>
        public bool isEndMotion()
        {
            return mIsEnd || mIsLoopEnd;
        }

        public bool isChangingMotion()
        {
            return mIsChanging;
        }

        public bool isAir()
        {
            return MainCharaPoint.State == CharaPoint.StateKind.Jump;
        }

        /// <summary>
        /// Puts the current key's values on every part at once; the key counts as played.
        /// </summary>
        public void forceUpdateFrame()
        {
            for (int i = 0; i < mParts.Count; ++i)
            {
                Parts part = mParts[i];
                part.Angle.ValueInner = mMotion.getAngle(i, mKey);
                part.Offset.ValueInner = mMotion.getOffset(i, mKey);
                part.ScaleLT.ValueInner = mMotion.getScaleLT(i, mKey);
                part.ScaleRT.ValueInner = mMotion.getScaleRT(i, mKey);
                part.ScaleLB.ValueInner = mMotion.getScaleLB(i, mKey);
                part.ScaleRB.ValueInner = mMotion.getScaleRB(i, mKey);
            }
            startKey_(mKey, mKeyFrom, mKeyStep);
            mKeyCount = mKeyStep;
            mIsForceUpdate = true;
        }

        protected void setAnimDriven(int part)
        {
            mAnimDrivenPart = part;
        }

        protected void resetAnimDriven()
        {
            mAnimDrivenPart = -1;
        }

        /// <summary>
        /// Each part moves from where it is to the key's values in step frames; order, index and the
        /// rag-doll flags are set at once.
        /// </summary>
        void startKey_(int key, int key_from, int step)
        {
            mKey = key;
            mKeyFrom = key_from;
            mKeyStep = step;
            mKeyCount = 0;

            for (int i = 0; i < mParts.Count; ++i)
            {
                Parts part = mParts[i];
                part.Angle.ValueDiff = (mMotion.getAngle(i, key) - part.Angle.ValueInner) / step;
                part.Offset.ValueDiff = (mMotion.getOffset(i, key) - part.Offset.ValueInner) / step;
                part.ScaleLT.ValueDiff = (mMotion.getScaleLT(i, key) - part.ScaleLT.ValueInner) / step;
                part.ScaleRT.ValueDiff = (mMotion.getScaleRT(i, key) - part.ScaleRT.ValueInner) / step;
                part.ScaleLB.ValueDiff = (mMotion.getScaleLB(i, key) - part.ScaleLB.ValueInner) / step;
                part.ScaleRB.ValueDiff = (mMotion.getScaleRB(i, key) - part.ScaleRB.ValueInner) / step;
                part.Order.ValueForce = mMotion.getOrder(i, key);
                part.Index.ValueForce = mMotion.getIndex(i, key);
                part.IsRagDoll = mMotion.IsRagDoll(i, key);
                part.RagDollGravDir = mMotion.getRagDollGravDir(i, key);
            }
        }
    }
}
