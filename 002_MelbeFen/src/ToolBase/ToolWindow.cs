using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.ToolBase
{
	/// <summary>
	/// IMGUI window of a tool. OnGUI draws it with GUI.Window and calcWindow is the window
	/// function (coordinates relative to the window). A subclass collects the rects it uses with
	/// addGUIRect_ during calcWindow, and applyGUIRect_ fits the window to them.
	/// </summary>
	public abstract class ToolWindow : MonoBehaviour
	{
		private const float cMargin = 10.0f;
		private static int sWindowId = 0;

		protected Rect mWindowRect;
		private int mWindowId;
		private List<Rect> mGUIRect = new List<Rect>();

		public abstract string getName();

		public abstract void calcWindow();

		/// <summary>
		/// Gives the window its id and its place at the top left.
		/// </summary>
		protected void initialize()
		{
			mWindowId = sWindowId++;
			mWindowRect = new Rect(cMargin, cMargin, 200, 100);
		}

		public Rect getWindowRect()
		{
			return mWindowRect;
		}

		protected Rect addGUIRect_(Vector2 pos, Vector2 size)
		{
			Rect rect = new Rect(pos, size);
			mGUIRect.Add(rect);
			return rect;
		}

		protected void clearGUIRect_()
		{
			mGUIRect.Clear();
		}

		/// <summary>
		/// The window becomes as large as the collected rects reach, plus a margin.
		/// </summary>
		protected void applyGUIRect_()
		{
			float w = 0.0f;
			float h = 0.0f;
			foreach (Rect rect in mGUIRect)
			{
				w = Mathf.Max(w, rect.x + rect.width);
				h = Mathf.Max(h, rect.y + rect.height);
			}
			mWindowRect.width = w + cMargin;
			mWindowRect.height = h + cMargin;
		}

		/// <summary>
		/// GUI.Window gives back the rect it was given, moved by a drag; the size that
		/// applyGUIRect_ set meanwhile is kept.
		/// </summary>
		private void OnGUI()
		{
			Rect rect = GUI.Window(mWindowId, mWindowRect, windowFunc_, getName());
			mWindowRect.position = rect.position;
		}

		private void windowFunc_(int id)
		{
			calcWindow();
		}
	}
}
