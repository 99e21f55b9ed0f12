namespace Pepe.Client.Services.Common
{
    /// <summary>
    /// Codes of the error notifications that the client itself acts on.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>The client is too old for the server and must be updated.</summary>
        FORCE_UPDATE = 21
    }
}
