/*
 * Reserved error codes: the client and store codes are negative and the server codes positive.
 */
namespace Branevia.Pepe.Core.PepePlatform.Errors
{
    public enum ReservedErrorCodes
    {
        StoreError = -2,
        ClientError = -1,
        ServerError = 299,
        ServerApplicationError = 500
    }
}
