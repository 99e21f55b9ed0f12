// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Login;
using Pepe.Client.Services.Transport.Account.Social.V1;

namespace Pepe.Client.Services.Transport.Account.Social.V2
{
    /// <summary>
    /// Second-version bind and unbind structs, which name the platform with TESocialPlatform and
    /// pass credentials as a map from parameter type to string instead of a typed struct. A bind
    /// reply returns the credentials, the social profile and a Success flag.
    /// </summary>
    public class TBindV2Request : ThriftStruct
    {
        [ThriftField(1)] public bool Force { get; set; }
        [ThriftField(2)] public TESocialPlatform Platform { get; set; }
        [ThriftField(3)] public Dictionary<TESocialCredentialParameterType, string> SocialCredentials { get; set; }
    }

    public class TBindV2Response : ThriftStruct
    {
        [ThriftField(1)] public TCredentials Credentials { get; set; }
        [ThriftField(2)] public TSocialProfile SocialProfile { get; set; }
        [ThriftField(3)] public bool Success { get; set; }
    }

    public class TUnbindV2Request : ThriftStruct
    {
        [ThriftField(1)] public TESocialPlatform Platform { get; set; }
        /// <summary>
        /// Unlike the bind request it has no Force flag, so Platform takes id 1 and the map takes
        /// id 2.
        /// </summary>
        [ThriftField(2)] public Dictionary<TESocialCredentialParameterType, string> SocialCredentials { get; set; }
    }
}
