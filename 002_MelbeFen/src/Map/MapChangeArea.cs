/*
 * Trigger area that asks MapMgr to switch to TargetMap and TargetArea when the player enters it;
 * both names are editable through getParam.
 */
using MelbeFen;
using MelbeFen.Collision;
using UnityEngine;

namespace MelbeFen.Map
{
	public class MapChangeArea : MapAreaObjBase
	{
		public string TargetMap { get; set; } = "";
		public string TargetArea { get; set; } = "";

		public MapChangeArea(Vector3 pos, float size) : base(pos, size)
		{
			Color = new Color(0.0f, 0.0f, 1.0f, 0.25f);
		}

		protected override void execute_()
		{
			// changeStage returns without loading when both names match the current stage;
			// otherwise it moves the player, if there is one, to start position 0.
			MapMgr.instance.changeStage(TargetMap, TargetArea);
		}

		public override Util.ParamObj getParam(string param, Util.ParamObj set_val = null)
		{
			switch (param)
			{
				case "TargetMap":
					{
						if (set_val != null)
						{
							TargetMap = set_val.StringValue;
						}
						return new Util.ParamObj(TargetMap);
					}
				case "TargetArea":
					{
						if (set_val != null)
						{
							TargetArea = set_val.StringValue;
						}
						return new Util.ParamObj(TargetArea);
					}
				default:
					return base.getParam(param, set_val);
			}
		}
	}
}
