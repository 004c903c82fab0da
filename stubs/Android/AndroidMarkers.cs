// Stand-in for the Android namespaces Android.Media and Android.Runtime: the Digger code names them in `using` lines
// but uses none of their types, so each holds one internal marker type only to exist.
namespace Android.Media
{
    internal static class NamespaceMarker
    {
    }
}

namespace Android.Runtime
{
    internal static class NamespaceMarker
    {
    }
}
