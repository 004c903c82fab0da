/*
 * Base for renderers arranged as a tree: each control holds child controls and clickable regions,
 * and the collection-change handlers keep each child's Parent and each region's Owner pointing at
 * this control. Layout runs in two passes: Measure visits children before this control's own base
 * measure, and Arrange turns the relative DesiredSize into pixels, places the control against its
 * parent, refreshes the regions and only then arranges children, which read the parent's final
 * Size and Location. Render, UpdateAppearance and the invalidate methods recurse over Children
 * while holding a lock on that collection. GetClickableRegions flattens the tree's regions for
 * hit-testing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Cylarel.FieldGamesBaseModel;
using Cylarel.FieldGamesCommonUI.Controls.Decomposition;
using Cylarel.FieldGamesCommonUI.Media;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cylarel.FieldGamesCommonUI.Controls
{
    public abstract class ControlRenderer : UIElementRenderer
    {
        /// <summary>
        /// Texture for the optional frame; rebuilt on every frame render and disposed either then
        /// or in Dispose.
        /// </summary>
        private Texture2D frameTexture;

        protected ControlRenderer()
        {
            // Subscribed here so items added at any later time, including by derived constructors,
            // get their Parent or Owner set.
            Children.CollectionChanged += Children_CollectionChanged;
            ClickableRegions.CollectionChanged += ClickableRegions_CollectionChanged;
        }

        public ObservableCollection<ControlRenderer> Children { get; } = new ObservableCollection<ControlRenderer>();

        public ObservableCollection<ClickableRegion> ClickableRegions { get; } = new ObservableCollection<ClickableRegion>();

        /// <summary>
        /// When null, UpdateLocation keeps the position from DesiredLocation; otherwise the chosen
        /// alignment overrides it on this axis, and VerticalAlignment does the same vertically.
        /// </summary>
        public HorizontalAlignment? HorizontalAlignment { get; set; }

        public override MeasuredObject MeasuredParent => Parent;

        public bool RenderFrame { get; set; }

        public Media.Brush RenderFrameBackground { get; set; }

        public bool ShowClickableRegions { get; set; }

        /// <summary>
        /// Hides the base property with a typed view; the getter casts, so a base Style of another
        /// type throws InvalidCastException.
        /// </summary>
        public new ControlStyle Style
        {
            get
            {
                return (ControlStyle)base.Style;
            }
            set
            {
                base.Style = value;
            }
        }

        public VerticalAlignment? VerticalAlignment { get; set; }

        internal HorizontalAlignment? HorizontalAlignmentInternal { get; set; }

        internal VerticalAlignment? VerticalAlignmentInternal { get; set; }

        /// <summary>
        /// Nothing is placed unless measurement succeeded and DesiredSize is non-empty.
        /// </summary>
        public override void Arrange(BaseGamePanel gamePanel, Size availableSize)
        {
            base.Arrange(gamePanel, availableSize);

            lock (Children)
            {
                if (IsMeasureValid)
                {
                    if (!DesiredSize.IsEmpty)
                    {
                        // DesiredSize is a fraction of the available size: 0.5×0.25 of 800×600
                        // gives 400×150.
                        Size = new Size(DesiredSize.Width * availableSize.Width, DesiredSize.Height * availableSize.Height);                        
                        // Must follow the Size assignment, since centre, right and bottom
                        // alignment read Size. UpdateLocation may still change Size for Stretch,
                        // so the regions are refreshed after it.
                        UpdateLocation(gamePanel, availableSize);
                        UpdateClickableRegions();

                        // Children go last because their UpdateLocation reads this control's final
                        // Size and Location.
                        foreach (var child in Children)
                        {
                            child.Arrange(gamePanel, availableSize);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handlers are detached before the collections are cleared, so Clear does not run them;
        /// the Owner links are released by hand instead.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            Children.CollectionChanged -= Children_CollectionChanged;
            foreach (var item in Children)
            {
                item.Dispose();
            }

            Children.Clear();

            ClickableRegions.CollectionChanged -= ClickableRegions_CollectionChanged;
            foreach (var item in ClickableRegions)
            {
                item.Owner = null;
            }
            ClickableRegions.Clear();

            frameTexture?.Dispose();
            Parent = null;
        }

        /// <summary>
        /// Yields regions in post-order, so a control's children's regions come before its own.
        /// Children are pushed in ascending ZIndex, so the highest-ZIndex child is popped and
        /// drained first, and the sequence runs from topmost to bottom-most. Visibility is tested
        /// on this control only; descendants are yielded whatever their own Visibility.
        /// </summary>
        public IEnumerable<ClickableRegion> GetClickableRegions()
        {
            if (Visibility == Visibility.Visible)
            {
                var visited = new HashSet<ControlRenderer>();
                var stack = new Stack<ControlRenderer>();
                stack.Push(this);

                while (stack.Count > 0)
                {
                    var current = stack.Peek();
                    // A control with children is expanded the first time it is seen and marked
                    // visited. The second time it reaches the top of the stack its subtree is
                    // done, so it is popped and its regions are yielded.
                    if (!visited.Contains(current) && current.Children.Count > 0)
                    {
                        foreach (var child in current.Children.OrderBy(child => child.Style?.ZIndex ?? 0))
                        {
                            stack.Push(child);
                        }
                        visited.Add(current);
                    }
                    else
                    {
                        stack.Pop();
                        foreach (var clickableRegion in current.ClickableRegions)
                        {
                            yield return clickableRegion;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Forwards the same deferred flag to every descendant.
        /// </summary>
        public override void InvalidateArrangement(bool deferred = false)
        {
            base.InvalidateArrangement(deferred);

            lock (Children)
            {
                foreach (var child in Children)
                {
                    child.InvalidateArrangement(deferred);
                }
            }
        }

        public override void InvalidateMeasure(bool deferred = false)
        {
            base.InvalidateMeasure(deferred);

            lock (Children)
            {
                foreach (var child in Children)
                {
                    child.InvalidateMeasure(deferred);
                }
            }
        }

        /// <summary>
        /// Children are measured first. This control's base measure runs only when every child
        /// ended valid and its own DesiredSize is valid, so one failed child leaves the parent
        /// unmeasured too.
        /// </summary>
        public override void Measure(BaseGamePanel gamePanel, Size availableSize)
        {
            lock (Children)
            {
                if (Children.Count > 0)
                {
                    foreach (var child in Children)
                    {
                        child.Measure(gamePanel, availableSize);
                    }
                    if (Children.All(c => c.IsMeasureValid) && DesiredSize.IsValid)
                    {
                        base.Measure(gamePanel, availableSize);
                    }
                }
                else
                {
                    if (DesiredSize.IsValid)
                    {
                        base.Measure(gamePanel, availableSize);
                    }
                }
            }
        }

        /// <summary>
        /// Children are drawn before this control's region markers and frame, so the frame is
        /// issued after them in SpriteBatch call order.
        /// </summary>
        public override void Render(BaseGamePanel gamePanel, SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (CanBeRendered)
            {
                lock (Children)
                {
                    foreach (var child in Children)
                    {
                        child.Render(gamePanel, spriteBatch, gameTime);
                    }
                }

                RenderClickableRegions(gamePanel, spriteBatch, gameTime);

                if (RenderFrame)
                {
                    var outerRect = new Rect(Location, Size);
                    
                    // The texture is sized to the current Size each time, so a resize between
                    // frames is picked up, at the cost of a new texture every frame.
                    frameTexture?.Dispose();
                    frameTexture = Utilities.CreateRectangleTexture(gamePanel, new Rect(Vector2.Zero, outerRect.Size), 0, new RectangleStyle { Background = RenderFrameBackground });
                    spriteBatch.Draw(frameTexture, outerRect.ToRectangle(), new Microsoft.Xna.Framework.Rectangle(0, 0, frameTexture.Width, frameTexture.Height), Microsoft.Xna.Framework.Color.White);
                }
            }
        }

        public void RenderClickableRegions(BaseGamePanel gamePanel, SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Debug aid: marks each region's absolute outline points in red at 1 pixel, for
            // regions whose absolute point list is non-empty.
            if (ShowClickableRegions)
            {
                foreach (var clickableRegion in ClickableRegions)
                {
                    if (clickableRegion.AbsolutePoints.Count > 0)
                    {
                        spriteBatch.DrawPoints(clickableRegion.AbsolutePoints, Microsoft.Xna.Framework.Color.Red, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Does no work of its own and only forwards to children.
        /// </summary>
        public override void UpdateAppearance(BaseGamePanel gamePanel, TimeSpan elapsedTime)
        {
            lock (Children)
            {
                foreach (var child in Children)
                {
                    child.UpdateAppearance(gamePanel, elapsedTime);
                }
            }
        }

        /// <summary>
        /// Recomputes every region from this control's current Location and Size.
        /// </summary>
        public void UpdateClickableRegions()
        {
            foreach (var clickableRegion in ClickableRegions)
            {
                clickableRegion.ParentControlSizeChanged(this);
            }
        }

        protected void UpdateLocation(BaseGamePanel gamePanel, Size availableSize)
        {
            if (Parent != null)
            {
                // Default offset from DesiredLocation, a fraction of the available size; alignment
                // below may replace it.
                double left = DesiredLocation.X * availableSize.Width;
                double top = DesiredLocation.Y * availableSize.Height;
                // Margins are relative too and scale the same way; without a Style they are zero.
                var margin = Style != null ? new Thickness(Style.Margin.Left * availableSize.Width, Style.Margin.Top * availableSize.Height, Style.Margin.Right * availableSize.Width, Style.Margin.Bottom * availableSize.Height) : new Thickness(0, 0, 0, 0);

                if (HorizontalAlignment != null)
                {
                    switch (HorizontalAlignment)
                    {
                        case FieldGamesCommonUI.Controls.HorizontalAlignment.Left:
                            {
                                left = margin.Left;
                                break;
                            }
                        case FieldGamesCommonUI.Controls.HorizontalAlignment.Center:
                            {
                                // Centres inside the margins: with parent width 400, margins 20
                                // and 20 and width 100, left is 20 + (400 − 40 − 100) / 2 = 150.
                                left = margin.Left + (Parent.Size.Width - (margin.Left + margin.Right) - Size.Width) / 2;
                                break;
                            }
                        case FieldGamesCommonUI.Controls.HorizontalAlignment.Right:
                            {
                                left = Parent.Size.Width - Size.Width - margin.Right;
                                break;
                            }
                        case FieldGamesCommonUI.Controls.HorizontalAlignment.Stretch:
                            {
                                // Stretch changes Size as well as the offset.
                                Size = new Size(Parent.Size.Width - (margin.Left + margin.Right), Size.Height);
                                left = margin.Left;
                                break;
                            }
                    }
                }

                if (VerticalAlignment != null)
                {
                    switch (VerticalAlignment)
                    {
                        case FieldGamesCommonUI.Controls.VerticalAlignment.Top:
                            {
                                top = margin.Top;
                                break;
                            }
                        case FieldGamesCommonUI.Controls.VerticalAlignment.Center:
                            {
                                top = margin.Top + (Parent.Size.Height - (margin.Top + margin.Bottom) - Size.Height) / 2;
                                break;
                            }
                        case FieldGamesCommonUI.Controls.VerticalAlignment.Bottom:
                            {
                                top = Parent.Size.Height - Size.Height - margin.Bottom;
                                break;
                            }
                        case FieldGamesCommonUI.Controls.VerticalAlignment.Stretch:
                            {
                                Size = new Size(Size.Width, Parent.Size.Height - (margin.Top + margin.Bottom));
                                top = margin.Top;
                                break;
                            }
                    }
                }

                // Offsets are relative to the parent, so the parent must already be arranged.
                Location = new Microsoft.Xna.Framework.Vector2((float)(Parent.Location.X + left), (float)(Parent.Location.Y + top));
            }
            else
            {
                // El "elemento padre" es directamente el Canvas subyacente
                if (this is PopupWindow)
                {
                    // Popup windows are placed from the canvas, and other root controls from the
                    // surface; both add the control's own absolute location for the available
                    // size.
                    Location = gamePanel.Canvas.GetAbsoluteLocation(gamePanel.Canvas.Size) + GetAbsoluteLocation(availableSize);
                }
                else
                {
                    Location = gamePanel.Surface.GetAbsoluteLocation(gamePanel.Canvas.Size) + GetAbsoluteLocation(availableSize);
                }
            }
        }

        /// <summary>
        /// ObservableCollection.Clear raises Reset with no OldItems, so a cleared child keeps its
        /// Parent; only Remove and Replace reset it here.
        /// </summary>
        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if(e.NewItems != null)
            {
                foreach (ControlRenderer newItem in e.NewItems)
                {
                    newItem.Parent = this;
                }
            }

            if (e.OldItems != null)
            {
                foreach (ControlRenderer oldItem in e.OldItems)
                {
                    oldItem.Parent = null;
                }
            }
        }

        /// <summary>
        /// Same rule as for children: Add sets Owner and Remove clears it, but Clear does not.
        /// </summary>
        private void ClickableRegions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if(e.NewItems != null)
            {
                foreach (ClickableRegion newItem in e.NewItems)
                {
                    newItem.Owner = this;
                }
            }

            if (e.OldItems != null)
            {
                foreach (ClickableRegion oldItem in e.OldItems)
                {
                    oldItem.Owner = null;
                }
            }
        }
    }
}
