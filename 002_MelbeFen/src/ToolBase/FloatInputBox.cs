using System.Globalization;
using UnityEngine;

namespace MelbeFen.ToolBase
{
	/// <summary>
	/// Text field for a float. The text stays as typed while it reads as the value, so a value
	/// pushed back every pass does not undo typing such as "-" or "1.".
	/// </summary>
	public class FloatInputBox
	{
		private float mValue = 0.0f;
		private string mText = "0";

		/// <summary>
		/// True when the text was changed to one that reads as a number; that number is the value.
		/// </summary>
		public bool update(Rect rect, int maxLength)
		{
			string text = GUI.TextField(rect, mText, maxLength);
			if (text == mText) return false;
			mText = text;
			float value;
			if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) return false;
			mValue = value;
			return true;
		}

		public float getValue()
		{
			return mValue;
		}

		public void setValue(float value)
		{
			if (value == mValue) return;
			mValue = value;
			mText = value.ToString(CultureInfo.InvariantCulture);
		}
	}
}
