/*
 * Handles static content: Initialize and UpdateStaticContent, which takes a client version, each
 * have a finished event, IsInitialized and IsUpToDate report status, and GetManager returns a
 * typed IStaticContentManager.
 */
using System;
using Branevia.Pepe.Common.Decoupling;

namespace Branevia.Pepe.Common.FileManagement
{
    public interface IPepeStaticContentManager
    {
        bool IsInitialized { get; }
        bool IsUpToDate { get; }
        event EventHandler<InitializeStaticContentEventArgs> InitializeStaticContentFinished;
        event EventHandler<UpdateStaticContentEventArgs> UpdateStaticContentFinished;

        T GetManager<T>() where T : class, IStaticContentManager;
        void Initialize();
        void UpdateStaticContent(string clientVersion);
    }
}
