// Part of the Unity engine stand-in: namespaces the code names only in a using directive get one placeholder
// type each, since a namespace with no type cannot be imported.
namespace UnityEngine.Networking
{
    public static class NetworkingPlaceholder
    {
    }
}

namespace UnityEngine.VR
{
    public static class VRPlaceholder
    {
    }
}

namespace UnityEngine.Assertions
{
    public static class AssertionsPlaceholder
    {
    }
}

namespace AOT
{
    public static class AOTPlaceholder
    {
    }
}
