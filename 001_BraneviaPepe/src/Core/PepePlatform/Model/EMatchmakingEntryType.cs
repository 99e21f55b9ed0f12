namespace Branevia.Pepe.Core.PepePlatform.Model
{
    /// <summary>
    /// Defines the kinds the entries could have.
    /// </summary>
    public enum EMatchmakingEntryType
    {
        /// <summary>
        /// Zero marks an unset or invalid entry.
        /// </summary>
        Invalid = 0,
        Npmt    = 1,
        Player  = 2,
        Revenge = 3
    }
}
