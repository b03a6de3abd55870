/*
 * Trigger area that switches background music. When a stage is prepared, prepare registers the
 * clip with BgmMgr. Each time the area fires, it sets the volume, stops the clip and plays it
 * again, so the clip restarts from the beginning. Channel, FileName and Volume can be edited
 * through getParam.
 */
using MelbeFen;
using MelbeFen.Sound;
using UnityEngine;

namespace MelbeFen.Map
{
	public class BgmChangeArea : MapAreaObjBase
	{
		public int		Channel	{ get; set; }
		public string	FileName { get; set; } = "";
		public float	Volume { get; set; } = 1.0f;

		public BgmChangeArea(Vector3 pos, float size) : base(pos, size)
		{
			Color = new Color(0.0f, 1.0f, 0.0f, 0.25f);
		}

		public override void prepare()
		{
			// The clip is keyed by FileName and read from data/<FileName>.ogg, so FileName must be
			// set before the stage's prepare pass.
			BgmMgr.instance.loadSound(FileName, "data/" + FileName + ".ogg");
		}

		protected override void execute_()
		{
			BgmMgr.instance.setVolume(Volume);
			BgmMgr.instance.stopSound(FileName);
			BgmMgr.instance.playSound(FileName);
		}

		public override Util.ParamObj getParam(string param, Util.ParamObj set_val = null)
		{
			switch (param)
			{
				case "FileName":
					{
						if (set_val != null)
						{
							FileName = set_val.StringValue;
						}
						return new Util.ParamObj(FileName);
					}
				case "Channel":
					{
						if (set_val != null)
						{
							Channel = set_val.IntValue;
						}
						return new Util.ParamObj(Channel);
					}
				case "Volume":
					{
						if (set_val != null)
						{
							Volume = set_val.FloatValue;
						}
						return new Util.ParamObj(Volume);
					}
				default:
					return base.getParam(param, set_val);
			}
		}
	}
}
