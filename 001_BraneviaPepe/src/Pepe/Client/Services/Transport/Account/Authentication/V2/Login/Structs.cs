// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Login;
using Pepe.Client.Services.Transport.Account.Social.V1;

namespace Pepe.Client.Services.Transport.Account.Authentication.V2.Login
{
    /// <summary>
    /// Second-version login structs. TLoginV2Request sends the V1 TCredentials with device id,
    /// device type, timezone offset and token strings. TSocialLoginV2Request replaces typed
    /// credentials with a Platform and a map from TESocialCredentialParameterType to string. Both
    /// replies have the same shape: an access token, a Bound flag, the credentials and a
    /// TSocialProfile.
    /// </summary>
    public class TLoginV2Request : ThriftStruct
    {
        [ThriftField(1)] public string AdvertisingId { get; set; }
        [ThriftField(2)] public TCredentials Credentials { get; set; }
        [ThriftField(3)] public string DeviceId { get; set; }
        [ThriftField(4)] public TEDeviceType DeviceType { get; set; }
        [ThriftField(5)] public int TimezoneOffset { get; set; }
        [ThriftField(6)] public string TitanToken { get; set; }
        [ThriftField(7)] public string VendorId { get; set; }
    }

    public class TLoginV2Response : ThriftStruct
    {
        [ThriftField(1)] public TAccessToken AccessToken { get; set; }
        [ThriftField(2)] public bool Bound { get; set; }
        [ThriftField(3)] public TCredentials Credentials { get; set; }
        [ThriftField(4)] public TSocialProfile SocialProfile { get; set; }
    }

    public class TSocialLoginV2Request : ThriftStruct
    {
        [ThriftField(1)] public string AdvertisingId { get; set; }
        [ThriftField(2)] public string DeviceId { get; set; }
        [ThriftField(3)] public TEDeviceType DeviceType { get; set; }
        [ThriftField(4)] public TESocialPlatform Platform { get; set; }
        /// <summary>
        /// A dictionary holds each parameter type at most once, and nothing in this struct checks
        /// that the keys given suit the chosen Platform.
        /// </summary>
        [ThriftField(5)] public Dictionary<TESocialCredentialParameterType, string> SocialCredentials { get; set; }
        [ThriftField(6)] public int TimezoneOffset { get; set; }
        [ThriftField(7)] public string TitanToken { get; set; }
        [ThriftField(8)] public string VendorId { get; set; }
    }

    /// <summary>
    /// It has the same fields and ids as TLoginV2Response but is a separate type, so a handler
    /// typed for one does not accept the other.
    /// </summary>
    public class TSocialLoginV2Response : ThriftStruct
    {
        [ThriftField(1)] public TAccessToken AccessToken { get; set; }
        [ThriftField(2)] public bool Bound { get; set; }
        [ThriftField(3)] public TCredentials Credentials { get; set; }
        [ThriftField(4)] public TSocialProfile SocialProfile { get; set; }
    }
}
