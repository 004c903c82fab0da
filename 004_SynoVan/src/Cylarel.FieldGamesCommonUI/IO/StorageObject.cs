/*
 * Base for storage items: keeps the given path and derives Name as its last segment, so "a/b.dat"
 * gives "b.dat".
 */
namespace Cylarel.FieldGamesCommonUI.IO
{
    public abstract class StorageObject : IStorageObject
    {
        protected StorageObject(string path)
        {
            this.Path = path;
            this.Name = System.IO.Path.GetFileName(path);
        }

        public string Name { get; }

        public string Path { get; }
    }
}
