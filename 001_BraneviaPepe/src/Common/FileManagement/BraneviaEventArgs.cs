/*
 * Event argument types carry the outcome of each content stage: initialization, version matching,
 * file updates, and static content setup and refresh. Each type exposes its results as readonly
 * fields that are set once in its constructor.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Branevia.Pepe.Common.FileManagement
{
    public class InitializationEventArgs
    { 
        public readonly bool Success;

        public InitializationEventArgs(bool success)
        {
            Success = success;
        }
    }

    public class MatchVersionEventArgs
    {
        public readonly bool Success;
        public readonly bool MatchesVersion;

        public MatchVersionEventArgs(bool success, bool matchesVersion)
        {
            Success = success;
            MatchesVersion = matchesVersion;
        }
    }

    public class UpdateFilesEventArgs
    {
        public readonly bool Success;

        public UpdateFilesEventArgs(bool success)
        {
            Success = success;
        }
    }

    public class InitializeStaticContentEventArgs
    {
        public readonly bool WasSuccessful;

        public InitializeStaticContentEventArgs(bool wasSuccessful)
        {
            WasSuccessful = wasSuccessful;
        }
    }

    public class UpdateStaticContentEventArgs
    {
        public readonly bool WasSuccessful;
        public readonly ReadOnlyCollection<IStaticContentManager> UpdatedContentManagers;

        public UpdateStaticContentEventArgs(bool wasSuccessful, List<IStaticContentManager> updatedContentManagers)
        {
            WasSuccessful = wasSuccessful;
            // The passed list is copied into a new List before it is wrapped, so later adds or
            // removes on the caller's list do not show through UpdatedContentManagers. A null list
            // throws from the List constructor.
            UpdatedContentManagers = new ReadOnlyCollection<IStaticContentManager>(new List<IStaticContentManager>(updatedContentManagers));
        }
    }
}
