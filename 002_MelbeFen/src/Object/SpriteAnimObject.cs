using System;
using UnityEngine;

namespace MelbeFen.Object
{
	/// <summary>
	/// Shows the frames of loadImage one after another, one a frame, then calls AnimEndCallBack
	/// once on the frame after the last.
	/// </summary>
	public class SpriteAnimObject : MeshObject
	{
		public event Action<SpriteAnimObject> AnimEndCallBack;

		private int mNum;
		private int mFrame;
		private bool mIsEnd;

		public override void loadImage(string path, int num, Vector2 center)
		{
			base.loadImage(path, num, center);
			mNum = num;
		}

		public override void LateUpdate()
		{
			if (mFrame < mNum)
			{
				DrawIndex = mFrame;
				++mFrame;
			}
			else if (!mIsEnd)
			{
				mIsEnd = true;
				if (AnimEndCallBack != null)
				{
					AnimEndCallBack(this);
				}
			}

			base.LateUpdate();
		}
	}
}
