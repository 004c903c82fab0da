/*
 * Hit-testing for a polygon whose Points are given as fractions of its owning control's size. When
 * the owner is arranged, ParentControlSizeChanged maps those points to screen coordinates,
 * rebuilds the bounding box and cuts the area into triangles stored as index triples in
 * InlineIndexBuffer. Contains then checks the box first and the triangles second. The pointer
 * commands are carried here for whatever code dispatches pointer input to the region.
 */
using System.Collections.Generic;
using System.Linq;
using Cylarel.BinaryTrees;
using Cylarel.FieldGamesBaseModel;

namespace Cylarel.FieldGamesCommonUI.Controls
{
    public class ClickableRegion
    {
        public ClickableRegion(IEnumerable<Microsoft.Xna.Framework.Vector2> polygon)
        {
            // The input sequence is copied, so later changes to the caller's collection do not
            // move the region.
            Points = new List<Microsoft.Xna.Framework.Vector2>(polygon);
            // An empty box makes Contains return false until the first ParentControlSizeChanged
            // call.
            BoundingBox = Rect.Empty;

            InlineIndexBuffer = new List<int>();
        }

        /// <summary>
        /// Null until ComputeAbsoluteValues first runs; the indices in InlineIndexBuffer point into
        /// this list.
        /// </summary>
        public List<Microsoft.Xna.Framework.Vector2> AbsolutePoints { get; private set; }

        public Rect BoundingBox { get; private set; }

        /// <summary>
        /// Groups of three indices into AbsolutePoints, one triangle per group.
        /// </summary>
        public List<int> InlineIndexBuffer { get; }

        public int InlineIndexCount => InlineIndexBuffer.Count;

        public ControlRenderer Owner { get; internal set; }

        public GameObjectCommand PointerLeaveCommand { get; set; }

        public GameObjectCommand PointerMoveCommand { get; set; }

        public GameObjectCommand PointerPressedCommand { get; set; }

        public GameObjectCommand PointerReleasedCommand { get; set; }

        public List<Microsoft.Xna.Framework.Vector2> Points { get; }

