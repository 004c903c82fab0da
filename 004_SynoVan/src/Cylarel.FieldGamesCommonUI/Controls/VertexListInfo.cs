using Microsoft.Xna.Framework;

namespace Cylarel.FieldGamesCommonUI.Controls
{
    /// <summary>
    /// A polygon vertex with its index in the polygon, as kept in the list of a triangulation.
    /// </summary>
    public class VertexListInfo
    {
        public VertexListInfo(int index, Vector2 vertex)
        {
            Index = index;
            Vertex = vertex;
        }

        public int Index { get; }

        public Vector2 Vertex { get; }
    }
}
