// Stand-in for the Spine runtime (spine-csharp): a skeleton instance. Only the members that the Digger code calls:
// its position, scale and root bone rotation, and a check of the skin's name; the world transform is the skeleton's box.
using System;

namespace Spine
{
    /// <summary>
    /// A skeleton made from <see cref="SkeletonData"/>, placed, scaled and rotated by its root bone.
    /// </summary>
    public class Skeleton
    {
        public Skeleton(SkeletonData data)
        {
            Data = data;
        }

        public SkeletonData Data { get; }

        public Bone RootBone { get; } = new Bone();

        public float X { get; set; }

        public float Y { get; set; }

        public float ScaleX { get; set; } = 1;

        public float ScaleY { get; set; } = 1;

        /// <summary>
        /// The corners of the skeleton's box (top left, top right, bottom right, bottom left) as x, y pairs, as of the
        /// last <see cref="UpdateWorldTransform"/>.
        /// </summary>
        internal float[] WorldVertices { get; } = new float[8];

        /// <summary>
        /// The corners of the data's bounding box attachment (or of the box) as of the last <see cref="UpdateWorldTransform"/>.
        /// </summary>
        internal float[] BoundsVertices { get; } = new float[8];

        /// <summary>
        /// Sets the skin with the given name; throws when the data has none of that name.
        /// </summary>
        public void SetSkin(string skinName)
        {
            if (!Data.Skins.Exists(s => s.Name == skinName))
            {
                throw new ArgumentException("Skin not found: " + skinName, nameof(skinName));
            }
        }

        /// <summary>
        /// Computes the box corners: the data's size (and its bounding box) scaled, rotated by the root bone (degrees)
        /// and placed at X, Y.
        /// </summary>
        public void UpdateWorldTransform()
        {
            var radians = MathF.PI * RootBone.Rotation / 180;
            var cos = MathF.Cos(radians);
            var sin = MathF.Sin(radians);
            var halfWidth = Data.Width * ScaleX / 2;
            var halfHeight = Data.Height * ScaleY / 2;

            for (var i = 0; i < 4; i++)
            {
                var x = i == 0 || i == 3 ? -halfWidth : halfWidth;
                var y = i < 2 ? -halfHeight : halfHeight;
                WorldVertices[i * 2] = X + x * cos - y * sin;
                WorldVertices[i * 2 + 1] = Y + x * sin + y * cos;
                if (Data.BoundingBox != null)
                {
                    x = Data.BoundingBox[i * 2] * ScaleX;
                    y = Data.BoundingBox[i * 2 + 1] * ScaleY;
                }

                BoundsVertices[i * 2] = X + x * cos - y * sin;
                BoundsVertices[i * 2 + 1] = Y + x * sin + y * cos;
            }
        }
    }

    /// <summary>
    /// A bone of the skeleton; only the root bone, with its rotation in degrees.
    /// </summary>
    public class Bone
    {
        public float Rotation { get; set; }
    }
}
