/*
 * Lifecycle contract for a static content manager. Initialize, MatchVersion and UpdateFiles each
 * have a matching finished event. GetConfig turns a game-content version response into the CDN
 * config that MatchVersion and UpdateFiles take. The four bool properties report the manager's
 * state.
 */
using System;
using Pepe.Client.Services.Transport.GameContentVersion;

namespace Branevia.Pepe.Common.FileManagement
{ 

    public interface IStaticContentManager
    {
        event EventHandler<InitializationEventArgs> InitializationFinished;
        event EventHandler<MatchVersionEventArgs> MatchVersionFinished;
        event EventHandler<UpdateFilesEventArgs> UpdateFilesFinished;
        
        string ContentFolder { get; }
        bool IsEssentialManager { get; }
        bool IsInitialized { get; }
        bool IsUpToDate { get; }
        
        void Initialize();
        IStaticContentCdnConfig GetConfig(TGetGameContentVersionConfigResponse response);
        void MatchVersion(IStaticContentCdnConfig cdnConfig);
        void UpdateFiles(IStaticContentCdnConfig cdnConfig);
    }
}
