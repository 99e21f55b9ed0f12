/*
 * Dictionary keys for social credentials: Game Center signing fields, a Google Play access token
 * and a player id.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Account.Services
{
    public enum ESocialCredentialParmType
    {
        GameCenterPublicKeyUrl,
        GameCenterSalt,
        GameCenterSignature,
        GameCenterTimestamp,
        GooglePlayAccessToken,
        PlayerId
    }
}
