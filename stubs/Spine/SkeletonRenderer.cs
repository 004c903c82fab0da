// Stand-in for the Spine runtime (spine-monogame): the skeleton renderer. Only the members that the Digger code calls:
// each skeleton is drawn as one quad of its atlas page texture over the skeleton's box, through the given effect.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Spine
{
    /// <summary>
    /// Draws skeletons between <see cref="Begin"/> and <see cref="End"/>.
    /// </summary>
    public class SkeletonRenderer
    {
        private static readonly short[] QuadIndices = { 0, 1, 2, 0, 2, 3 };
        private static readonly Vector2[] QuadCorners = { Vector2.Zero, Vector2.UnitX, Vector2.One, Vector2.UnitY };
        private readonly GraphicsDevice device;
        private readonly BasicEffect defaultEffect;
        private readonly List<(Texture2D Texture, VertexPositionColorTexture[] Vertices)> quads =
            new List<(Texture2D Texture, VertexPositionColorTexture[] Vertices)>();
        private Effect effect;

        public SkeletonRenderer(GraphicsDevice device)
        {
            this.device = device;
            defaultEffect = new BasicEffect(device)
                                {
                                    TextureEnabled = true,
                                    VertexColorEnabled = true,
                                    View = Matrix.CreateLookAt(new Vector3(0, 0, 1), Vector3.Zero, Vector3.Up)
                                };
        }

        /// <summary>
        /// Whether the textures have their colours multiplied by alpha (chooses the blend state).
        /// </summary>
        public bool PremultipliedAlpha { get; set; }

        /// <summary>
        /// The effect to draw with: its matrices are the caller's; the page texture is bound to texture slot 0.
        /// Without one set, a <see cref="BasicEffect"/> with texture and vertex colour.
        /// </summary>
        public Effect Effect
        {
            get => effect ?? defaultEffect;
            set => effect = value;
        }

        public void Begin()
        {
            quads.Clear();
        }

        /// <summary>
        /// Queues the skeleton's box, as of its last world transform, textured with its atlas's first page.
        /// </summary>
        public void Draw(Skeleton skeleton)
        {
            var vertices = new VertexPositionColorTexture[4];

            for (var i = 0; i < 4; i++)
            {
                var position = new Vector3(skeleton.WorldVertices[i * 2], skeleton.WorldVertices[i * 2 + 1], 0);
                vertices[i] = new VertexPositionColorTexture(position, Color.White, QuadCorners[i]);
            }

            quads.Add(((Texture2D)skeleton.Data.Atlas.Pages[0].RendererObject, vertices));
        }

        /// <summary>
        /// Draws the queued quads through each pass of the effect's current technique.
        /// </summary>
        public void End()
        {
            device.BlendState = PremultipliedAlpha ? BlendState.AlphaBlend : BlendState.NonPremultiplied;
            device.RasterizerState = RasterizerState.CullNone;
            device.DepthStencilState = DepthStencilState.None;
            device.SamplerStates[0] = SamplerState.LinearClamp;

            foreach (var quad in quads)
            {
                foreach (var pass in Effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    device.Textures[0] = quad.Texture;
                    device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, quad.Vertices, 0, 4, QuadIndices, 0, 2);
                }
            }

            quads.Clear();
        }
    }
}
