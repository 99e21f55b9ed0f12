using Pepe.Client.Services.Transport.error;

namespace Pepe.Client.Services.Common
{
    /// <summary>
    /// Custom error types of the services, under the names the client's older callers use.
    /// </summary>
    public enum ExternalServiceErrors
    {
        QuestAlreadyClaimed = (int)TECustomErrorType.QUEST_ALREADY_CLAIMED
    }
}
