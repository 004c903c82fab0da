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
        public Rect BoundingBox => bb;

        #endregion // Вычисляемые свойства

        #region Поля

        /// <summary>
        /// Габаритный прямоугольник.
        /// </summary>
        private Rect bb = Rect.Empty;

        /// <summary>
        /// Количество добавленных элементов.
        /// </summary>
        private int nbb;
        #endregion // Поля

        #region Методы

        public void Add(Vector2 point)
        {
            if (nbb == 0)
            {
                bb = new Rect(point, Size.Empty);
            }
            else
            {
                bb.Union(point);
            }
            nbb++;
        }
        public void Add(IEnumerable<Vector2> points)
        {
            foreach (var p in points)
            {
                Add(p);
            }
        }
        public void Add(Rect rect)
        {
            if (nbb == 0)
            {
                bb = new Rect(rect.TopLeft, rect.Size);
            }
            else
            {
                bb.Union(rect);
            }
            nbb++;
        }
        #endregion
    }
}
