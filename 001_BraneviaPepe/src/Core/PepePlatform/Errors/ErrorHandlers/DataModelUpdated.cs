namespace Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers
{
    /// <summary>
    /// Raised through the MessageRouter once the data model (game items) has been looked at again
    /// after a data-model error, whatever the outcome.
    /// </summary>
    public struct DataModelUpdated
    {
    }
}
