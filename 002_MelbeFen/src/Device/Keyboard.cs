using UnityEngine;

namespace MelbeFen.Device
{
	/// <summary>
	/// Samples its keys once per update(). isTrig: held now and not at the previous update.
	/// </summary>
	public class Keyboard
	{
		public enum Key
		{
			LEFT,
			RIGHT,
			I,
			J,
			O,
		}

		private static readonly KeyCode[] cKeyCode = { KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.I, KeyCode.J, KeyCode.O };

		private bool[] mOn = new bool[cKeyCode.Length];
		private bool[] mTrig = new bool[cKeyCode.Length];

		public void update()
		{
			for (int i = 0; i < cKeyCode.Length; ++i)
			{
				bool on = Input.GetKey(cKeyCode[i]);
				mTrig[i] = on && !mOn[i];
				mOn[i] = on;
			}
		}

		public bool isOn(Key key)
		{
			return mOn[(int)key];
		}

		public bool isTrig(Key key)
		{
			return mTrig[(int)key];
		}

		public bool isTrigAny()
		{
			foreach (bool trig in mTrig)
			{
				if (trig)
				{
					return true;
				}
			}
			return false;
		}
	}
}
