/*
 * A message payload that pairs the character being evolved with the level the evolution targets.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Inventory;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharacterEvolution
{
    public class OnBeginCharacterEvolutionMessage
    {
        public CharacterDataInfo Character;
        public int TargetLevel;
    }
}
