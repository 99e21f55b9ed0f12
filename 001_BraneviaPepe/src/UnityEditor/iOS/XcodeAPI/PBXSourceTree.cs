/*
 * Bases that an Xcode file path can be relative to, with Absolute first.
 */
namespace UnityEditor.iOS.XcodeAPI
{
    public enum PBXSourceTree
    {
        Absolute,
        Source,
        Group,
        Build,
        Developer,
        Sdk
    }
}
