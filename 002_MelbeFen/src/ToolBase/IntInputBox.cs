/*
 * Edits an int through a text field: update returns true only when the edited text parses as an
 * invariant-culture integer, and text that does not parse, such as "-", stays as typed.
 */
using System.Globalization;
using UnityEngine;

namespace MelbeFen.ToolBase
{
	/// <summary>
	/// Text field for an int; works as FloatInputBox.
	/// </summary>
	public class IntInputBox
	{
		private int mValue = 0;
		private string mText = "0";

		public bool update(Rect rect, int maxLength)
		{
			string text = GUI.TextField(rect, mText, maxLength);
			if (text == mText) return false;
			mText = text;
			int value;
			if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) return false;
			mValue = value;
			return true;
		}

		public int getValue()
		{
			return mValue;
		}

		public void setValue(int value)
		{
			// An equal value leaves partly typed text untouched.
			if (value == mValue) return;
			mValue = value;
			mText = value.ToString(CultureInfo.InvariantCulture);
		}
	}
}
