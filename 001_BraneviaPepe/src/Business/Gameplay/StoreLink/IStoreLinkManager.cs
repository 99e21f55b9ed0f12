/*
 * Manages the current store-link session: it enters, cancels or ends the session, EndSession
 * returning a bool, and prompts a session for a given EStoreElement.
 */
using Branevia.Pepe.Business.Gameplay.RecipeChecker;
using Branevia.Pepe.Business.Gameplay.StoreLink.Session;

namespace Branevia.Pepe.Business.Gameplay.StoreLink
{
    public interface IStoreLinkManager
    {
        IStoreLinkSession GetCurrentSession();

        void EnterSession();
        
        void CancelSession();
        
        bool EndSession();

        void PromptStoreSession(EStoreElement sessionType);
    }
}