        /// <summary>
        /// A point outside BoundingBox is rejected without touching the triangles. Inside the box,
        /// the result is true as soon as one triangle holds the point, and false when the buffer is
        /// empty.
        /// </summary>
        public bool Contains(Microsoft.Xna.Framework.Vector2 point)
        {
            var result = false;
            if(!BoundingBox.IsEmpty)
            {
                result = BoundingBox.Contains(point);
                if (result)
                {
                    result = false;
                    for (var i = 0; i < InlineIndexCount; i += 3)
                    {
                        var vertex1 = AbsolutePoints[InlineIndexBuffer[i]];
                        var vertex2 = AbsolutePoints[InlineIndexBuffer[i + 1]];
                        var vertex3 = AbsolutePoints[InlineIndexBuffer[i + 2]];

                        result = point.InTriangle(vertex1, vertex2, vertex3);
                        if (result)
                        {
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Order matters: the box and the triangles are both computed from AbsolutePoints, so those
        /// must be refreshed first.
        /// </summary>
        internal void ParentControlSizeChanged(ControlRenderer control)
        {
            ComputeAbsoluteValues(control);
            BoundingBox = ComputeBoundingBox();
            TriangulateInnerArea();
        }

        private void ComputeAbsoluteValues(ControlRenderer control)
        {
            AbsolutePoints = new List<Microsoft.Xna.Framework.Vector2>();
            foreach (var point in Points)
            {
                // Relative to absolute: with Location (100, 40), Size 200×80 and a point (0.5,
                // 0.25), the result is (200, 60).
                var absolutePoint = new Microsoft.Xna.Framework.Vector2(control.Location.X + point.X * control.Size.Width, control.Location.Y + point.Y * control.Size.Height);
                AbsolutePoints.Add(absolutePoint);
            }
        }

        private Rect ComputeBoundingBox()
        {
            var builder = new BoundingBoxBuilder();
            // Each consecutive pair adds a box spanning the segment between them. Every point lies
            // in at least one pair, so with two or more points the result covers them all, and the
            // closing edge back to the first point needs no box of its own.
            for (int i = 0; i < AbsolutePoints.Count - 1; i++)
            {
                var point1 = AbsolutePoints[i];
                var point2 = AbsolutePoints[i + 1];

                var line = new Rect(point1, point2);
                builder.Add(line);
            }
            return builder.BoundingBox;
        }

        private void TriangulateInnerArea()
        {
            var polygon = new List<Microsoft.Xna.Framework.Vector2>(AbsolutePoints);
            // Convex shapes are fanned from vertex 0: four points give triangles (0,1,2) and
            // (0,2,3), and n points give n-2 triangles.
            if (PolygonMath.IsConvexPolygon(AbsolutePoints))
            {
                for (var i = 1; i < AbsolutePoints.Count - 1; i++)
                {
                    InlineIndexBuffer.Add(0);
                    InlineIndexBuffer.Add(i);
                    InlineIndexBuffer.Add(i + 1);
                }
            }
            else if(polygon.Count > 2 && PolygonMath.IsSimplePolygon(polygon))
            {
                //A polygon is a closed region, because AbsolutePoints now contains the first point at its end, we need to delete it
                var vertexList = new LinkedList<VertexListInfo>();

                // When the first point is repeated at the end, the copy is left out so each corner
                // appears once in the ring.
                int count = (polygon[0] == polygon.Last()) ? polygon.Count - 1 : polygon.Count;
                for (var index = 0; index < count; index++)
                {
                    vertexList.AddLast(new VertexListInfo(index, polygon[index]));
                }

                // Twice the signed area: its sign is the polygon's orientation, which each ear cut off must share.
                var area = 0f;
                for (var index = 0; index < count; index++)
                {
                    area += polygon[index].Skew(polygon[(index + 1) % count]);
                }

                // Ear clipping: a window of three consecutive ring nodes slides round the ring via
                // NextOrFirst.
                var v0 = vertexList.First;
                var v1 = v0.NextOrFirst();
                var v2 = v1.NextOrFirst();

                // The loop stops when only three nodes are left; they form the last triangle,
                // added after the loop.
                while (v2.NextOrFirst() != v0)
                {
                    bool inTriangle = false;
                    // Any other remaining vertex inside the candidate triangle disqualifies it as
                    // an ear.
                    for (LinkedListNode<VertexListInfo> vi = v2.NextOrFirst(); vi != v0; vi = vi.NextOrFirst())
                    {
                        inTriangle = vi.Value.Vertex.InTriangle(v0.Value.Vertex, v1.Value.Vertex, v2.Value.Vertex);
                        if (inTriangle)
                        {
                            break;
                        }
                    }
                    // The Skew of the two triangle edges must share the sign of area, so corners
                    // turning against the polygon's orientation are not cut; a zero product
                    // (collinear corner) also fails.
                    if (!inTriangle && ((v1.Value.Vertex - v0.Value.Vertex).Skew(v2.Value.Vertex - v0.Value.Vertex) * area > 0))
                    {
                        InlineIndexBuffer.Add(v0.Value.Index);
                        InlineIndexBuffer.Add(v1.Value.Index);
                        InlineIndexBuffer.Add(v2.Value.Index);
                        // After cutting the ear at v1, v0 stays and the window advances, so the
                        // next try is v0 with the two nodes that followed the removed one.
                        var vDelete = v1;
                        v1 = v1.NextOrFirst();
                        v2 = v2.NextOrFirst();
                        vertexList.Remove(vDelete);
                    }
                    else
                    {
                        // Not an ear: the whole window moves one node forward.
                        v0 = v0.NextOrFirst();
                        v1 = v0.NextOrFirst();
                        v2 = v1.NextOrFirst();
                    }
                }
                InlineIndexBuffer.Add(v0.Value.Index);
                InlineIndexBuffer.Add(v1.Value.Index);
                InlineIndexBuffer.Add(v2.Value.Index);
                vertexList.Clear();
            }
            polygon.Clear();
        }

    }
}
