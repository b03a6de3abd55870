/*
 * Fixed-size marker area that, when the stage is prepared, records its position as start position
 * StartPosId for MapMgr.changeStage to place the player.
 */
using MelbeFen;
using MelbeFen.Collision;
using UnityEngine;

namespace MelbeFen.Map
{
	public class StartPosLocatorArea : MapAreaObjBase
	{
		public int StartPosId { get; set; }

		public StartPosLocatorArea(Vector3 pos) : base(pos, 5.0f)
		{
			Color = new Color(0.0f, 1.0f, 1.0f, 0.25f);
		}

		public override void prepare()
		{
			// StartPosId must be 0 to 3, the length of StartPos.
			MapMgr.instance.StartPos[StartPosId] = Position;
		}

		public override Util.ParamObj getParam(string param, Util.ParamObj set_val = null)
		{
			if (param == "StartPosId")
			{
				if (set_val != null)
				{
					StartPosId = set_val.IntValue;
				}
				return new Util.ParamObj(StartPosId);
			}

			return base.getParam(param, set_val);
		}
	}
}
