// Stand-in for the Spine runtime (spine-csharp / spine-monogame): the texture atlas. Only the members that the Digger
// code calls: the atlas text is read for its page names and each page image is loaded through the texture loader.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Spine
{
    /// <summary>
    /// A texture atlas in the libGDX/Spine atlas text format: the pages with their loaded images.
    /// </summary>
    public class Atlas
    {
        /// <summary>
        /// Reads the atlas text; each page image is loaded from <paramref name="dir"/> through <paramref name="textureLoader"/>.
        /// </summary>
        public Atlas(TextReader reader, string dir, TextureLoader textureLoader)
        {
            // A page starts with its image name, at the beginning or after a blank line; its fields and regions follow.
            var pageStarts = true;

            for (var line = reader.ReadLine(); line != null; line = reader.ReadLine())
            {
                if (line.Trim().Length == 0)
                {
                    pageStarts = true;
                }
                else if (pageStarts)
                {
                    var page = new AtlasPage { Name = line.Trim() };
                    textureLoader.Load(page, Path.Combine(dir, page.Name));
                    Pages.Add(page);
                    pageStarts = false;
                }
            }
        }

        internal List<AtlasPage> Pages { get; } = new List<AtlasPage>();
    }

    /// <summary>
    /// One page of an atlas: its image name and the texture that the loader made of it.
    /// </summary>
    public class AtlasPage
    {
        public string Name { get; set; }

        public object RendererObject { get; set; }
    }

    /// <summary>
    /// Loads the image of an atlas page.
    /// </summary>
    public interface TextureLoader
    {
        void Load(AtlasPage page, string path);
    }

    /// <summary>
    /// Loads atlas page images (PNG) from the app's assets into <see cref="Texture2D"/>.
    /// </summary>
    public class XnaTextureLoader : TextureLoader
    {
        private readonly GraphicsDevice device;

        public XnaTextureLoader(GraphicsDevice device, ContentManager content)
        {
            this.device = device;
        }

        public void Load(AtlasPage page, string path)
        {
            using (var stream = Assets.Open(path))
            {
                page.RendererObject = Texture2D.FromStream(device, stream);
            }
        }
    }

    /// <summary>
    /// Opens the runtime's files. On Android the runtime reads through TitleContainer, which there opens the
    /// package's assets; here the assets are copied to the Assets folder of the output.
    /// </summary>
    internal static class Assets
    {
        public static Stream Open(string path)
        {
            return TitleContainer.OpenStream(Path.Combine("Assets", path));
        }
    }
}
