/*
 * A plain data holder that ties an item name and an action index to a PlayerAction and to a parent
 * CharacterMissionViewModel reference.
 */
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Mission;
using JetBrains.Annotations;
using UnityEngine;
using Branevia.Pepe.Business.UI.CharacterMission;

namespace Branevia.Pepe.Business.UI.CharactersMission {
    public class CharacterAction {
        public string ItemName;
        public int ActionIndex;
        public PlayerAction CharacterPlayerAction;
        public CharacterMissionViewModel ParentViewModel;
    }
}
