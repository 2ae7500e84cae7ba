// Stand-in for Unity: the namespaces UnityEngine.Networking and UnityEngine.SocialPlatforms, which src/ names in
// `using` lines but takes no member from.
namespace UnityEngine.Networking
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.SocialPlatforms
{
    internal static class NamespaceMarker { }
}
