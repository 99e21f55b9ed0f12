using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Enumeration;
using Pepe.Client.Services.Transport.Alliance;
using Pepe.Client.Services.Transport.Data.Player.Item.Alliance;

namespace Branevia.Pepe.Core.PepePlatform.Services.Alliance.Model
{
    /// <summary>
    /// <see cref="TAlliancePlayer"/> data class.
    /// </summary>
    public class AlliancePlayer
    {
        public string Name;

        public int Level;

        public int Trophies;

        public string Id;

        public ERoleInAlliance Role;

        public string TitleId;
        
        /// <summary>
        /// Copies the transport player; ActiveTitle is stored as TitleId.
        /// </summary>
        public AlliancePlayer(TAlliancePlayer obj)
        {
            Name = obj.Name;
            Level = obj.Level;
            Trophies = obj.Trophies;
            Id = obj.Id;
            TitleId = obj.ActiveTitle;

            // Roles outside these four leave Role at the default value of ERoleInAlliance, so an
            // unexpected server role is not an error.
            switch (obj.Role)
            {
                case TERoleInAlliance.TIRIA_LEADER:     Role = ERoleInAlliance.Leader; break;
                case TERoleInAlliance.TIRIA_OFFICER:    Role = ERoleInAlliance.Officer; break;
                case TERoleInAlliance.TIRIA_MEMBER:     Role = ERoleInAlliance.Member; break;
                case TERoleInAlliance.TIRIA_REQUESTER:  Role = ERoleInAlliance.Requester; break;
            }
        }
    }

    /// <summary>
    /// <see cref="TSearchAlliance"/> data class.
    /// </summary>
    public class SearchAllianceResult
    {
        /// <summary>
        /// Gets a unique identifier of the alliance.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Gets the name of the alliance.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the description of the alliance.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Gets the policy of the alliance.
        /// </summary>
        public EAlliancePolicy Policy { get; private set; }

        /// <summary>
        /// Gets the minimum entry level of the alliance.
        /// </summary>
        public int MinimumEntryLevel { get; private set; }

        /// <summary>
        /// Gets the minimum required trophies to join the alliance.
        /// </summary>
        public int MinimumRequiredTrophies { get; private set; }

        /// <summary>
        /// Gets the number of players in the alliance.
        /// </summary>
        public int NumberOfPlayers { get; private set; }

        /// <summary>
        /// Gets the alliance trophies count
        /// </summary>
        public int TrophiesCount { get; private set; }

        /// <summary>
        /// Gets the identifier of the flag source.
        /// </summary>
        public string FlagSourceAssetId { get; private set; }

        /// <summary>
        /// Gets the identifier of the flag palette.
        /// </summary>
        public string FlagPaletteAssetId { get; private set; }

        /// <summary>
        /// Search cell selected
        /// </summary>
        public bool StartSeleced { get; set; }

        /// <summary>
        /// Parameterless constructor leaves every property at its default, with null strings and
        /// zero counts.
        /// </summary>
        public SearchAllianceResult()
        {

        }
        
        /// <summary>
        /// PlayerTrophiesSum becomes TrophiesCount and RequiredTrophies becomes
        /// MinimumRequiredTrophies; StartSeleced is left false.
        /// </summary>
        public SearchAllianceResult(TSearchAlliance obj)
        {
            Id =                        obj.Id;
            Name =                      obj.Name;
            Description =               obj.Description;
            Policy =                    AlliancePolicy.ConvertAlliancePolicy(obj.Policy);
            MinimumEntryLevel =         obj.MinimumEntryLevel;
            NumberOfPlayers =           obj.NumberOfPlayers;
            TrophiesCount =             obj.PlayerTrophiesSum;
            FlagSourceAssetId =         obj.Source;
            FlagPaletteAssetId =        obj.Palette;
            MinimumRequiredTrophies =   obj.RequiredTrophies;
        }
    }
}
