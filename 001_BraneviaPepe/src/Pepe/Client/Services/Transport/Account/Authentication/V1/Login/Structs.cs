// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Account.Authentication.V1.Login
{
    /// <summary>
    /// Thrift structs for the first version of login. They hold platform credentials (Game Center,
    /// Facebook, Google Play, and a plain login, owner and password) and the login requests that
    /// wrap them in a Data field, mostly beside AdvertisingId and VendorId. TCredentials is also
    /// the social login reply and is reused by the V2 login and social structs. TAccessToken
    /// carries a single Key. The number in each ThriftField attribute is the field id, so ids, not
    /// property names or order, must stay in step with the server.
    /// </summary>
    public class TAccessToken : ThriftStruct
    {
        [ThriftField(1)] public string Key { get; set; }
    }

    public class TAppleGameCenterCredentials : ThriftStruct
    {
        [ThriftField(1)] public string PlayerId { get; set; }
        [ThriftField(2)] public string PublicKeyUrl { get; set; }
        [ThriftField(3)] public string Salt { get; set; }
        [ThriftField(4)] public string Signature { get; set; }
        [ThriftField(5)] public long Timestamp { get; set; }
    }

    public class TAppleGameCenterLoginRequest : ThriftStruct
    {
        [ThriftField(1)] public string AdvertisingId { get; set; }
        [ThriftField(2)] public TAppleGameCenterCredentials Data { get; set; }
        [ThriftField(3)] public string VendorId { get; set; }
    }

    public class TCredentials : ThriftStruct
    {
        [ThriftField(1)] public string Login { get; set; }
        [ThriftField(2)] public string Owner { get; set; }
        [ThriftField(3)] public string Password { get; set; }
    }

    /// <summary>
    /// Android and iOS each appear twice, as ANDROID = 1 with DT_ANDROID = 2 and IOS = 4 with
    /// DT_IOS = 3; values go out as their integers, so renumbering changes what the server
    /// receives.
    /// </summary>
    public enum TEDeviceType
    {
        ANDROID = 1,
        DT_ANDROID = 2,
        DT_IOS = 3,
        IOS = 4,
    }

    public class TFacebookCredentials : ThriftStruct
    {
        [ThriftField(1)] public string FbAccessToken { get; set; }
        [ThriftField(2)] public string Fbid { get; set; }
    }

    /// <summary>
    /// Unlike the Game Center, Google Play and internal login requests, it has no AdvertisingId or
    /// VendorId, only the credentials at id 1.
    /// </summary>
    public class TFacebookLoginRequest : ThriftStruct
    {
        [ThriftField(1)] public TFacebookCredentials Data { get; set; }
    }

    public class TGooglePlayCredentials : ThriftStruct
    {
        [ThriftField(1)] public string GooglePlayAccessToken { get; set; }
        [ThriftField(2)] public string PlayerId { get; set; }
    }

    public class TGooglePlayLoginRequest : ThriftStruct
    {
        [ThriftField(1)] public string AdvertisingId { get; set; }
        [ThriftField(2)] public TGooglePlayCredentials Data { get; set; }
        [ThriftField(3)] public string VendorId { get; set; }
    }

    public class TInternalLoginRequest : ThriftStruct
    {
        [ThriftField(1)] public string AdvertisingId { get; set; }
        [ThriftField(2)] public TCredentials Data { get; set; }
        [ThriftField(3)] public string VendorId { get; set; }
    }

    /// <summary>
    /// The reply is a full TCredentials, the same login, owner and password shape that
    /// TInternalLoginRequest sends.
    /// </summary>
    public class TSocialLoginResponse : ThriftStruct
    {
        [ThriftField(1)] public TCredentials Credentials { get; set; }
    }
}
