/*
 * Build roles that an Xcode project file can take, with NotBuildable first.
 */
namespace UnityEditor.iOS.XcodeAPI.PBX
{
    internal enum PBXFileType
    {
        NotBuildable,
        Framework,
        Source,
        Resource,
        CopyFile
    }
}
