/*
 * Loads a doll motion from two binary files into per-key timing and per-part, per-key pose
 * records, then serves them through index getters. load must run first. It fills mBaseData from
 * the .motbase file and mPartsData from the .motpart file, growing both lists on demand so that
 * any index named in a record exists. applyTemplate later copies key 0 of a part from another
 * MotionData into a chosen slot here. The getters do no bounds checks, so callers must keep part
 * and key inside the counts the loaders produced.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using MelbeFen.Basis;

namespace MelbeFen.Doll.Motion
{
    /// <summary>
    /// Timing for one key. An entry created only to fill a gap keeps Step 0 and Skip 1 until a
    /// record sets it.
    /// </summary>
    class BaseData
    {
        public int Step;
        public int Skip = 1;
    }

    /// <summary>
    /// Pose values for one part at one key. Fields the file never sets keep these defaults, and the
    /// Scale vectors start at (0,0) because Vector2 is a value type.
    /// </summary>
    class PartData
    {
        public float Angle = 0;
        public int Order = 0;
        public Vector2 Offset;
        public int Index = 0;
        public bool IsRagDoll = false;
        public Vector2 ScaleLT;
        public Vector2 ScaleRT;
        public Vector2 ScaleLB;
        public Vector2 ScaleRB;
        /// <summary>
        /// Same default as Parts.RagDollGravDir.
        /// </summary>
        public float RagDollGravDir = -90.0f;
        public bool IsApplyTemplate = true;
    }

    public class MotionData
    {
        /// <summary>
        /// Indexed by key; its Count is what getKeyLength reports.
        /// </summary>
        List<BaseData> mBaseData = new List<BaseData>();

        /// <summary>
        /// Indexed first by part, then by key. Each inner list is only as long as the highest key
        /// recorded for that part, so parts can differ in length.
        /// </summary>
        List<List<PartData>> mPartsData = new List<List<PartData>>();

        string mPath;
        string mName;

        /// <summary>
        /// The file's kind byte is cast straight to this enum, so members are numbered by
        /// declaration order and their order must not change.
        /// </summary>
        enum BaseKind
        {
            cStep,    // 基本ステップ
            cSkip,    // 何回ありを残すか(0=そのままのテンポ)
            cEnd = 0xff
        };

        /// <summary>
        /// Numbered 0 upward to match the kind byte in .motpart; inserting a member would shift
        /// every later kind.
        /// </summary>
        enum PartKind
        {
            cPosx,
            cPosy,
            cAngle,
            cOrder,
            cScaleX1,
            cScaleY1,
            cScaleX2,
            cScaleY2,
            cScaleX3,
            cScaleY3,
            cScaleX4,
            cScaleY4,
            cScaleAccuracy,
            cAnimInd,
            cAnimSpd,
            cBlur,
            cIsRagDoll,
            cRagDollAngMin,
            cRagDollAngMax,
            cRagDollDump,
            cRagDollFric,
            cRagDollNormal,
            cRagDollGrav,
            cRagDollAngMinHard,
            cRagDollAngMaxHard,
            cRagDollLen,
            cIsApplyTemplate,
            cEnd = 0xff
        }

        /// <summary>
        /// Reads path.motbase, then path.motpart. Each record is a kind byte, indexes, then a value
        /// whose width depends on the kind; a kind of 0xff ends the file early.
        /// </summary>
        public void load(string path)
        {
            mPath = path;
            // Keeps only the file name without directory or extension, e.g. "motion/walk" gives
            // "walk".
            mName = Path.GetFileNameWithoutExtension(path);

            {
                BinaryData data = new BinaryData(path + ".motbase");

                // The leading 2-byte value is read and discarded so the next read starts at the
                // first record.
                data.readUnSigned2byte();

                int size = data.getSize();

                // getSize counts bytes, not records, so it serves only as an upper limit on the
                // loop.
                for (int i = 0; i < size; ++i)
                {
                    BaseKind kind = (BaseKind)data.readUnSigned1byte();

                    if (kind == BaseKind.cEnd)
                    {
                        break;
                    }

                    // Keys are one byte, so this list never passes 256 entries. For example, a
                    // first record with key 3 adds four entries and edits only the last.
                    int key = data.readUnSigned1byte();
                    while (key + 1 > mBaseData.Count)
                    {
                        mBaseData.Add(new BaseData());
                    }
                    BaseData bdata = mBaseData[key];

                    // Each case reads exactly the value width of its kind. A kind with no case
                    // here reads no value, and the bytes that follow are taken as the next record.
                    switch (kind)
                    {
                        case BaseKind.cStep:
                            {
                                // Step is an unsigned 2-byte value, 0 to 65535; Skip below is a
                                // single byte.
                                bdata.Step = data.readUnSigned2byte();
                            }
                            break;
                        case BaseKind.cSkip:
                            {
                                bdata.Skip = data.readUnSigned1byte();
                            }
                            break;
                    }
                }
            }

            {
                BinaryData data = new BinaryData(path + ".motpart");

                data.readUnSigned2byte();

                int size = data.getSize();

                for (int i = 0; i < size; ++i)
                {
                    PartKind kind = (PartKind)data.readUnSigned1byte();

                    if (kind == PartKind.cEnd)
                    {
                        break;
                    }

                    // Part and key are each one byte, so there are at most 256 parts and 256 keys
                    // per part.
                    int part_num = data.readUnSigned1byte();

                    while (part_num + 1 > mPartsData.Count)
                    {
                        mPartsData.Add(new List<PartData>());
                    }

                    int key = data.readUnSigned1byte();

                    while (key + 1 > mPartsData[part_num].Count)
                    {
                        mPartsData[part_num].Add(new PartData());
                    }
                    PartData pdata = mPartsData[part_num][key];

                    switch (kind)
                    {
                        case PartKind.cPosx:
                            {
                                // Position, angle and order are signed 2-byte integers stored
                                // without scaling.
                                pdata.Offset.x = data.readSigned2byte();
                            } break;
                        case PartKind.cPosy:
                            {
                                pdata.Offset.y = data.readSigned2byte();
                            }
                            break;

                        case PartKind.cAngle:
                            {
                                pdata.Angle = data.readSigned2byte();
                            }
                            break;

                        case PartKind.cOrder:
                            {
                                pdata.Order = data.readSigned2byte();
                            }
                            break;

                        case PartKind.cScaleX1:
                            {
                                // Scales are stored as percentages: 150 in the file becomes 1.5,
                                // and -50 becomes -0.5.
                                pdata.ScaleLT.x = data.readSigned2byte() / 100.0f;
                            }
                            break;
                        case PartKind.cScaleY1:
                            {
                                pdata.ScaleLT.y = data.readSigned2byte() / 100.0f;
                            }
                            break;
                        case PartKind.cScaleX2:
                            {
                                pdata.ScaleRT.x = data.readSigned2byte() / 100.0f;
                            }
                            break;
                        case PartKind.cScaleY2:
                            {
                                pdata.ScaleRT.y = data.readSigned2byte() / 100.0f;
                            }
                            break;
                        case PartKind.cScaleX3:
                            {
                                pdata.ScaleLB.x = data.readSigned2byte() / 100.0f;
                            }
                            break;
                        case PartKind.cScaleY3:
                            {
                                pdata.ScaleLB.y = data.readSigned2byte() / 100.0f;
                            }
                            break;
                        case PartKind.cScaleX4:
                            {
                                pdata.ScaleRB.x = data.readSigned2byte() / 100.0f;
                            }
                            break;
                        case PartKind.cScaleY4:
                            {
                                pdata.ScaleRB.y = data.readSigned2byte() / 100.0f;
                            }
                            break;

                        case PartKind.cScaleAccuracy:
                            {
                                // The value is read only to step past it and nothing is stored.
                                // The same holds for every case below that discards its read;
                                // dropping such a read would misalign all later records.
                                data.readSigned1byte();
                            }
                            break;

                        case PartKind.cAnimInd:
                            {
                                pdata.Index = data.readSigned1byte();
                            }
                            break;
                        case PartKind.cAnimSpd:
                            {
                                data.readSigned1byte();
                            }
                            break;
                        case PartKind.cBlur:
                            {
                                data.readUnSigned1byte();
                            }
                            break;

                        case PartKind.cIsRagDoll:
                            {
                                // Any nonzero byte counts as true.
                                pdata.IsRagDoll = data.readUnSigned1byte() == 0 ? false : true;
                            }
                            break;
                        case PartKind.cRagDollAngMin:
                            {
                                data.readSigned2byte();
                            }
                            break;
                        case PartKind.cRagDollAngMax:
                            {
                                data.readSigned2byte();
                            }
                            break;
                        case PartKind.cRagDollAngMinHard:
                            {
                                data.readSigned2byte();
                            }
                            break;
                        case PartKind.cRagDollAngMaxHard:
                            {
                                data.readSigned2byte();
                            }
                            break;
                        case PartKind.cRagDollDump:
                            {
                                data.readUnSigned1byte();
                            }
                            break;
                        case PartKind.cRagDollFric:
                            {
                                data.readUnSigned1byte();
                            }
                            break;
                        case PartKind.cRagDollNormal:
                            {
                                pdata.RagDollGravDir = data.readSigned2byte();
                            }
                            break;
                        case PartKind.cRagDollGrav:
                            {
                                data.readUnSigned2byte();
                            }
                            break;
                        case PartKind.cRagDollLen:
                            {
                                data.readUnSigned2byte();
                            }
                            break;
                        case PartKind.cIsApplyTemplate:
                            {
                                pdata.IsApplyTemplate = data.readUnSigned1byte() == 0 ? false : true;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the pose of key 0 of the given part in data into [part][key] here, creating
        /// missing parts and keys first. data must already hold that part with at least one key, or
        /// its getters throw. Angle is not copied, so the target keeps its own angle.
        /// </summary>
        public void applyTemplate(int part, int key, MotionData data)
        {
            while (part + 1 > mPartsData.Count)
            {
                mPartsData.Add(new List<PartData>());
            }

            while (key + 1 > mPartsData[part].Count)
            {
                mPartsData[part].Add(new PartData());
            }

            PartData pdata = mPartsData[part][key];
            // Vector2 is a struct, so each copied vector is independent of the template's record.
            pdata.Offset = data.getOffset(part, 0);
            pdata.Order = data.getOrder(part, 0);
            pdata.Index = data.getIndex(part, 0);
            pdata.ScaleLT = data.getScaleLT(part, 0);
            pdata.ScaleRT = data.getScaleRT(part, 0);
            pdata.ScaleLB = data.getScaleLB(part, 0);
            pdata.ScaleRB = data.getScaleRB(part, 0);
            pdata.IsRagDoll = data.IsRagDoll(part, 0);
            pdata.RagDollGravDir = data.getRagDollGravDir(part, 0);
            pdata.IsApplyTemplate = data.IsApplyTemplate(part, 0);
        }

        public string getPath()
        {
            return mPath;
        }

        public string getName()
        {
            return mName;
        }

        public int getPartsNum()
        {
            // Counts parts up to the highest part index read or templated, including parts that no
            // record named.
            return mPartsData.Count;
        }

        public int getKeyLength()
        {
            // Counts keys from .motbase only; a part's key list in mPartsData may be shorter or
            // longer.
            return mBaseData.Count;
        }

        public int getStep(int key)
        {
            return mBaseData[key].Step;
        }

        public int getSkip(int key)
        {
            return mBaseData[key].Skip;
        }

        public float getAngle(int part, int key)
        {
            // Both indexes are unchecked. part must be below getPartsNum, and key must be below
            // that part's own key count.
            return mPartsData[part][key].Angle;
        }

        public Vector2 getOffset(int part, int key)
        {
            return mPartsData[part][key].Offset;
        }

        public int getOrder(int part, int key)
        {
            return mPartsData[part][key].Order;
        }

        public int getIndex(int part, int key)
        {
            return mPartsData[part][key].Index;
        }

        public Vector2 getScaleLT(int part, int key)
        {
            return mPartsData[part][key].ScaleLT;
        }

        public Vector2 getScaleRT(int part, int key)
        {
            return mPartsData[part][key].ScaleRT;
        }

        public Vector2 getScaleLB(int part, int key)
        {
            return mPartsData[part][key].ScaleLB;
        }

        public Vector2 getScaleRB(int part, int key)
        {
            return mPartsData[part][key].ScaleRB;
        }

        public bool IsRagDoll(int part, int key)
        {
            return mPartsData[part][key].IsRagDoll;
        }

        public float getRagDollGravDir(int part, int key)
        {
            return mPartsData[part][key].RagDollGravDir;
        }

        public bool IsApplyTemplate(int part, int key)
        {
            return mPartsData[part][key].IsApplyTemplate;
        }
    }
}
