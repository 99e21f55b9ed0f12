/*
 * Serializable tutorial step data that adds a battle setup, created at construction so the field
 * starts non-null.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.TutorialV2.Battle;
using Branevia.Pepe.Business.UI.UIMessages;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2
{
    [Serializable]
    public class TutorialBattleStepData : TutorialStepData
    {
        public TutorialBattleSetup BattleSetup = new TutorialBattleSetup();
    }   
}
