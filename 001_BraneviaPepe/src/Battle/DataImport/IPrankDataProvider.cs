/*
 * Single entry point handing out the global, skill and per-character data providers, the last one
 * looked up by character id.
 */
namespace Branevia.Pepe.Battle.DataImport
{
    public interface IPrankDataProvider
    {
        IGlobalPrankDataProvider GetGlobalDataProvider();
        IPrankSkillDataProvider GetSkillDataProvider();
        IPrankCharacterDataProvider GetCharacterDataProvider(string characterId);
    }
}
