/*
 * Builds a character by id with parameters from the caller, with layer and skin both defaulting to
 * 0, and exposes a UILayer.
 */
using System;

namespace Branevia.Pepe.Common.CharacterBuild
{
    public interface ICharacterObjectFactory<in TParams>
    {
        ICharacterInstanceHandle BuildCharacter(string id, Action<ICharacterInstanceHandle> callback, TParams parameters, int layer = 0, int skin = 0);
        int UILayer { get; }
    }
}
