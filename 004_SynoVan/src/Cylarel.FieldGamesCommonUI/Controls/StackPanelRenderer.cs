/*
 * Stacks the child renderers one after another along the style's orientation, measuring each,
 * placing it at the running offset plus its margins, and taking the largest extent across the
 * stack as the breadth. It holds the lock on Children for the whole pass. A child's own alignments
 * are saved once into its internal properties; after that, the alignment along the stack axis is
 * cleared on every pass, and the saved one is restored across it. The total becomes DesiredSize
 * before the base measure runs.
 */
using System;
using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI.Controls
{
    /// <summary>
    /// Lays its children out one after another, in the orientation of its style, and takes their size.
    /// </summary>
    public class StackPanelRenderer : ControlRenderer
    {
        public new StackPanelStyle Style
        {
            get
            {
                // The cast means the base style must be a StackPanelStyle.
                return (StackPanelStyle)base.Style;
            }
            set
            {
                base.Style = value;
            }
        }

        public override void Measure(BaseGamePanel gamePanel, Size availableSize)
        {
            lock (Children)
            {
                var horizontal = Style.Orientation == Orientation.Horizontal;
                double length = 0;
                double breadth = 0;
                foreach (var child in Children)
                {
                    // Every child is measured first, collapsed ones too, so its DesiredSize is
                    // current before it is read below.
                    child.Measure(gamePanel, availableSize);
                    if (child.Visibility == Visibility.Collapsed)
                    {
                        // A collapsed child takes no space and keeps its old location.
                        continue;
                    }

                    // Along the stack the panel places the child; across it the child keeps its own alignment.
                    if (child.HorizontalAlignmentInternal == null && child.VerticalAlignmentInternal == null)
                    {
                        // This runs only while nothing is saved yet. Without the guard, a later
                        // pass would save the nulls that the next two lines write.
                        child.HorizontalAlignmentInternal = child.HorizontalAlignment;
                        child.VerticalAlignmentInternal = child.VerticalAlignment;
                    }

                    // In a horizontal stack the panel sets x, so the horizontal alignment is
                    // cleared; in a vertical stack the vertical one is.
                    child.HorizontalAlignment = horizontal ? null : child.HorizontalAlignmentInternal;
                    child.VerticalAlignment = horizontal ? child.VerticalAlignmentInternal : null;

                    // A child with no style gets zero margins.
                    var margin = child.Style?.Margin ?? new Thickness(0, 0, 0, 0);
                    if (horizontal)
                    {
                        child.DesiredLocation = new Vector2((float)(length + margin.Left), (float)margin.Top);
                        // Example: children 30 and 40 wide, each with left and right margins of 5,
                        // are placed at x 5 and x 45, giving a length of 90.
                        length += margin.Left + child.DesiredSize.Width + margin.Right;
                        breadth = Math.Max(breadth, margin.Top + child.DesiredSize.Height + margin.Bottom);
                    }
                    else
                    {
                        child.DesiredLocation = new Vector2((float)margin.Left, (float)(length + margin.Top));
                        length += margin.Top + child.DesiredSize.Height + margin.Bottom;
                        breadth = Math.Max(breadth, margin.Left + child.DesiredSize.Width + margin.Right);
                    }
                }

                // Length and breadth are swapped into width and height according to the
                // orientation.
                DesiredSize = horizontal ? new Size(length, breadth) : new Size(breadth, length);
            }

            base.Measure(gamePanel, availableSize);
        }
    }
}
