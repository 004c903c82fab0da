/*
 * Animates and draws a Spine skeleton in a game panel and detects collisions between skeletons
 * through their bounding-box attachments. SpineObjectResources loads the atlas and skeleton data
 * from Android assets. SetupAnimation builds a Skeleton and AnimationState from that data, and
 * must run before Measure, Render or UpdatePosition touch them. Measure sets a scale that fits the
 * skeleton's larger data dimension into a cell or the object's level size. Render advances the
 * animation by frame time, centres the skeleton on DestinationRect, draws it with a screen-space
 * projection and refreshes the bounds that IntersectWith tests. SpineObjectIntersection carries
 * both animators and the hit bounding boxes to OnIntersect.
 */
using System;
using System.IO;
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Cylarel.FieldGamesBaseModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Spine;
using Math = System.Math;

namespace Cylarel.FieldGamesCommonUI
{
    public class SpineObjectAnimator : BaseAnimator
    {
        private readonly SkeletonRenderer skeletonRenderer;
        /// <summary>
        /// World-space bounding-box polygons of the current pose, refreshed in Render and
        /// UpdatePosition; intersection tests use whatever was computed last.
        /// </summary>
        private readonly SkeletonBounds bounds = new SkeletonBounds();
        /// <summary>
        /// Stays at one until Measure runs, so a skeleton rendered before measuring draws at its
        /// data size.
        /// </summary>
        private Vector2 dimensionScale = Vector2.One;
        private bool disposedValue;

        public SpineObjectAnimator(BaseGamePanel gamePanel, Effect spineEffect)
        {
            this.skeletonRenderer = new SkeletonRenderer(gamePanel.Graphics.GraphicsDevice)
                                        {
                                            PremultipliedAlpha = false,
                                            Effect = spineEffect
                                        };
        }

        public AnimationState AnimationState { get; private set; }

        public override MeasuredObject MeasuredParent { get; internal set; }

        public Skeleton Skeleton { get; private set; }

        /// <summary>
        /// Identity by default. Subclasses can override it to add rotation, extra scale and an
        /// offset on top of the measured scale and the rectangle centre.
        /// </summary>
        public virtual Transformation Transform => Transformation.Identity;

        public override void Dispose()
        {
            base.Dispose();
            Dispose(true);
        }

        /// <summary>
        /// A MovingObjectAnimator is tested by rectangles with the tolerance. Another Spine
        /// animator is tested by polygons, and the tolerance is not used. Any other type yields
        /// false.
        /// </summary>
        public override bool IntersectWith(IObjectAnimator otherObject, double toleranceLevel)
        {
            var intersect = false;

            if (otherObject is MovingObjectAnimator animator)
            {
                intersect = DestinationRect.IntersectWith(animator.DestinationRect, toleranceLevel);
            }
            else if (otherObject is SpineObjectAnimator spineObjectAnimator)
            {
                intersect = Intersect(spineObjectAnimator);
            }

            return intersect;
        }

        public override void Measure(BaseGamePanel gamePanel, Size availableSize)
        {
            AnimationMeasure.Measure(gamePanel);

            // The same divisor is used on both axes. For example, data 200x100 in a 50x40 cell
            // gives scale (0.25, 0.2), so the skeleton draws at 50x20.
            var objectSize = Math.Max(Skeleton.Data.Width, Skeleton.Data.Height);

            if (gamePanel is GameFieldPanel gameField)
            {
                dimensionScale = new Vector2(gameField.CellSize.Width / objectSize, gameField.CellSize.Height / objectSize);
                DesiredSize = gameField.RelativeCellSize;
            }
            else if (AnimationMeasure is FreeAnimatorMeasure levelMeasure)
            {
                // A temporary MeasuredObject converts the object's relative size into an absolute
                // size for the level.
                var unscaledSize = new MeasuredObject { DesiredSize = new Size(AnimatedObject.Size.Width, AnimatedObject.Size.Height) };
                var size = unscaledSize.GetAbsoluteSize(levelMeasure.LevelSize);
                dimensionScale = new Vector2(size.Width / objectSize, size.Height / objectSize);
                DesiredSize = new Size(AnimatedObject.Size.Width, AnimatedObject.Size.Height);
            }

            // The base measure runs last, after DesiredSize has been set here.
            base.Measure(gamePanel, availableSize);
        }

        public virtual void OnIntersect(SpineObjectIntersection intersection)
        {
        }

