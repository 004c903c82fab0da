// Stand-in for the Spine runtime (spine-csharp): skeleton bounds. Only the members that the Digger code calls: the
// one bounding polygon is the data's bounding box attachment, else the skeleton's box, placed, scaled and rotated.
using System;

namespace Spine
{
    /// <summary>
    /// The bounding polygons of a skeleton and their axis aligned bounding box.
    /// </summary>
    public class SkeletonBounds
    {
        private readonly Polygon box = new Polygon();

        public SkeletonBounds()
        {
            Polygons.Items[0] = box;
            BoundingBoxes.Items[0] = new BoundingBoxAttachment();
        }

        public ExposedList<Polygon> Polygons { get; } = new ExposedList<Polygon>(1);

        public ExposedList<BoundingBoxAttachment> BoundingBoxes { get; } = new ExposedList<BoundingBoxAttachment>(1);

        public float MinX { get; private set; }

        public float MinY { get; private set; }

        public float MaxX { get; private set; }

        public float MaxY { get; private set; }

        /// <summary>
        /// Takes the skeleton's box as of its last world transform; with <paramref name="updateAabb"/> also its extent.
        /// </summary>
        public void Update(Skeleton skeleton, bool updateAabb)
        {
            Array.Copy(skeleton.BoundsVertices, box.Vertices, box.Count);
            Polygons.Count = BoundingBoxes.Count = 1;

            if (updateAabb)
            {
                MinX = MinY = float.MaxValue;
                MaxX = MaxY = float.MinValue;

                for (var i = 0; i < box.Count; i += 2)
                {
                    MinX = Math.Min(MinX, box.Vertices[i]);
                    MaxX = Math.Max(MaxX, box.Vertices[i]);
                    MinY = Math.Min(MinY, box.Vertices[i + 1]);
                    MaxY = Math.Max(MaxY, box.Vertices[i + 1]);
                }
            }
        }

        /// <summary>
        /// Whether the two bounding boxes overlap (touching edges do not).
        /// </summary>
        public bool AabbIntersectsSkeleton(SkeletonBounds bounds)
        {
            return MinX < bounds.MaxX && MaxX > bounds.MinX && MinY < bounds.MaxY && MaxY > bounds.MinY;
        }

        /// <summary>
        /// The first bounding box whose polygon holds any part of the segment, or null.
        /// </summary>
        public BoundingBoxAttachment IntersectsSegment(float x1, float y1, float x2, float y2)
        {
            for (var i = 0; i < Polygons.Count; i++)
            {
                if (Polygons.Items[i].IntersectsSegment(x1, y1, x2, y2))
                {
                    return BoundingBoxes.Items[i];
                }
            }

            return null;
        }
    }

    /// <summary>
    /// A convex bounding polygon: <see cref="Count"/> coordinates in <see cref="Vertices"/> as x, y pairs.
    /// </summary>
    public class Polygon
    {
        public float[] Vertices { get; } = new float[8];

        public int Count => Vertices.Length;

        /// <summary>
        /// Whether the segment touches the polygon: no edge normal of the polygon and no normal of the segment
        /// separates their projections.
        /// </summary>
        internal bool IntersectsSegment(float x1, float y1, float x2, float y2)
        {
            for (var i = 0; i < Count; i += 2)
            {
                var j = (i + 2) % Count;

                if (Separates(Vertices[j + 1] - Vertices[i + 1], Vertices[i] - Vertices[j], x1, y1, x2, y2))
                {
                    return false;
                }
            }

            return !Separates(y2 - y1, x1 - x2, x1, y1, x2, y2);
        }

        private bool Separates(float nx, float ny, float x1, float y1, float x2, float y2)
        {
            var min = float.MaxValue;
            var max = float.MinValue;

            for (var i = 0; i < Count; i += 2)
            {
                var p = nx * Vertices[i] + ny * Vertices[i + 1];
                min = Math.Min(min, p);
                max = Math.Max(max, p);
            }

            var p1 = nx * x1 + ny * y1;
            var p2 = nx * x2 + ny * y2;

            return Math.Max(p1, p2) < min || Math.Min(p1, p2) > max;
        }
    }

    /// <summary>
    /// A bounding box attachment of a skeleton; here the skeleton's box.
    /// </summary>
    public class BoundingBoxAttachment
    {
    }

    /// <summary>
    /// A list whose array and count are open to the caller.
    /// </summary>
    public class ExposedList<T>
    {
        public ExposedList(int capacity)
        {
            Items = new T[capacity];
        }

        public T[] Items { get; }

        public int Count { get; internal set; }
    }
}
