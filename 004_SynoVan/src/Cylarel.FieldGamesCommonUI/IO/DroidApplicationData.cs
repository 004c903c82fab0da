/*
 * Android IApplicationData whose local and roaming folders are both new DroidStorageFolder
 * instances on the empty path, so both refer to the same directory.
 */
namespace Cylarel.FieldGamesCommonUI.IO
{
    public class DroidApplicationData : IApplicationData
    {
        public IStorageFolder LocalFolder
        {
            get { return new DroidStorageFolder(string.Empty); }
        }

        public IStorageFolder RoamingFolder
        {
            get { return new DroidStorageFolder(string.Empty); }
        }
    }
}
