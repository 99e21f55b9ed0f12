/*
 * Maps an EStoreElement to the EStoreIdentifier that serves as its store context.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.RecipeChecker;

namespace Branevia.Pepe.Business.Gameplay.StoreLink.Session
{
    public interface IStoreSessionContextProvider
    {
        EStoreIdentifier GetContext(EStoreElement storeIdentifier);
    }
}
