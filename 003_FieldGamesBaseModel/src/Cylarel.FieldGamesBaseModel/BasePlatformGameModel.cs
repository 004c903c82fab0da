/*
 * Runs one frame of a platform game: removes destroyed objects, calls IsAlive on each object with
 * the elapsed time, moves free objects, then updates animators, detects collisions, adds new
 * objects and records whether the level is done. CleanDestroyedObjects runs between phases so
 * later phases skip objects removed earlier.
 */
using System.Linq;

namespace Cylarel.FieldGamesBaseModel
{
  /// <summary>
  /// Класс, моделирующий игру, основанную на платформах
  /// </summary>
  public abstract class BasePlatformGameModel : BaseAnimatedGameModel
  {
    /// <summary>
    /// Сила тяжести. 
    /// </summary>
    public double GravityForce { get; set; } = 0.0016;

    protected override void UpdateOverride(AnimationTimingInformation timing)
    {
      CleanDestroyedObjects();

      foreach (var obj in AllObjects)
      {
        obj.IsAlive(timing.ElapsedTime);
      }
      CleanDestroyedObjects();

      // Snapshot so the move and collision loops iterate the same objects.
      var freeObjects = AllAnimatedObjects.OfType<FreeAnimatedObject>().ToList();

      // Перемещение объектов
      foreach (var obj in freeObjects)
      {
        obj.UpdatePosition(timing.ElapsedTime, timing.FrameCounter);
      }
      foreach (var obj in AllObjects)
      {
        obj.Animator?.UpdatePosition();
      }

      foreach (var obj in freeObjects)
      {
        obj.DetectCollisions();
      }
      CleanDestroyedObjects();

      MaterializeNewObjects();

      ProcessLevelCompleted = IsLevelCompleted;
    }
  }
}
