using UnityEngine;

namespace MelbeFen.ToolBase
{
	/// <summary>
	/// Two float fields side by side, x in rect and y in the same size to its right.
	/// </summary>
	public class Vector2InputBox
	{
		private FloatInputBox mX = new FloatInputBox();
		private FloatInputBox mY = new FloatInputBox();

		public bool update(Rect rect, int maxLength)
		{
			bool is_x = mX.update(rect, maxLength);
			rect.x += rect.width;
			bool is_y = mY.update(rect, maxLength);
			return is_x || is_y;
		}

		public Vector2 getValue()
		{
			return new Vector2(mX.getValue(), mY.getValue());
		}

		public void setValue(Vector2 value)
		{
			mX.setValue(value.x);
			mY.setValue(value.y);
		}
	}
}