        public override void Render(BaseGamePanel gamePanel, SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (!CanBeRendered)
            {
                return;
            }

            // Animation time advances only through Render, so an animator that is not rendered
            // stays frozen.
            AnimationState.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            AnimationState.Apply(Skeleton);

            var rect = DestinationRect;
            // The root rotation, scale and position are overwritten every frame, so values set
            // elsewhere do not persist past the next render.
            Skeleton.RootBone.Rotation = Transform.Rotation;
            Skeleton.ScaleX = dimensionScale.X * Transform.Scale.X;
            Skeleton.ScaleY = dimensionScale.Y * Transform.Scale.Y;
            Skeleton.X = rect.Center.X + Transform.Offset.X;
            Skeleton.Y = rect.Center.Y + Transform.Offset.Y;
            Skeleton.UpdateWorldTransform();

            // The projection maps viewport pixels with the origin at the top-left and y pointing
            // down. A custom effect must expose a parameter named Projection.
            if (skeletonRenderer.Effect is BasicEffect)
            {
                ((BasicEffect)skeletonRenderer.Effect).Projection =
                    Matrix.CreateOrthographicOffCenter(0, gamePanel.Graphics.GraphicsDevice.Viewport.Width, gamePanel.Graphics.GraphicsDevice.Viewport.Height, 0, 1, 0);
            }
            else
            {
                skeletonRenderer.Effect.Parameters["Projection"].SetValue(Matrix.CreateOrthographicOffCenter(0,
                                                                                    gamePanel.Graphics.GraphicsDevice.Viewport.Width,
                                                                                    gamePanel.Graphics.GraphicsDevice.Viewport.Height,
                                                                                    0,
                                                                                    1,
                                                                                    0));
            }

            skeletonRenderer.Begin();
            skeletonRenderer.Draw(Skeleton);
            skeletonRenderer.End();

            // The bounds are updated after drawing, so later collision checks see this frame's
            // pose.
            bounds.Update(Skeleton, true);

            PlaySound(gamePanel);
        }

        /// <summary>
        /// Each call builds a fresh skeleton and animation state from the shared data.
        /// SetupAnimationParameters lets subclasses set initial animations before the first world
        /// transform.
        /// </summary>
        public void SetupAnimation(SpineObjectResources resources)
        {
            Skeleton = new Skeleton(resources.SkeletonData);
            var stateData = new AnimationStateData(Skeleton.Data);
            AnimationState = new AnimationState(stateData);
            SetupAnimationParameters();
            Skeleton.UpdateWorldTransform();
        }

        public override void UpdateAnimationSettings(object updateParameters)
        {

        }


        public override void UpdateAppearance(BaseGamePanel gamePanel, TimeSpan elapsedTime)
        {

        }

        /// <summary>
        /// Only free objects repeat the pose steps of Render, without advancing the animation or
        /// drawing. This keeps the collision bounds in step with movement.
        /// </summary>
        public override void UpdatePosition()
        {
            if (AnimatedObject is FreeAnimatedObject freeObject)
            {
                var rect = DestinationRect;
                Skeleton.RootBone.Rotation = Transform.Rotation;
                Skeleton.ScaleX = dimensionScale.X * Transform.Scale.X;
                Skeleton.ScaleY = dimensionScale.Y * Transform.Scale.Y;
                Skeleton.X = rect.Center.X + Transform.Offset.X;
                Skeleton.Y = rect.Center.Y + Transform.Offset.Y;
                Skeleton.UpdateWorldTransform();
                bounds.Update(Skeleton, true);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Guarded so repeated calls are no-ops; it only drops references.
            if (!disposedValue)
            {
                MeasuredParent = null;
                AnimatedObject = null;
                Skeleton = null;
                AnimationState = null;

                disposedValue = true;
            }
        }

        protected virtual void SetupAnimationParameters()
        {
            
        }

        /// <summary>
        /// A quick box test runs first. Then each edge of the other skeleton's polygons is tested
        /// against this skeleton's polygons, and the first hit stops the search.
        /// </summary>
        private bool Intersect(SpineObjectAnimator spineObjectAnimator)
        {
            var intersect = bounds.AabbIntersectsSkeleton(spineObjectAnimator.bounds);

            if (intersect)
            {
                BoundingBoxAttachment first = null;
                BoundingBoxAttachment second = null;

                for (var i = 0; i < spineObjectAnimator.bounds.Polygons.Count; i++)
                {
                    var polygon = spineObjectAnimator.bounds.Polygons.Items[i];

                    // Vertices hold x,y pairs and Count counts floats; the last edge wraps to the
                    // first vertex. For a triangle (Count 6), the edges start at j = 0, 2 and 4,
                    // and the edge at 4 joins vertex 2 to vertex 0.
                    for (var j = 0; j < polygon.Count - 1; j += 2)
                    {
                        var x = polygon.Vertices[j];
                        var y = polygon.Vertices[j + 1];
                        var x2 = j < polygon.Count - 2 ? polygon.Vertices[j + 2] : polygon.Vertices[0];
                        var y2 = j < polygon.Count - 2 ? polygon.Vertices[j + 3] : polygon.Vertices[1];

                        first = bounds.IntersectsSegment(x, y, x2, y2);

                        if (first != null)
                        {
                            break;
                        }
                    }

                    if (first != null)
                    {
                        // Polygons and BoundingBoxes share indices, so i gives the other
                        // skeleton's box that holds the crossing edge.
                        second = spineObjectAnimator.bounds.BoundingBoxes.Items[i];
                        break;
                    }
                }

                // Overrides the box result, so overlapping boxes without a crossing edge report no
                // intersection.
                intersect = first != null;

                if (intersect)
                {
                    var intersection = new SpineObjectIntersection();
                    intersection.Animators[SpineObjectIntersection.First] = this;
                    intersection.Animators[SpineObjectIntersection.Second] = spineObjectAnimator;
                    intersection.BoundingBoxes[SpineObjectIntersection.First] = first;
                    intersection.BoundingBoxes[SpineObjectIntersection.Second] = second;
                    // Both animators receive the same intersection object, this one first.
                    OnIntersect(intersection);
                    spineObjectAnimator.OnIntersect(intersection);
                }
            }

            return intersect;
        }
    }

