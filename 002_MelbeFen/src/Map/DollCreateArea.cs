/*
 * Trigger area that spawns a named doll at its position plus Offset. With IsPrepareCreate set, the
 * doll is created once when the stage is prepared; otherwise it is created each time the area
 * fires. DollObject.Create does the spawning, and a null result is only logged.
 */
using MelbeFen;
using MelbeFen.Doll;
using MelbeFen.Primitive;
using MelbeFen.ToolBase;
using UnityEngine;

namespace MelbeFen.Map
{
	public class DollCreateArea : MapAreaObjBase
	{
		public bool IsPrepareCreate { get; set; }
		public string DollName { get; set; } = "";
		public Vector3 Offset { get; set; } = Vector3.zero;

		public DollCreateArea(Vector3 pos, float size) : base(pos, size)
		{

		}

		public override void prepare()
		{
			if (IsPrepareCreate)
			{
				createDoll_();
			}
		}

		public override void debugDraw_()
		{
			base.debugDraw_();

			PrimitiveDrawer.AddText(Position, 16, new Vector2(10, 10), DollName, Color.red);
		}

		protected override void execute_()
		{
			// The two modes exclude each other: with IsPrepareCreate set, firing the area creates
			// nothing.
			if (!IsPrepareCreate)
			{
				createDoll_();
			}
		}

		private void createDoll_()
		{
			GameObject obj = DollObject.Create(DollName);
			if (obj == null)
			{
				LogWindow.AddLog("DollCreateArea", DollName + "が生成できませんでした");
				return;
			}
			obj.transform.position = Position + Offset;
		}

		public override Util.ParamObj getParam(string param, Util.ParamObj set_val = null)
		{
			switch (param)
			{
				case "DollName":
					{
						if (set_val != null)
						{
							DollName = set_val.StringValue;
						}
						return new Util.ParamObj(DollName);
					}
				case "Offset":
					{
						if (set_val != null)
						{
							// The Vector2 converts to a Vector3 with z = 0, so the offset stays in
							// the 2D plane; the getter likewise returns only x and y.
							Offset = set_val.Vector2Value;
						}
						return new Util.ParamObj(new Vector2(Offset.x, Offset.y));
					}
				case "IsPrepareCreate":
					{
						if (set_val != null)
						{
							IsPrepareCreate = set_val.BoolValue;
						}
						return new Util.ParamObj(IsPrepareCreate);
					}
				default:
					return base.getParam(param, set_val);
			}
		}
	}
}
