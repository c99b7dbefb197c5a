// Stand-in for Unity's UnityEngine.Networking and UnityEngine.Events namespaces: 001_part imports them and uses nothing from them.
// A namespace reaches a referencing assembly only through a type in it, hence the empty internal classes.
namespace UnityEngine.Networking { internal static class Namespace { } }
namespace UnityEngine.Events { internal static class Namespace { } }
