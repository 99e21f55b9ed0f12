/*
 * Builds battle characters from constructor data, for normal and for test characters, handing the
 * result to a callback instead of returning it.
 */
using System;

using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Model
{
    public interface IPrankCharacterFactory
    {
        void CreateCharacter(PrankCharacterCtorData ctorData, Action<PrankCharacter> callback);
        void CreateTestCharacter(PrankTestCharacterCtorData ctorData, Action<PrankCharacter> callback);
    }
}
