using UnityEngine;

namespace MelbeFen.ToolBase
{
	/// <summary>
	/// Text field for a string; any change of the text is a new value.
	/// </summary>
	public class StringInputBox
	{
		private string mValue = "";

		public bool update(Rect rect, int maxLength)
		{
			string text = GUI.TextField(rect, mValue, maxLength);
			if (text == mValue) return false;
			mValue = text;
			return true;
		}

		public string getValue()
		{
			return mValue;
		}

		public void setValue(string value)
		{
			mValue = value;
		}
	}
}
