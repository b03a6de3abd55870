/*
 * Base for circular trigger areas, tested on each update against the player's main collision.
 * Subclasses override execute_ for the trigger, prepare for stage setup and getParam for editable
 * fields. getParam also acts as the setter: a non-null set_val is assigned first, then the current
 * value is returned.
 */
using MelbeFen;
using MelbeFen.Collision;
using UnityEngine;

namespace MelbeFen.Map
{
	public class MapAreaObjBase : CollisionBase
	{
		public bool IsOnce { get; set; }
		public bool IsInside { get; private set; }
		public bool IsAlreadyHit { get; private set; }
		public bool IsWaitAway { get; set; } = true;

		public MapAreaObjBase(Vector3 pos, float size) : base(pos, size)
		{
			Shape = ShapeId.cCircle;
		}

		public virtual void initialize()
		{

		}

		public virtual void prepare()
		{

		}

		public override void update()
		{
			base.update();

			// Once a one-shot area has fired it stops testing, so IsInside keeps its last value.
			if (IsOnce && IsAlreadyHit)
			{
				return;
			}

			if (checkCollision(RootSystem.getPlayerObject().MainCollision, this))
			{
				// With IsWaitAway, the area fires only on the frame the player enters and must be
				// left before it fires again; without it, the area fires on every frame of
				// overlap.
				if (!IsWaitAway || IsWaitAway && !IsInside)
				{
					IsAlreadyHit = true;
					execute_();
				}
				IsInside = true;
			}
			else
			{
				IsInside = false;
			}
		}

		protected virtual void setup_()
		{

		}

		protected virtual void execute_()
		{

		}

		public virtual Util.ParamObj setParam(string param, Util.ParamObj set_val)
		{
			return getParam(param, set_val);
		}

		public virtual Util.ParamObj getParam(string param, Util.ParamObj set_val = null)
		{
			switch (param)
			{
				case "Position":
					{
						if (set_val != null)
						{
							Position = set_val.Vector2Value;
						}
						return new Util.ParamObj(new Vector2(Position.x, Position.y));
					}
				case "Size":
					{
						if (set_val != null)
						{
							Size = new Vector2(set_val.FloatValue, set_val.FloatValue);
						}
						return new Util.ParamObj(Size.x);
					}
				case "IsOnce":
					{
						if (set_val != null)
						{
							IsOnce = set_val.BoolValue;
						}
						return new Util.ParamObj(IsOnce);
					}
				case "IsWaitAway":
					{
						if (set_val != null)
						{
							IsWaitAway = set_val.BoolValue;
						}
						return new Util.ParamObj(IsWaitAway);
					}
			}
			// Unknown names return an empty ParamObj.
			return new Util.ParamObj();
		}
	}
}
