namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade
{
    /// <summary>
    /// Raised when another character of the collection is selected; CollectionFacade holds it.
    /// </summary>
    public class CollectionSelectedCharacterChanged
    {
    }
}
