// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Login;

namespace Pepe.Client.Services.Transport.Account.Social.V1
{
    /// <summary>
    /// First-version social account structs. They cover bind, find and unbind requests for Game
    /// Center, Facebook and Google Play, each wrapping the matching V1 credential struct, plus the
    /// profile replies. In bind requests the field is named SocialCredentials and in find and
    /// unbind requests Credentials, always at id 1. TESocialCredentialParameterType and
    /// TESocialPlatform supply the map keys and platform values used by the V2 login and bind
    /// structs.
    /// </summary>
    public class TBindAppleGameCenterProfileRequest : ThriftStruct
    {
        [ThriftField(1)] public TAppleGameCenterCredentials SocialCredentials { get; set; }
    }

    public class TBindFacebookProfileRequest : ThriftStruct
    {
        [ThriftField(1)] public TFacebookCredentials SocialCredentials { get; set; }
    }

    public class TBindGooglePlayProfileRequest : ThriftStruct
    {
        [ThriftField(1)] public TGooglePlayCredentials SocialCredentials { get; set; }
    }

    /// <summary>
    /// Only Game Center and Google Play parameters have values; none names a Facebook token.
    /// </summary>
    public enum TESocialCredentialParameterType
    {
        GamecenterPlayerId = 1,
        GamecenterPublicKeyUrl = 2,
        GamecenterSalt = 3,
        GamecenterSignature = 4,
        GamecenterTimestamp = 5,
        GoogleplayAccessToken = 6,
    }

    /// <summary>
    /// Here ANDROID is 1 and IOS is 2, while in TEDeviceType IOS is 4, so the two enums cannot be
    /// converted into each other by number.
    /// </summary>
    public enum TESocialPlatform
    {
        ANDROID = 1,
        IOS = 2,
    }

    public class TFindAppleGameCenterProfileRequest : ThriftStruct
    {
        [ThriftField(1)] public TAppleGameCenterCredentials Credentials { get; set; }
    }

    public class TFindGooglePlayProfileRequest : ThriftStruct
    {
        [ThriftField(1)] public TGooglePlayCredentials Credentials { get; set; }
    }

    public class TFindProfileResponse : ThriftStruct
    {
        [ThriftField(1)] public int PlayerLevel { get; set; }
        [ThriftField(2)] public string PlayerName { get; set; }
    }

    /// <summary>
    /// It has the same fields and ids as TFindProfileResponse but is its own type.
    /// </summary>
    public class TSocialProfile : ThriftStruct
    {
        [ThriftField(1)] public int PlayerLevel { get; set; }
        [ThriftField(2)] public string PlayerName { get; set; }
    }

    public class TUnbindAppleGameCenterProfileRequest : ThriftStruct
    {
        [ThriftField(1)] public TAppleGameCenterCredentials Credentials { get; set; }
    }

    public class TUnbindFacebookProfileRequest : ThriftStruct
    {
        [ThriftField(1)] public TFacebookCredentials Credentials { get; set; }
    }

    public class TUnbindGooglePlayProfileRequest : ThriftStruct
    {
        [ThriftField(1)] public TGooglePlayCredentials Credentials { get; set; }
    }
}
