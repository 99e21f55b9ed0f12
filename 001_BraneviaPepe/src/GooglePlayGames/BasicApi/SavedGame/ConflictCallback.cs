/*
 * Conflict handler given a resolver and both saved versions' metadata and bytes.
 */
namespace GooglePlayGames.BasicApi.SavedGame
{
    public delegate void ConflictCallback(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData);
}
