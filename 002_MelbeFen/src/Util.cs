using System;
using UnityEngine;
using MelbeFen.Image;

namespace MelbeFen
{
    public class Util
    {
        /// <summary>
        /// One parameter value. Each getter gives the value of its own type (its default when the
        /// object was made from another type); Vector2 and Vector3 share x and y.
        /// </summary>
        public class ParamObj
        {
            public bool     BoolValue { get; private set; }
            public int      IntValue { get; private set; }
            public float    FloatValue { get; private set; }
            public string   StringValue { get; private set; }
            public Vector2  Vector2Value { get; private set; }
            public Vector3  Vector3Value { get; private set; }

            public ParamObj()
            {
            }

            public ParamObj(bool value)
            {
                BoolValue = value;
            }

            public ParamObj(int value)
            {
                IntValue = value;
            }

            public ParamObj(float value)
            {
                FloatValue = value;
            }

            public ParamObj(string value)
            {
                StringValue = value;
            }

            public ParamObj(Vector2 value)
            {
                Vector2Value = value;
                Vector3Value = value;
            }

            public ParamObj(Vector3 value)
            {
                Vector2Value = value;
                Vector3Value = value;
            }
        }

        /// <summary>
        /// Measures its scope and hands the time (ms) to ProcCalculator under its label.
        /// </summary>
        public class ScopedStopWatch : IDisposable
        {
            private string                      mLabel;
            private System.Diagnostics.Stopwatch    mWatch;

            public ScopedStopWatch(string label)
            {
                mLabel = label;
                mWatch = System.Diagnostics.Stopwatch.StartNew();
            }

            public void Dispose()
            {
                mWatch.Stop();
                ProcCalculator.setTime(mLabel, mWatch.Elapsed.TotalMilliseconds);
            }
        }
    }
}
