/*
 * Plain message classes for city-building events, each carrying its data in public fields and
 * holding no logic of its own.
 */
using System.Collections.Generic;
using UnityEngine;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Entities;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding.Events
{
    public class EventCharacterBillboardTapped
    {
        public string ItemId;
    }

    public class EventCharacterTapped
    {
        public CharacterDataInfo Character;
    }

    public class EventBuilding_AddBuilding
    {
        public string GameItemID;
        public Vector3 ViewportPosition;
    }

    public class EventPlaySound
    {
        public int SoundId;
    }

    public class EventGenerateCity
    {
        public IEnumerable<Building> Buildings;
        public bool BatchPlayInit;
    }

    /// <summary>
    /// Has no fields, so the type alone is the whole message.
    /// </summary>
    public class EventUpgrade_Dismiss { }

    public class EventUpgrade_TryUpgrade
    {
        public string PlayerItemID;
    }
    
    /// <summary>
    /// Has no fields, so the type alone is the whole message.
    /// </summary>
    public class EventUpgradeBuildingRequest {}
}
