// Stand-in for the Spine runtime (spine-csharp): the skeleton data and its readers. Only the members that the Digger
// code calls: the skeleton JSON is read for the size, the skin names and the animation names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Spine
{
    /// <summary>
    /// What a skeleton is made of: its size, skins and animations, and the atlas its images are in.
    /// </summary>
    public class SkeletonData
    {
        public float Width { get; internal set; }

        public float Height { get; internal set; }

        internal Atlas Atlas { get; set; }

        internal List<Skin> Skins { get; } = new List<Skin>();

        /// <summary>
        /// The four corners (x, y pairs, around the skeleton's origin) of the data's bounding box attachment, or null.
        /// </summary>
        internal float[] BoundingBox { get; set; }

        internal List<Animation> Animations { get; } = new List<Animation>();

        internal Animation FindAnimation(string name)
        {
            // A missing name throws here. In spine-csharp, FindAnimation returns null instead.
            return Animations.Find(a => a.Name == name) ?? throw new ArgumentException("Animation not found: " + name, nameof(name));
        }
    }

    /// <summary>
    /// A named set of attachments.
    /// </summary>
    public class Skin
    {
        public string Name { get; internal set; }
    }

    /// <summary>
    /// A named animation of a skeleton.
    /// </summary>
    public class Animation
    {
        public string Name { get; internal set; }
    }

    /// <summary>
    /// Reads skeleton data from the JSON that Spine exports.
    /// </summary>
    public class SkeletonJson
    {
        private readonly Atlas atlas;

        public SkeletonJson(Atlas atlas)
        {
            this.atlas = atlas;
        }

        /// <summary>
        /// The factor applied to the sizes read.
        /// </summary>
        public float Scale { get; set; } = 1;

        /// <summary>
        /// Reads the skeleton JSON that <paramref name="reader"/> gives.
        /// </summary>
        public SkeletonData ReadSkeletonData(TextReader reader)
        {
            using (var json = JsonDocument.Parse(reader.ReadToEnd()))
            {
                var root = json.RootElement;
                var skeleton = root.GetProperty("skeleton");
                // A missing skeleton, width or height property throws here. In spine-csharp, an
                // absent width or height reads as 0.
                var data = new SkeletonData
                               {
                                   Width = skeleton.GetProperty("width").GetSingle() * Scale,
                                   Height = skeleton.GetProperty("height").GetSingle() * Scale,
                                   Atlas = atlas
                               };

                if (root.TryGetProperty("skins", out var skins))
                {
                    foreach (var skin in skins.EnumerateArray())
                    {
                        data.Skins.Add(new Skin { Name = skin.GetProperty("name").GetString() });
                        if (skin.TryGetProperty("attachments", out var slots))
                        {
                            foreach (var attachment in slots.EnumerateObject().SelectMany(slot => slot.Value.EnumerateObject()))
                            {
                                if (attachment.Value.TryGetProperty("type", out var type) && type.GetString() == "boundingbox")
                                {
                                    data.BoundingBox = attachment.Value.GetProperty("vertices").EnumerateArray().Select(v => v.GetSingle() * Scale).ToArray();
                                }
                            }
                        }
                    }
                }

                if (root.TryGetProperty("animations", out var animations))
                {
                    foreach (var animation in animations.EnumerateObject())
                    {
                        data.Animations.Add(new Animation { Name = animation.Name });
                    }
                }

                return data;
            }
        }
    }

    /// <summary>
    /// Reads skeleton data from Spine's binary export; the stand-in has no reader for that format.
    /// </summary>
    public class SkeletonBinary
    {
        public SkeletonBinary(Atlas atlas)
        {
        }

        public float Scale { get; set; } = 1;

        public SkeletonData ReadSkeletonData(Stream input)
        {
            throw new NotSupportedException("The Spine stand-in reads skeleton JSON only.");
        }
    }
}
