/*
 * Moves a free object over a unit field by summing named, animated forces. ApplyForce only queues
 * a force by source name; each UpdatePosition call first moves the queued forces into the active
 * set, then advances each force's animation. Each force adds acceleration times direction both to
 * its own recorded velocity and to the object's Velocity, and finished forces are dropped. The
 * position advances by the average of the old and new velocity and is clamped to the 0..1 square.
 * Removing a force takes back everything it added to Velocity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Cylarel.FieldGamesBaseModel.Animation;
using System.Runtime.CompilerServices;

namespace Cylarel.FieldGamesBaseModel {
    public class FreeAnimatedObject : BaseAnimatedObject {

        public Vector2 Velocity { get; protected set; }
        /// <summary>
        /// Active forces keyed by source name; each entry keeps the velocity it has contributed, so
        /// RemoveForce can subtract it again.
        /// </summary>
        private readonly Dictionary<string, ForceVectorDescription> forceVectors =
           new Dictionary<string, ForceVectorDescription>();
        /// <summary>
        /// Forces queued by ApplyForce until the next UpdatePosition; a second call for the same
        /// source before then replaces the first.
        /// </summary>
        private readonly Dictionary<string, ForceVectorDescription> forcesToApplyOnNextIteration =
           new Dictionary<string, ForceVectorDescription>();

        public FreeAnimatedObject(string name, BaseAnimatedGameModel field, IObjectAnimator animator)
            : base(name, field, animator) {
            this.Velocity = Vector2.Zero;
        }
        public void ApplyForce(string sourceName, Vector2 direction, DoubleAnimation animation) {
            this.forcesToApplyOnNextIteration[sourceName] = new ForceVectorDescription(sourceName, direction, animation);
        }

        public void DetectCollisions() {
            foreach (var otherObject in GameModel.AllObjects) {
                // Only other free objects are tested, with a tolerance of 0.1 passed to
                // IntersectWith.
                if (otherObject != this && otherObject is FreeAnimatedObject && this.IntersectWith(otherObject,0.1)) {
                    this.UpdateScoreAndDestroyObject(otherObject);
                    this.Break(otherObject);
                }
            }
        }

        public override bool IntersectWith(BaseAnimatedObject otherObject, double toleranceLevel) {
            var result = false;
            if (Animator != null) {
                result = this.Animator.IntersectWith(otherObject.Animator, toleranceLevel);    
            }
            else {
                // Without an animator, plain rectangle overlap is used and toleranceLevel has no
                // effect.
                result = new Rect(this.Position, this.Size).IntersectsWith(new Rect(otherObject.Position, otherObject.Size));
            }

            return result;
        }
        public bool IsForceApplied(string sourceName) {
            return this.forceVectors.ContainsKey(sourceName) || this.forcesToApplyOnNextIteration.ContainsKey(sourceName);
        }

        public void RemoveForce(string sourceName) {
            if (this.forceVectors.TryGetValue(sourceName, out var curForceVectorDescription)) {
                // Example: a force that has added 0.02 over earlier updates and 0.01 in this one
                // subtracts 0.03 here; UpdatePosition then adds back its 0.01 through the force
                // sum, so none of its contribution remains.
                this.Velocity -= curForceVectorDescription.Velocity;
                curForceVectorDescription.Animation.Stop();
                this.forceVectors.Remove(sourceName);
            }
            else if (this.forcesToApplyOnNextIteration.ContainsKey(sourceName)) {
                this.forcesToApplyOnNextIteration.Remove(sourceName);
            }
        }
        public void UpdatePosition(TimeSpan elapsedTime, FrameCounter frameCounter) {
            this.ApplyForces(elapsedTime, frameCounter);
            var localForceSum = Vector2.Zero;
            var forceIdsToRemove = new List<string>();
            foreach (var curForceVectorDescription in forceVectors.Values) {
                if (curForceVectorDescription.Animation.CurrentState != ClockState.Active && !curForceVectorDescription.Animation.IsCompleted) {
                     curForceVectorDescription.Animation.Begin();
                }
                curForceVectorDescription.Animation.Progress(elapsedTime, frameCounter);

                // A null acceleration counts as zero, so such a force adds nothing in this update.
                var forceVector = (float)curForceVectorDescription.Acceleration.GetValueOrDefault() * curForceVectorDescription.Direction;
                curForceVectorDescription.Velocity += forceVector;
                localForceSum += forceVector;

                // A force whose animation holds its end value stays active and keeps adding its
                // final acceleration on every update.
                if (curForceVectorDescription.Animation.IsCompleted && curForceVectorDescription.Animation.FillBehavior != FillBehavior.HoldEnd) {
                    forceIdsToRemove.Add(curForceVectorDescription.SourceName);
                }
            }
            // Finished forces are removed only after the loop, because RemoveForce changes the
            // dictionary being enumerated.
            foreach (var curForceId in forceIdsToRemove) {
                this.RemoveForce(curForceId);
            }

            var velocityPrev = this.Velocity;
            this.Velocity += localForceSum;
            // The new position uses the average of the previous and new velocity; each call is one
            // step, since elapsedTime only drives the animations.
            var newPosition = this.Position + 0.5f * (this.Velocity + velocityPrev);
            // Keeps the whole object inside the unit square. Example: with width 0.1, an X of 0.95
            // becomes 0.9 and an X of -0.2 becomes 0.
            newPosition = new Position(Math.Max(0, Math.Min(1-this.Size.Width, newPosition.X)),
               Math.Max(0, Math.Min(1- this.Size.Height, newPosition.Y)));
            this.Position = newPosition;

        }

        private void ApplyForceInternal(ForceVectorDescription forceToApply, TimeSpan elapsedTime, FrameCounter frameCounter) {
            if (this.forceVectors.TryGetValue(forceToApply.SourceName, out var forceVectorDescription)) {
                if (forceVectorDescription.Animation.CurrentState != ClockState.Stopped) {
                    forceVectorDescription.Animation.Progress(elapsedTime, frameCounter);
                }

                // A replacement starts from the old force's current acceleration, after that force
                // has been advanced to this update, so the change is continuous. The old entry's
                // accumulated velocity stays in Velocity.
                forceToApply.Animation.From = forceVectorDescription.Acceleration ?? forceToApply.Animation.From;
                forceVectorDescription.Animation.Stop();
            }
            this.forceVectors[forceToApply.SourceName] = forceToApply;
        }
        private void ApplyForces(TimeSpan elapsedTime, FrameCounter frameCounter) {
            foreach (var forceToApply in this.forcesToApplyOnNextIteration.Values) {
                this.ApplyForceInternal(forceToApply, elapsedTime, frameCounter);
            }
            // Emptied so that each queued force is applied exactly once.
            forcesToApplyOnNextIteration.Clear();
        }

    }
}
