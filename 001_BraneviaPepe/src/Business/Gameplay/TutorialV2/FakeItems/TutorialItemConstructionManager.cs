/*
 * Creates fake tutorial items, a crate and a mission, and registers them with the game's facades.
 * A TutorialItemDescriptor stores a worker's full type name and a data string. On Inject it
 * rebuilds the worker by reflection if needed and then calls the worker's Inject. Each worker
 * parses its data string as JSON into a transport object and looks up a reference game item by
 * name. It registers an override only when that lookup succeeds.
 */
using System;
using UnityEngine;
using LitJson;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.FakeItems
{
    public class TutorialItemDescriptor
    {
        public string FullClassName;
        public string Data;

        /// <summary>
        /// Either passed in directly or created by Init from FullClassName and Data.
        /// </summary>
        protected ITutorialItemWorker _worker;
        private bool _initialized = false;

        public TutorialItemDescriptor(ITutorialItemWorker worker)
        {
            _worker = worker;
            FullClassName = worker.GetType().FullName;
            _initialized = true;
        }

        public TutorialItemDescriptor()
        {
            _initialized = false;
        }

        /// <summary>
        /// Rehydrates the worker using reflection. Only required when the descriptor was not created from a worker
        /// </summary>
        private void Init()
        {
            // A name that is not assembly-qualified is looked up only in the calling assembly and
            // mscorlib; if nothing is found, _initialized stays false and the next Inject tries
            // again.
            var type = Type.GetType(FullClassName);

            if (type != null)
            {
                // The type needs a public constructor that accepts one string, as both workers
                // here have.
                _worker = (ITutorialItemWorker) Activator.CreateInstance(type, Data);
                _initialized = true;
            }
        }

        public void Inject()
        {
            if (!_initialized)
            {
                Init();
            }

            if (_worker != null)
            {
                _worker.Inject();
            }
        }
    }

    [Serializable]
    public class TutorialItemDescriptorCrate :ITutorialItemWorker
    {
        /// <summary>
        /// Left out of serialization; the data reaches the worker as a JSON string through its
        /// constructor.
        /// </summary>
        [NonSerialized] public CrateDataTransport CrateData;

        private bool _wantsToDie;

        public TutorialItemDescriptorCrate(string serializedData = null)
        {
            // A null or empty string yields a transport with default field values.
            CrateData = string.IsNullOrEmpty(serializedData) ? new CrateDataTransport() : JsonMapper.ToObject<CrateDataTransport>(serializedData);
        }

        public object GetData()
        {
            return CrateData;
        }

        public void Inject()
        {
            // Nothing is registered unless the lookup yields a GICrate.
            var crateGameItem = Frictionless.ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemByName(CrateData.ReferenceItemName, GameItemType.Unknown) as GICrate;
            if (crateGameItem != null)
            {
                // The player item id is built from the game item id, so id c1 gives PlayerItemId
                // tutorial_crate_c1; CrateData.Time becomes the crate's open time in seconds.
                TutorialCrateOverride tutorialItem = new TutorialCrateOverride(
                    new PlayerItemCrate
                    {
                        PlayerItemId = "tutorial_crate_" + crateGameItem.Id,
                        ItemId = crateGameItem.Id,
                        Quantity = 1,
                        Opened = false,
                        State = ECrateState.Unassigned
                    }
                    , CrateData.Time);

                Frictionless.ServiceFactory.Instance.Resolve<CrateFacade>().RegisterNewCrate(tutorialItem);
            }
        }
    }

    public class CrateDataTransport
    {
        public string ReferenceItemName;
        /// <summary>
        /// Seconds to open the tutorial crate, passed to TutorialCrateOverride.
        /// </summary>
        public int Time;
    }
    
    [Serializable]
    public class TutorialItemDescriptorMission : ITutorialItemWorker
    {
        [NonSerialized] public MissionDataTransport MissionData;

        private bool _wantsToDie;

        public TutorialItemDescriptorMission(string serializedData = null)
        {
            MissionData = string.IsNullOrEmpty(serializedData) ? new MissionDataTransport() : JsonMapper.ToObject<MissionDataTransport>(serializedData);
        }

        public object GetData()
        {
            return MissionData;
        }

        public void Inject()
        {
            GameItemFacade gameItemFacade = Frictionless.ServiceFactory.Instance.Resolve<GameItemFacade>();
            // The character lookup only gates registration; the mission itself is built from
            // MissionData alone.
            GICharacter fakeCharacter = gameItemFacade.GetGameItemByName(MissionData.CharacterItemName, GameItemType.Character) as GICharacter;

            if (fakeCharacter != null)
            {
                TutorialMissionOverride tutorialMission = new TutorialMissionOverride(MissionData);

                Frictionless.ServiceFactory.Instance.Resolve<MissionSystemFacade>().RegisterAvailableMission(tutorialMission);
            }
        }
    }

    public class MissionDataTransport
    {
        public int Time;
        public string CharacterItemName;
        public string MissionName;
        public string MissionDesc;
        public string StepRewardRef;
    }
}
