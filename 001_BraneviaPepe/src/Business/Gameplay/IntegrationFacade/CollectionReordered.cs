namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade
{
    /// <summary>
    /// Raised when the characters of the collection have been put in a new order.
    /// </summary>
    public class CollectionReordered
    {
    }
}
