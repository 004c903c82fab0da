/*
 * Builds one rectangle that encloses every point and rectangle passed to Add. The first item
 * replaces the empty starting rectangle, and each later item is merged in with Union. BoundingBox
 * stays Rect.Empty until the first Add.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI.Drawing
{
    /// <summary>
    /// Построитель габаритного прямоугольника.
    /// </summary>
    public class BoundingBoxBuilder
    {
        #region Вычисляемые свойства

        /// <summary>
        /// Габаритный прямоугольник.
        /// </summary>
        public Rect BoundingBox => boundingBoxRect;

        #endregion // Вычисляемые свойства

        #region Поля

        /// <summary>
        /// Габаритный прямоугольник.
        /// </summary>
        private Rect boundingBoxRect = Rect.Empty;

        /// <summary>
        /// Количество добавленных элементов.
        /// </summary>
        private int addedCount;
        #endregion // Поля

        #region Методы

        /// <summary>
        /// The first point becomes a zero-size rectangle at that point. Later points widen the box
        /// through Union. The counter, not the rectangle, tracks whether anything was added.
        /// </summary>
        public void Add(Vector2 point)
        {
            if (addedCount == 0)
            {
                boundingBoxRect = new Rect(point, Size.Empty);
            }
            else
            {
                boundingBoxRect.Union(point);
            }
            addedCount++;
        }
        /// <summary>
        /// Delegates point by point, so an empty sequence changes nothing.
        /// </summary>
        public void Add(IEnumerable<Vector2> points)
        {
            foreach (var p in points)
            {
                Add(p);
            }
        }
        public void Add(Rect rect)
        {
            if (addedCount == 0)
            {
                // The first rectangle is rebuilt from its top-left corner and size rather than
                // stored as the same instance.
                boundingBoxRect = new Rect(rect.TopLeft, rect.Size);
            }
            else
            {
                boundingBoxRect.Union(rect);
            }
            addedCount++;
        }
        #endregion
    }
}
