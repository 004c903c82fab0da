/*
 * Describes one force on a free object: a unit direction, a velocity and an acceleration that its
 * DoubleAnimation writes as it runs.
 */
using System;
using System.Numerics;
using Cylarel.FieldGamesBaseModel.Animation;

namespace Cylarel.FieldGamesBaseModel
{
  public class ForceVectorDescription
  {
    #region Constants

    /// <summary>
    /// Имя источника силы тяжести
    /// </summary>
    public const string GravityForce = "GravityForce";

    #endregion

    public ForceVectorDescription(string sourceName, Vector2 direction, DoubleAnimation animation)
    {
      SourceName = sourceName;
      // Only the direction is kept, not its length; a zero vector normalizes to NaN components.
      Direction = Vector2.Normalize(direction);
      Animation = animation;

      // Acceleration follows the animation's current value, not a fixed number.
      Animation.SetValueAction = value => Acceleration = value;
    }

    public double? Acceleration { get; set; }
    public DoubleAnimation Animation { get; private set; }
    public Vector2 Direction { get; private set; }
    public string SourceName { get; private set; }
    public Vector2 Velocity { get; set; }
  }
}
