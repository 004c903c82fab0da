// Stand-in for Java's java.io (Java.IO on Android): only the members that the Digger code calls.
namespace Java.IO
{
    /// <summary>A path on the file system.</summary>
    public class File
    {
        public File(string path)
        {
            Path = path;
        }

        /// <summary>The path this file was made with.</summary>
        public string Path { get; }
    }
}
