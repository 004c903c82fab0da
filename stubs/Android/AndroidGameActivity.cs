// Stand-in for MonoGame's Android activity (Microsoft.Xna.Framework.AndroidGameActivity): the activity that hosts a
// Game on Android; here a plain Activity (DesktopGL's Game.Run opens its own window).
using Android.App;

namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Activity
    {
    }
}
