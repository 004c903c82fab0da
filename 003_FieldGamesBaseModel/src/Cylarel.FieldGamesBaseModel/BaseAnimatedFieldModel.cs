using System.Linq;

namespace Cylarel.FieldGamesBaseModel
{
    /// <summary>
    /// An animated model with a field of selectable cells.
    /// </summary>
    public abstract class BaseAnimatedFieldModel : BaseFieldModel
    {
        #region Protected Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseAnimatedFieldModel"/> class.
        /// </summary>
        protected BaseAnimatedFieldModel()
        {
            UseDeferredGameOverEvent = true;
        }

        #endregion Protected Constructors

        #region Protected Methods

        /// <summary>
        /// Invoked when game field is loading from store string.
        /// </summary>
        protected override void OnGameFieldLoading()
        {
            // Objects from the previous field must not survive into the loaded one.
            AnimatedObjects.Clear();
        }

        /// <summary>
        /// Perform the updating process.
        /// </summary>
        protected override void UpdateOverride(AnimationTimingInformation timing)
        {
            CleanDestroyedObjects();

            foreach (var animatable in AllObjects)
            {
                animatable.IsAlive(timing.ElapsedTime);
            }

            CleanDestroyedObjects();

            // ToList takes a snapshot, so both loops work on the same set even if the collection
            // changes while they run.
            var movingObjects = AllAnimatedObjects.OfType<BaseMovingObject>().ToList();

            // Every direction is validated before any object moves, so each check sees positions
            // from before this update.
            foreach (var movingObject in movingObjects)
            {
                movingObject.ValidateMovementDirection();
            }

            foreach (var movingObject in movingObjects)
            {
                movingObject.UpdatePosition(timing.ElapsedTime);
            }

            // New objects are materialized only after cleanup, so they skip this update's
            // aliveness and movement passes.
            CleanDestroyedObjects();
            MaterializeNewObjects();
        }

        #endregion Protected Methods
    }
}
