/*
 * Models gold bags that fall, block other objects and can be pushed sideways.
 * ValidateMovementDirection decides whether a bag falls along Coordinates.Up, its falling
 * direction. IsBlockedBy decides what stops it, and OnMovingCompleted counts cells fallen so that
 * earth breaks beneath longer falls. A broken bag becomes collectable by diggers and enemies, and
 * a sound plays.
 */
using System;
using System.Linq;
using Cylarel.FieldGamesBaseModel;

namespace Cylarel.Digger.Engine
{
	public class Gold : BaseMovingObject
	{
		/// <summary>
		/// One Random shared by all bags, used for the even chance of breaking earth.
		/// </summary>
		private static readonly Random rnd = new Random();

		/// <summary>
		/// Consecutive cells fallen; reset to zero when a blocking earth does not break.
		/// </summary>
		private int numberOfCellsInDirection;

		public Gold(string name, BaseAnimatedFieldModel field, TimeSpan movementDuration,
			IObjectAnimator animator) : base(name, field, movementDuration, animator)
		{
			IsBreakable = true;
			RegisterStateProperty(nameof(IsMoving));
		}

		public override bool CanBeBrokenBy(BaseAnimatedObject destroyer)
		{
			return destroyer is Earth;
		}

		public override bool CanBeCollectedBy(BaseAnimatedObject collector)
		{
			return collector is Digger || collector is Enemy;
		}

		/// <summary>
		/// A block reported by the base class stands. Otherwise diggers and enemies never block,
		/// emeralds always block, earth and gold are decided by the helpers, and other types keep
		/// the base result.
		/// </summary>
		public override bool IsBlockedBy(Coordinates movingDirection, BaseMovingObject blockingObject)
		{
			var isBlocked = base.IsBlockedBy(movingDirection, blockingObject);
			if (!isBlocked)
			{
				var digger = blockingObject as Digger;
				var earth = blockingObject as Earth;
				var emerald = blockingObject as Emerald;
				var gold = blockingObject as Gold;
				var enemy = blockingObject as Enemy;
				if (digger != null)
				{
					isBlocked = false;
				}
				else if (earth != null)
				{
					isBlocked = IsBlockedByEarth(movingDirection, earth);
				}
				else if (emerald != null)
				{
					isBlocked = true;
				}
				else if (gold != null)
				{
					isBlocked = IsBlockedByGold(movingDirection, gold);
				}
				else
				{
					if (enemy != null)
					{
						isBlocked = false;
					}
				}
			}
			return isBlocked;
		}

		/// <summary>
		/// True when the bag sits directly at the object's cell plus Down. Otherwise, when the two
		/// overlap by 0.25, the animator, which must be an IGoldAnimator, decides, and the object
		/// must also be heading into the bag's column.
		/// </summary>
		public bool IsOnTopOfObject(BaseMovingObject movingObject)
		{
			if (Cell != movingObject.Cell + Coordinates.Down)
			{
				if (IntersectWith(movingObject, 0.25))
				{
					return ((IGoldAnimator)Animator).IsOnTopOfObject(movingObject) &&
						   movingObject.NextCell.Column == Cell.Column;
				}
				return false;
			}
			return true;
		}

		public override void ValidateMovementDirection()
		{
			if (IsBroken)
			{
				return;
			}
			var currentObjects = GameModel.AllObjects.OfType<BaseMovingObject>().ToList();
			// The bag may fall when the cell beyond it is empty or holds gold, a digger or an
			// enemy.
			var canFall = currentObjects.FirstOrDefault(o => o.Cell == Cell + Coordinates.Up) ==
						null || currentObjects.FirstOrDefault(o => o.Cell == Cell + Coordinates.Up) is Gold ||
						currentObjects.FirstOrDefault(o => o.Cell == Cell + Coordinates.Up) is Digger ||
						currentObjects.FirstOrDefault(o => o.Cell == Cell + Coordinates.Up) is Enemy;
			if (canFall)
			{
				ResetMoving();
				MovingDirection = Coordinates.Up;
				var earthUnderNextCell = currentObjects.OfType<Earth>()
					.FirstOrDefault(o => o.Cell == Cell + 2*Coordinates.Up);
				if (currentObjects.FirstOrDefault(o => o.Cell == Cell + Coordinates.Up) == null ||
					currentObjects.FirstOrDefault(o => o.Cell == Cell + Coordinates.Up) is Digger)
				{
					// A bag starting a fall from rest, with no pending delay and earth two cells
					// ahead, first waits 1600 ms.
					if (earthUnderNextCell != null && (MovementDelay.TotalMilliseconds <= 0.0) && PreviousCell.IsEmpty)
					{
						MovementDelay = TimeSpan.FromMilliseconds(1600.0);
					}
				}
			}
			currentObjects.Clear();
		}

		protected override void OnBroken(BaseAnimatedObject destroyer)
		{
			IsCollectable = true;
		}

		/// <summary>
		/// Each completed fall step adds one to the count, and movement in the same direction is
		/// then checked again.
		/// </summary>
		protected override void OnMovingCompleted()
		{
			if (MovingDirection == Coordinates.Up)
			{
				numberOfCellsInDirection++;
				CanMoveInDirection(MovingDirection);
			}
		}

		protected override void OnStateChanged(string propertyName)
		{
			base.OnStateChanged(propertyName);
			if (IsBroken)
			{
				Animator.PlayEffect(GameSettings.GoldBrokenSound, false);
			}
		}

		/// <summary>
		/// Sideways moves are never blocked by earth. A bag resting on earth breaks it when it has
		/// fallen more than one cell, shares its cell with a digger, or on an even random chance,
		/// and stays blocked either way. For example, after falling 2 cells the earth always
		/// breaks.
		/// </summary>
		private bool IsBlockedByEarth(Coordinates movingDirection, Earth earth)
		{
			var isBlocked = movingDirection != Coordinates.Left && movingDirection != Coordinates.Right &&
					   IsOnTopOfObject(earth);
			if (isBlocked)
			{
				var digger = GameModel.AllAnimatedObjects.OfType<Digger>().
					FirstOrDefault(dig => dig.Cell == Cell);
				if (numberOfCellsInDirection > 1 || (digger != null) || rnd.NextDouble() < 0.5)
				{
					earth.Break(this);
					return isBlocked;
				}
				if (numberOfCellsInDirection != 0)
				{
					numberOfCellsInDirection = 0;
				}
			}
			return isBlocked;
		}

		/// <summary>
		/// Broken gold never blocks. Intact gold blocks a sideways move only if TryPushGold fails,
		/// and never blocks vertical movement.
		/// </summary>
		private bool IsBlockedByGold(Coordinates movingDirection, Gold gold)
		{
			var isBlocked = !gold.IsBroken;
			if (isBlocked)
			{
				if (movingDirection == Coordinates.Left || movingDirection == Coordinates.Right)
				{
					isBlocked = !((GameFieldModel)GameModel).TryPushGold(gold, movingDirection);
				}
				else
				{
					isBlocked = false;
				}
			}
			return isBlocked;
		}
	}
}
