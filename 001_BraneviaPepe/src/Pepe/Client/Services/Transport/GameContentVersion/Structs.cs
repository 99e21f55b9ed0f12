// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.GameContentVersion
{
    /// <summary>
    /// Sends a ClientVersion to request game content versions, and receives a CDN path with one
    /// version string per content type.
    /// </summary>
    public enum TEGameContentType
    {
        BUNDLES = 1,
        FreeToPlayTutorialV2 = 2,
        Localization = 3,
        PrankSkills = 4,
        PrankStats = 5,
    }

    public class TGameContentInfo : ThriftStruct
    {
        [ThriftField(1)] public string CdnPath { get; set; }
        /// <summary>
        /// Keys are TEGameContentType values, so each content type has at most one version string.
        /// A type the server leaves out simply has no key in the map.
        /// </summary>
        [ThriftField(2)] public Dictionary<TEGameContentType, string> GameContentVersion { get; set; }
    }

    public class TGetGameContentVersionConfigRequest : ThriftStruct
    {
        [ThriftField(1)] public string ClientVersion { get; set; }
    }

    public class TGetGameContentVersionConfigResponse : ThriftStruct
    {
        [ThriftField(1)] public TGameContentInfo GameContentInfo { get; set; }
    }
}
