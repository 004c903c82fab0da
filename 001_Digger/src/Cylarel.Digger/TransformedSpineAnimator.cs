/*
 * Gives a Spine animator a transform that turns the sprite to face its moving direction: up and
 * down rotate it, left mirrors it on the x axis, and right leaves it unrotated. The result is
 * cached in a field, so when the object stops, or has no destination rect yet, the last facing is
 * kept.
 */
using Cylarel.FieldGamesBaseModel;
using Cylarel.FieldGamesCommonUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cylarel.Digger
{
	public class TransformedSpineAnimator : SpineObjectAnimator
	{
		private Transformation transform = Transformation.Identity;

		public TransformedSpineAnimator(GameFieldPanel gamePanel, Effect spineEffect) : base(gamePanel, spineEffect)
		{
		}

		public override Transformation Transform
		{
			get
			{
				if (AnimatedObject != null)
				{
					if (!DestinationRect.IsEmpty)
					{
						if (!AnimatedObject.IsBroken)
						{
							// The direct cast needs AnimatedObject to be a BaseMovingObject and
							// throws otherwise.
							Coordinates direction = ((BaseMovingObject)AnimatedObject).MovingDirection;

							if (direction.IsEmpty && transform.IsIdentity)
							{
								transform = new Transformation { Scale = Vector2.One };
							}
							else if (direction == Coordinates.Up)
							{
								transform = new Transformation { Rotation = 270, Scale = Vector2.One };
							}
							else if (direction == Coordinates.Down)
							{
								transform = new Transformation { Rotation = 90, Scale = Vector2.One };
							}
							else if (direction == Coordinates.Left)
							{
								transform = new Transformation { Scale = new Vector2(-1.0f, 1.0f) };
							}
							else if (direction == Coordinates.Right)
							{
								transform = new Transformation { Scale = Vector2.One };
							}
						}
						else
						{
							// A broken object is reset to the plain transform, with no rotation or
							// mirror.
							transform = new Transformation { Scale = Vector2.One };
						}
					}
				}

				return transform;
			}
		}
	}
}
