/*
 * Resolves a region id to a character, returned through a callback that takes two strings.
 */
using System;

namespace Branevia.Pepe.Core.PepePlatform.Services.Gacha
{
    public interface IGachaRegionCharacterIdentifier
    {
        void GetCharacterByRegion(string regionId, Action<string, string> callback);
    }
}
