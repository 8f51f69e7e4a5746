// Stands in for Unity's UnityEngine.SceneManagement and UnityEngine.Rendering namespaces: the files
// name them in using directives only, and the single scene here needs nothing from them. A
// namespace only exists in a library through a type, hence the two markers.
namespace UnityEngine.SceneManagement
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.Rendering
{
    internal static class NamespaceMarker { }
}
