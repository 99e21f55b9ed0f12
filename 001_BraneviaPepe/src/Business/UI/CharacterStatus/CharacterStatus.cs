/*
 * Holds per-character status records and the view model behind a character's mission status icon.
 * CharacterStatus links an item id, fixed in its constructor, to a UI transform, player action,
 * city character and status view model. MissionStatusViewModel switches three icon flags through
 * setters and reports whether any icon, or the complete icon, is on. On a click it raises
 * EventCharacterBillboardTapped with its stored item id.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Characters;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Mission;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharacterStatus
{
    public class CharacterStatus
    {
        public Transform UiObject;
        public PlayerAction PlayerAction;
        public CityCharacter CityCharacter;
        public MissionStatusViewModel MissionStatus;

        /// <summary>
        /// Set only in the constructor and exposed read-only through itemId.
        /// </summary>
        private string _itemId;

        public CharacterStatus(string itemId)
        {
            _itemId = itemId;
        }

        public string itemId
        {
            get { return _itemId; }
        }
    }

    public class MissionStatusViewModel : ViewModel
    {
        public bool TrackPosition;

        public PropertyBinding<bool> OnGoingActive;
        public PropertyBinding<bool> IdleIconActive;
        public PropertyBinding<bool> CompleteIconActive;
        public PropertyBinding<bool> CompleteVfxActive;
        public PropertyBinding<int> CompleteVfxGoldValue;

        /// <summary>
        /// Item id that IconClick sends with EventCharacterBillboardTapped.
        /// </summary>
        private string _releadedItemId;

        public void SetReleadedItemId(string value)
        {
            _releadedItemId = value;
        }

        public void UpdateTimeBar( string time, float barSize )
        {
        }

        public void SetOnGoingActive( bool value )
        {
            OnGoingActive.Value = value;
        }

        public void SetIdleIconActive( bool value )
        {
            IdleIconActive.Value = value;
        }

        public void SetCompleteIconActive( bool value )
        {
            CompleteIconActive.Value = value;
        }

        public bool AnyActive()
        {
            // True when any of the complete, idle or ongoing icons is on.
            if ( CompleteIconActive.Value ||
                 IdleIconActive.Value ||
                 OnGoingActive.Value )
            {
                return true;
            }

            return false;
        }

        public bool CompleteActive()
        {
            return CompleteIconActive.Value;
        }

        public void IconClick()
        {
            // A click does nothing until SetReleadedItemId has stored a non-null id.
            if ( _releadedItemId != null )
            {
                MessageRouter.RaiseMessage( new EventCharacterBillboardTapped() { ItemId = _releadedItemId } );
            }
        }
    }
}
