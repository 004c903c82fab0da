/*
 * Hosts a game's UI: it owns the docked panels, popup windows and the animators carried by the
 * animated model's objects, and drives them every frame. Update runs a fixed sequence: deferred
 * states, layout, input, model step, animator creation, then appearance and layout passes, between
 * the Updating and Updated events. Measure sizes the Canvas, Surface and Viewport chain and every
 * renderer, and Render draws docked panels, then model objects by Z index, then popups.
 * EnumerateRenderers is the shared walk that most passes use. Model must be set before Measure,
 * Render or Update run, since each of them dereferences it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cylarel.FieldGamesBaseModel;
using Cylarel.FieldGamesBaseModel.Animation;
using Cylarel.FieldGamesCommonUI.Controls;
using Cylarel.FieldGamesCommonUI.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace Cylarel.FieldGamesCommonUI
{
    public abstract class BaseGamePanel : UIElementRenderer
    {
        readonly TouchCommandManager touchCommandManager = new TouchCommandManager();
        readonly MouseCommandManager mouseCommandManager = new MouseCommandManager();
        readonly KeyboardCommandManager keyboardCommandManager = new KeyboardCommandManager();
        /// <summary>
        /// Holds one manager per call to AddGamePadCommandManager; ProcessUserInput polls all of
        /// them in the order they were added.
        /// </summary>
        readonly List<GamePadCommandManager> gamePadCommandManagers = new List<GamePadCommandManager>();
        /// <summary>
        /// Updated fires at the very end of Update. Updating fires after deferred states and layout
        /// are applied, but before input and the model step.
        /// </summary>
        public event EventHandler<GameTime> Updated;
        public event EventHandler<GameTime> Updating;

        /// <summary>
        /// Called for each model object that has no animator, and only while the model can update
        /// and is not paused. A null return leaves the object without an animator, and it is tried
        /// again on the next such frame. It must be set by then, or CreateAnimators throws.
        /// </summary>
        public Func<BaseGamePanel, BaseAnimatedObject, IObjectAnimator> CreateAnimator { get; set; }
        /// <summary>
        /// In list order, these are drawn first in Render and subtracted from the surface in
        /// MeasureViewport.
        /// </summary>
        public List<DockedPanelRenderer> DockedPanels { get; } = new List<DockedPanelRenderer>();
        public Canvas Canvas { get; } = new Canvas();
        public ContentManager Content { get; set; }
        public FrameCounter FrameCounter { get; } = new FrameCounter();
        public GraphicsDeviceManager Graphics { get; set; }
        /// <summary>
        /// Runs right after an animator is attached to its object, so it can rely on the object's
        /// Animator being set.
        /// </summary>
        public Action<BaseGamePanel, BaseAnimatedObject> InitializeAnimator { get; set; }
        public BaseAnimatedGameModel Model { get; set; }
        /// <summary>
        /// Measured against the full canvas size and drawn after all model objects.
        /// </summary>
        public List<PopupWindow> PopupWindows { get; } = new List<PopupWindow>();
        public GameServiceContainer Services { get; set; } = new GameServiceContainer();
        /// <summary>
        /// Keyed by the name passed to PlayEffect and PlaySound; a name that is not registered is
        /// silently ignored.
        /// </summary>
        public Dictionary<string, SoundEffect> SoundEffects { get; } = new Dictionary<string, SoundEffect>();
        public Dictionary<string, Song> SoundFiles { get; } = new Dictionary<string, Song>();
        public Surface Surface { get; } = new Surface();
        public Viewport Viewport { get; } = new Viewport();

        /// <summary>
        /// Chains measurement from Canvas to Surface to Viewport. CreateAnimators later parents
        /// animators to Viewport, so their layout is relative to the area left over after the
        /// docked panels.
        /// </summary>
        protected BaseGamePanel()
        {
            Surface.MeasuredParent = Canvas;
            Viewport.MeasuredParent = Surface;
        }

        public void AddGamePadCommandManager(GamePadCommandManager commandManager)
        {
            gamePadCommandManagers.Add(commandManager);
        }

        public void AddKeyboardCommands(KeyboardCommands commands)
        {
            keyboardCommandManager.AddCommands(commands);
        }

        public override void Arrange(BaseGamePanel gamePanel, Size availableSize)
        {
            // The panel passes itself as the game panel argument rather than the one it received.
            // It arranges only top-level renderers (docked panels, popups and animators), not
            // their children.
            base.Arrange(this, availableSize);

            foreach (var element in EnumerateRenderers(false, true))
            {
                element.Arrange(this, availableSize);
            }
        }

        public override void InvalidateArrangement(bool deferred = false)
        {
            // Forwards the invalidation, with the same deferred flag, to every top-level renderer,
            // animators included.
            base.InvalidateArrangement(deferred);

            foreach (var renderer in EnumerateRenderers(false, true))
            {
                renderer.InvalidateArrangement(deferred);
            }
        }

        public override void InvalidateMeasure(bool deferred = false)
        {
            base.InvalidateMeasure(deferred);

            foreach (var renderer in EnumerateRenderers(false, true))
            {
                renderer.InvalidateMeasure(deferred);
            }
        }

        /// <summary>
        /// Requires Content to be set. The style of every renderer, nested children included, loads
        /// its own resources, and renderers with no style are skipped.
        /// </summary>
        public void LoadResources()
        {
            PlatformSpecificExtensions.LoadFont(Content);
            foreach (var element in EnumerateRenderers(true, true))
            {
                element.Style?.LoadResources(this);
            }
        }

        public override void Measure(BaseGamePanel gamePanel, Size availableSize)
        {
            // Nothing is measured until the canvas has a valid size.
            var canvasSize = Canvas.Size;
            if (canvasSize.IsValid)
            {
                foreach (var renderer in EnumerateRenderers(true, true))
                {
                    renderer.PrepareAppearance(this, canvasSize);
                }

                // These three run in this order because MeasureViewport reads the docked panels'
                // DesiredSize to carve the viewport out of the surface.
                MeasureMajorContainers();
                MeasureDockPanels();
                MeasureViewport();

                // Animators are measured against the whole canvas size, not the viewport size.
                foreach (var animator in Model.AllObjects
                    .Where(o => o.Animator != null)
                    .Select(o => o.Animator)
                    .OfType<UIElementRenderer>())
                {
                    animator.Measure(this, canvasSize);
                }

                foreach (var window in PopupWindows)
                {
                    window.Measure(this, canvasSize);
                }

                // The panel's own base measure runs only once every renderer, children included,
                // reports a valid measure; otherwise it is skipped on this pass.
                if (EnumerateRenderers(true, true).All(c => c.IsMeasureValid))
                {
                    base.Measure(this, availableSize);
                }
            }
        }

        public void PlayEffect(string soundFileName, bool loop)
        {
            SoundEffect soundEffect;
            // Plays only when the model's settings allow sound and the name is registered.
            if (Model.Settings.PlaySound && SoundEffects.TryGetValue(soundFileName, out soundEffect))
            {
                soundEffect.Play();
            }
        }

        public void PlaySound(string soundFileName, bool loop)
        {
            // Stops any song that is playing or paused before a new one is considered.
            if (MediaPlayer.State != MediaState.Stopped)
            {
                MediaPlayer.Stop();
            }

            Song song;
            if (Model.Settings.PlaySound && MediaPlayer.State != MediaState.Playing && SoundFiles.TryGetValue(soundFileName, out song))
            {
                MediaPlayer.Play(song);
                MediaPlayer.IsRepeating = loop;
            }
        }

        public override void Render(BaseGamePanel gamePanel, SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Nothing is drawn while the model cannot update or the panel cannot be rendered.
            if (Model.CanUpdate && CanBeRendered)
            {
                foreach (var dockedPanel in DockedPanels)
                {
                    dockedPanel.Render(gamePanel, spriteBatch, gameTime);
                }

                // Objects are drawn in ascending ZIndex, and OrderBy is stable, so objects with
                // equal ZIndex keep the model's order. Example: for ZIndex values 0, 0, 2, the
                // first two objects are drawn, then the batch is ended and begun once before the
                // third.
                var sortedAnimatedObjects = Model.AllObjects.OrderBy(mo => mo.ZIndex).ToList();
                var currentZIndex = sortedAnimatedObjects.Count > 0 ? sortedAnimatedObjects.Min(o => o.ZIndex) : 0;
                foreach (var animator in sortedAnimatedObjects)
                {
                    if (currentZIndex != animator.ZIndex)
                    {
                        // Ending the batch flushes everything queued so far, so a higher layer
                        // lands on top of all lower ones. This requires the caller to have begun
                        // the batch before Render.
                        spriteBatch.End();
                        currentZIndex = animator.ZIndex;
                        spriteBatch.Begin();
                    }

                    (animator.Animator as BaseAnimator)?.Render(gamePanel, spriteBatch, gameTime);
                }

                // Popups are drawn last, so they appear above every model object.
                foreach (var window in PopupWindows)
                {
                    window.Render(gamePanel, spriteBatch, gameTime);
                }
            }
        }

        /// <summary>
        /// Affects only the keyboard manager; touch, mouse and game pad input keep being processed.
        /// </summary>
        public void ResumeKeyboardCommandProcessing()
        {
            keyboardCommandManager.ResumeCommandProcessing();
        }

        public void StopBackgroundPlayer()
        {
            MediaPlayer.Stop();
        }

        public void StopEffectsPlayer()
        {

        }

        public void StopPlayers()
        {
            StopBackgroundPlayer();
            StopEffectsPlayer();
        }

        public void SuppressKeyboardCommandProcessing()
        {
            keyboardCommandManager.SuppressCommandProcessing();
        }

        public void Update(GameTime gameTime)
        {
            FrameCounter.Update(gameTime.ElapsedGameTime.TotalSeconds);
            // Deferred changes are applied to the panel and to every renderer, children and
            // animators included, before layout, so this frame's layout sees them.
            UpdateDeferredStates();

            foreach (var renderer in EnumerateRenderers(true, true))
            {
                renderer.UpdateDeferredStates();
            }

            UpdateLayout(this);
            Updating?.Invoke(this, gameTime);

            // Input is handled before the model step, so commands issued this frame take effect in
            // this step.
            ProcessUserInput();
            Model.Update(new AnimationTimingInformation()
            {
                ElapsedTime = gameTime.ElapsedGameTime,
                FrameCounter = FrameCounter,
                IsRunningSlowly = gameTime.IsRunningSlowly,
                TotalTime = gameTime.TotalGameTime
            });

            // While paused or unable to update, no animators are created and animators are left
            // out of the two passes below. Docked panels and popups still update.
            var canUpdateNow = !Model.IsPaused && Model.CanUpdate;
            if (canUpdateNow)
            {
                // Runs after the model step, so objects added during that step get animators
                // before the appearance pass.
                CreateAnimators();
            }

            // Appearance is updated on top-level renderers only, while the layout pass that
            // follows includes children.
            foreach (var renderer in EnumerateRenderers(false, canUpdateNow))
            {
                renderer.UpdateAppearance(this, gameTime.ElapsedGameTime);
            }

            foreach (var element in EnumerateRenderers(true, canUpdateNow))
            {
                element.UpdateLayout(this);
            }

            Updated?.Invoke(this, gameTime);
        }

        /// <summary>
        /// Hit-tests visible top-level controls, highest style ZIndex first, with a missing style
        /// counting as 0. Returns the first clickable region containing the point, or null when
        /// none does.
        /// </summary>
        internal ClickableRegion GetRegionByLocation(Vector2 location)
        {
            return EnumerateRenderers(false, true)
                .OfType<ControlRenderer>()
                .Where(ctrl => ctrl.Visibility == Visibility.Visible)
                .OrderByDescending(ctrl => ctrl.Style?.ZIndex ?? 0)
                .SelectMany(r => r.GetClickableRegions())
                .FirstOrDefault(r => r.Contains(location));
        }

        /// <summary>
        /// Yields docked panels, popups and, when asked, each model object's animator that is a
        /// UIElementRenderer. Union drops duplicates, so a renderer found in more than one source
        /// appears once. The sequence is lazy and rebuilt on each enumeration, so each pass sees
        /// the lists as they are at that moment.
        /// </summary>
        protected IEnumerable<UIElementRenderer> EnumerateRenderers(bool includeChildren, bool includeAnimators = true)
        {
            IEnumerable<UIElementRenderer> renderers = DockedPanels
                .Union(PopupWindows.Cast<UIElementRenderer>());
            if (includeAnimators)
            {
                renderers = renderers
                    .Union(Model.AllObjects
                      .Where(o => o.Animator != null)
                      .Select(o => o.Animator)
                      .OfType<UIElementRenderer>());
            }

            foreach (var renderer in renderers)
            {
                if (includeChildren)
                {
                    // A breadth-first walk: each top-level renderer comes first, followed by its
                    // ControlRenderer descendants level by level.
                    var elementsQueue = new Queue<UIElementRenderer>();
                    elementsQueue.Enqueue(renderer);
                    while (elementsQueue.Count > 0)
                    {
                        var current = elementsQueue.Dequeue();
                        yield return current;

                        if (current is ControlRenderer ctrlRenderer)
                        {
                            foreach (var child in ctrlRenderer.Children)
                            {
                                elementsQueue.Enqueue(child);
                            }
                        }
                    }
                }
                else
                {
                    yield return renderer;
                }
            }
        }

        /// <summary>
        /// Hook for subclasses that runs after MeasureMajorContainers and before MeasureViewport;
        /// it does nothing here.
        /// </summary>
        protected virtual void MeasureDockPanels()
        {

        }

        /// <summary>
        /// Hook for subclasses; it runs first among the three measure steps and does nothing here.
        /// </summary>
        protected virtual void MeasureMajorContainers()
        {

        }

        /// <summary>
        /// Left and right panel widths reduce the viewport's width, and top and bottom panel
        /// heights reduce its height, but only left and top panels move its origin. Example: a
        /// surface of 800x600 with a 100-wide left panel, a 50-wide right panel and a 40-high top
        /// panel gives a 650x560 viewport at (100, 40). Panels with any other Dock value are
        /// ignored.
        /// </summary>
        protected virtual void MeasureViewport()
        {
            var desiredOffset = Vector2.Zero;
            var desiredReducedSize = Vector2.Zero;
            foreach (var dockedPanel in DockedPanels)
            {
                if (dockedPanel.Style.Dock == Dock.Left || dockedPanel.Style.Dock == Dock.Right)
                {
                    if (dockedPanel.Style.Dock == Dock.Left)
                    {
                        desiredOffset.X += dockedPanel.DesiredSize.Width;
                    }

                    desiredReducedSize.X += dockedPanel.DesiredSize.Width;
                }
                else if (dockedPanel.Style.Dock == Dock.Top || dockedPanel.Style.Dock == Dock.Bottom)
                {
                    if (dockedPanel.Style.Dock == Dock.Top)
                    {
                        desiredOffset.Y += dockedPanel.DesiredSize.Height;
                    }

                    desiredReducedSize.Y += dockedPanel.DesiredSize.Height;
                }
            }

            Viewport.DesiredSize = (Surface.DesiredSize.ToVector2() - desiredReducedSize).ToSize();
            Viewport.DesiredLocation = desiredOffset;
        }

        void CreateAnimators()
        {
            // Both delegates are checked before any object is visited, so a missing one throws
            // even when every object already has an animator.
            if (CreateAnimator == null)
            {
                throw new ArgumentNullException(nameof(CreateAnimator), $"{nameof(CreateAnimator)} can't be null");
            }

            if (InitializeAnimator == null)
            {
                throw new ArgumentNullException(nameof(InitializeAnimator), $"{nameof(InitializeAnimator)} can't be null");
            }

            foreach (var element in Model.AllObjects.Where(o => o.Animator == null))
            {
                var animator = CreateAnimator(this, element);
                if (animator != null)
                {
                    // Animators that take part in measurement are placed under the viewport, so
                    // their layout is relative to it.
                    if (animator is MeasuredObject measuredObject)
                    {
                        measuredObject.MeasuredParent = Viewport;
                    }

                    // The animator is attached before InitializeAnimator runs.
                    element.Animator = animator;
                    InitializeAnimator(this, element);
                }
            }
        }

        void ProcessUserInput()
        {
            // Touch and mouse managers receive the panel, while keyboard and game pad managers
            // receive only the model. They are processed in this fixed order each frame.
            touchCommandManager.ProcessState(this);
            mouseCommandManager.ProcessState(this);
            keyboardCommandManager.ProcessState(Model);
            foreach (var manager in gamePadCommandManagers)
            {
                manager.ProcessState(Model);
            }
        }
    }
}
