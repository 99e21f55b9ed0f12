/*
 * Supplies GachaImpl setups, either one by tag or all of them as an enumerable.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Gacha.Setup;

namespace Branevia.Pepe.Core.PepePlatform.Facade.Gacha
{
    public interface IGachaSetupsProvider
    {
        GachaImpl GetGachaImplByTag(string gachaTag);

        IEnumerable<GachaImpl> GetGachaImpls();
    }
}
