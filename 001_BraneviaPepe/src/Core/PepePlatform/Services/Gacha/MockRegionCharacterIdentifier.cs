/*
 * Maps region ids to character ids from a configuration asset that is loaded once at construction.
 * Lookups for unknown regions fall back to a default character, and every lookup is answered
 * synchronously through a callback.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Gacha.Setup;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.Gacha
{
    internal class MockRegionCharacterIdentifier : IGachaRegionCharacterIdentifier
    {
        private readonly Dictionary<string, string> _regionCharacters;
        private string _defaultCharacterId;

        public MockRegionCharacterIdentifier()
        {
            _regionCharacters = new Dictionary<string, string>();
            LoadCharacters();
        }

        private void LoadCharacters()
        {
            GachaCharactersSetup setup = Resources.Load<GachaCharactersSetup>("data/GachaCharactersConfiguration");
            if (setup == null || setup.GachaRegionCharacters == null || setup.GachaRegionCharacters.Count == 0)
            {
                // With no asset or no entries the map stays empty and the default stays null, so
                // every lookup reports null.
                return;
            }

            for (int i = 0; i < setup.GachaRegionCharacters.Count; i++)
            {
                GachaCharacter character = setup.GachaRegionCharacters[i];
                if (!String.IsNullOrEmpty(character.CharacterId) && !String.IsNullOrEmpty(character.RegionId))
                {
                    // Entries missing either id are skipped, and a repeated RegionId makes
                    // Dictionary.Add throw ArgumentException, which aborts construction.
                    _regionCharacters.Add(character.RegionId, character.CharacterId);
                }
            }

            _defaultCharacterId = setup.DefaultCharacterId;
        }

        public void GetCharacterByRegion(string regionId, Action<string, string> callback)
        {
            // The callback runs immediately, with the requested id echoed back beside the result;
            // for example, an unmapped region gets the default id, or null if none was loaded.
            callback(regionId, _regionCharacters.ContainsKey(regionId) ? _regionCharacters[regionId] : _defaultCharacterId);
        }
    }
}
