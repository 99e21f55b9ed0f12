/*
 * Entry point to prank data: lists available character names and ids, and hands out the global
 * provider, the skill provider and per-character providers looked up by id or by name.
 */
using System.Collections.Generic;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.DataImport
{
  public interface IPrankDataProviderFactory
  {
    IEnumerable<string> GetAvailableCharacterNames();
    IEnumerable<string> GetAvailableCharacterIds();
    IGlobalPrankDataProvider GetGlobalDataProvider();
    ISkillDataProvider GetSkillDataProvider();
    ICharacterDataProvider GetCharacterDataProviderById(string characterId);
    ICharacterDataProvider GetCharacterDataProviderByName(string characterName);
  }
}
