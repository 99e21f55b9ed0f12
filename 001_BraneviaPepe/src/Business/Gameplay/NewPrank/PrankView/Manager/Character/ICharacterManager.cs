/*
 * Registers battle characters as attackers or defenders with a team order and loaded data. It
 * records the selected attacker and the selected defenders by scene object id. It also exposes
 * every character scene object and returns the team for a scene id.
 */
using System.Collections.Generic;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Data;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Character
{
    public interface ICharacterManager
    {
        string SelectedAttacker { get; }
        IList<string> SelectedDefenders { get; }
        ISceneObject[] AllCharacters { get; }

        EPrankTeam GetCharacterTeam(string sceneId);
        void AddAttacker(int order, string sceneObjectId, CharacterData character);
        void AddDefender(int order, string sceneObjectId, CharacterData character);
        void SetPrankAttacker(string sceneObjectId);
        void SetPrankDefenders(IList<string> sceneObjectIds);
    }
}
