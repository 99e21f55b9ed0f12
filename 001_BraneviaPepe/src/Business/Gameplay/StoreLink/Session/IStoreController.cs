/*
 * Three contracts for a visit to the store: a prompt that can be cancelled or can proceed, which
 * yields an IStoreController; a controller that starts and ends a session for a store element; and
 * a session object with calls to prompt, cancel, proceed and end.
 */
using Branevia.Pepe.Business.Gameplay.RecipeChecker;

namespace Branevia.Pepe.Business.Gameplay.StoreLink.Session
{
    public interface IPromptController
    {
        void Cancel();

        IStoreController Proceed();
    }
    
    public interface IStoreController
    {
        void StartSession(EStoreElement currency);
        
        void EndSession();
    }
    
    public interface IStoreLinkSession
    {
        void PromptStoreLink(EStoreElement storeElement);

        EStoreElement GetSessionType();

        void CancelPrompt();

        void ProceedToStore();
        
        void EndStoreSession();
    }
}