    /// <summary>
    /// Must be loaded before SetupAnimation reads SkeletonData.
    /// </summary>
    public class SpineObjectResources
    {
        private const string AtlasExtension = ".atlas";
        private const string SkeletonBinaryExtension = ".skel";
        private const string SkeletonJsonExtension = ".json";

        private readonly string assetsFolder;
        private readonly string atlasName;
        private readonly string skeletonName;
        private readonly bool binaryData;

        public SpineObjectResources(string assetsFolder, string atlasName, string skeletonName, bool binaryData)
        {
            this.assetsFolder = assetsFolder;
            this.atlasName = atlasName;
            this.skeletonName = skeletonName;
            this.binaryData = binaryData;
        }

        public Atlas Atlas { get; private set; }

        public SkeletonData SkeletonData { get; private set; }

        public void Load(BaseGamePanel gamePanel, ContentManager content, float scale)
        {
            // Names get their extensions appended, so folder "anim" and atlas "hero" open
            // "anim/hero.atlas" from the Android assets.
            var atlasPath = Path.Combine(this.assetsFolder, this.atlasName) + AtlasExtension;

            using (var reader = new StreamReader(global::Android.App.Application.Context.Assets.Open(atlasPath)))
            {
                this.Atlas = new Atlas(reader, this.assetsFolder, new XnaTextureLoader(gamePanel.Graphics.GraphicsDevice, content));
            }

            var skeletonPath = Path.Combine(this.assetsFolder, this.skeletonName) + (this.binaryData ? SkeletonBinaryExtension : SkeletonJsonExtension);

            if (this.binaryData)
            {
                // The scale is applied to the skeleton data as it is read, not per frame.
                SkeletonBinary skeletonBinary = new SkeletonBinary(this.Atlas) { Scale = scale };
                using (var stream = global::Android.App.Application.Context.Assets.Open(skeletonPath))
                {
                    this.SkeletonData = skeletonBinary.ReadSkeletonData(stream);
                }
            }
            else
            {
                SkeletonJson skeletonJson = new SkeletonJson(this.Atlas) { Scale = scale };
                using (var reader = new StreamReader(global::Android.App.Application.Context.Assets.Open(skeletonPath)))
                {
                    this.SkeletonData = skeletonJson.ReadSkeletonData(reader);
                }
            }
        }
    }

    public class SpineObjectIntersection
    {
        /// <summary>
        /// Indices into both arrays: slot 0 is the animator that ran the test and its hit box, slot
        /// 1 the other animator and its box.
        /// </summary>
        public const int First = 0;
        public const int Second = 1;

        public SpineObjectAnimator[] Animators { get; } = new SpineObjectAnimator[2];

        public BoundingBoxAttachment[] BoundingBoxes { get; } = new BoundingBoxAttachment[2];
    }
}
