// Stand-in for CommunityToolkit.Datasync.Client (not served here) with only the members the app calls:
// the app imports these namespaces but uses none of their members.
namespace CommunityToolkit.Datasync.Client.Http
{
    internal static class Marker
    {
    }
}

namespace CommunityToolkit.Datasync.Client.Serialization
{
    internal static class Marker
    {
    }
}
